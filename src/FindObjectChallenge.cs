/// <summary>
/// Challenge done by finding a given object (by name, any case) in any puzzle.
/// </summary>
public class FindObjectChallenge : Challenge
{
    private readonly string objectName;

    public FindObjectChallenge(int day, string objectName) : base(day)
    {
        this.objectName = objectName;
    }

    public string GetObjectName()
    {
        return objectName;
    }

    public override string GetDescription()
    {
        return "Find the " + objectName + " in any puzzle!";
    }
}
