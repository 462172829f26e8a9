using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the sound effects by name. Sound is a device not present here: what plays is kept in
/// playedSounds and printed. Sounds are muted while AllowSounds(false) holds (scene loads).
/// </summary>
public class SoundManager
{
	private static SoundManager sharedInstance;

	private bool soundsAllowed = true;
	public readonly List<string> playedSounds = new List<string>();

	public static SoundManager GetInstance()
	{
		if(sharedInstance == null)
		{
			sharedInstance = new SoundManager();
		}
		return sharedInstance;
	}

	public void Play(string soundName, bool loop = false)
	{
		if(!soundsAllowed)
		{
			return;
		}
		playedSounds.Add(soundName);
		Debug.Log("[sound] " + soundName + (loop ? " (loop)" : string.Empty));
	}

	public void AllowSounds(bool allow)
	{
		soundsAllowed = allow;
	}
}
