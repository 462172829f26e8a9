using UnityEngine;

/// <summary>
/// Background music: the main track, or the alternate one when playAlt is set. Music is a device
/// not present here: the track playing is kept and printed.
/// </summary>
public class MusicManager
{
	private static MusicManager sharedInstance;

	public bool playAlt;
	public string playing;

	public static MusicManager GetInstance()
	{
		if(sharedInstance == null)
		{
			sharedInstance = new MusicManager();
		}
		return sharedInstance;
	}

	public void Play()
	{
		playing = playAlt ? "alternate" : "main";
		Debug.Log("[music] play " + playing);
	}

	public void Stop()
	{
		playing = null;
		Debug.Log("[music] stop");
	}
}
