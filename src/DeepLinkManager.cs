using UnityEngine;

/// <summary>
/// Keeps the path of a pending deep link (universal link or URL scheme, set when the app is opened
/// through one) until the start-up flow or the menu opens it.
/// </summary>
public class DeepLinkManager
{
	public enum Path { None, EmailWorld, Subscribe }

	private static DeepLinkManager sharedInstance;

	public Path path = Path.None;

	public static DeepLinkManager GetInstance()
	{
		if(sharedInstance == null)
		{
			sharedInstance = new DeepLinkManager();
		}
		return sharedInstance;
	}

	/// <summary>
	/// Acts on the pending path once and clears it: EmailWorld makes the menu open on the e-mail
	/// world, Subscribe makes it show the conversion page to a decide-later or expired user. The
	/// menu itself reads these flags, so navigation stays with the caller (the start-up still runs
	/// its receipt check): returns whether the link took over navigation, which it never does here.
	/// </summary>
	public bool OpenPath()
	{
		if(path == Path.None)
		{
			return false;
		}

		Debug.Log("Deep link: " + path);
		switch(path)
		{
			case Path.EmailWorld:
				MainMenuController.ShouldOpenEmailWorldAtStart = true;
				MainMenuController.CurrentWorldIndex = 0;
				break;
			case Path.Subscribe:
				MainMenuController.ShouldUseDeepLinkAsCvrSource = true;
				DecideLaterManager.GetInstance().ShowCvrPageAtStart = true;
				break;
		}
		path = Path.None;
		return false;
	}
}
