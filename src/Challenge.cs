/// <summary>
/// One day of the daily challenges. Today's challenge goes Entered → Active (accepted) → Done
/// (achieved); past days not done are Missed, later days of the strip UpComing.
/// </summary>
public abstract class Challenge
{
    public enum State
    {
        Entered,
        Active,
        Done,
        Missed,
        UpComing
    }

    public State CurrentState { get; set; }

    // Position of the day in the week strip, 0 to 6.
    public int Day;

    protected Challenge(int day)
    {
        Day = day;
    }

    public abstract string GetDescription();
}
