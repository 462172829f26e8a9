/*
 * Scene component that exposes itself as the static instance once Start runs, so GetInstance
 * returns null before that; eligible weeks is always one.
 */
using UnityEngine;

public class DecideLaterManager : MonoBehaviour
{
	public const int WEEKS_IN_DECIDE_LATER = 1;
	private static DecideLaterManager sharedInstance;

	public bool ShowCvrPageAtStart { get; set; }

	public static DecideLaterManager GetInstance()
	{
		return sharedInstance;
	}

	void Start()
	{
		sharedInstance = this;
	}

	public void ConfigureDecideLaterExperience()
	{

	}

	public int GetNumberOfEligibleWeeks()
	{
		return WEEKS_IN_DECIDE_LATER;
	}
}
