using System;

/// <summary>
/// The user's subscription state, kept in the preferences. Receipt checks set it; a subscriber is
/// a user in free trial or paying.
/// </summary>
public class UserManager
{
	public enum State { UNSET, DECIDE_LATER, FREE_TRIAL, PAYING, EXPIRED }

	private const string KEY_USER_STATE = "USER_STATE";

	private static UserManager sharedInstance;

	public static UserManager GetInstance()
	{
		if(sharedInstance == null)
		{
			sharedInstance = new UserManager();
		}
		return sharedInstance;
	}

	public State GetState()
	{
		return (State)Enum.Parse(typeof(State), CustomPlayerPrefs.GetString(KEY_USER_STATE, State.UNSET.ToString()));
	}

	public void SetState(State state)
	{
		CustomPlayerPrefs.SetString(KEY_USER_STATE, state.ToString());
	}

	public bool IsSubscriber()
	{
		State state = GetState();
		return state == State.FREE_TRIAL || state == State.PAYING;
	}

	public bool IsDecideLaterOrExpired()
	{
		State state = GetState();
		return state == State.DECIDE_LATER || state == State.EXPIRED;
	}

	public bool IsUnset()
	{
		return GetState() == State.UNSET;
	}
}
