using UnityEngine;

/// <summary>
/// Device class from the screen's shape: a squarer screen (4:3 up to 3:2) is a tablet, a screen
/// longer than 2:1 has the iPhone X notch. The safe area is the whole screen.
/// </summary>
public class DeviceUtils
{
	private static DeviceUtils sharedInstance;

	public static DeviceUtils GetInstance()
	{
		if(sharedInstance == null)
		{
			sharedInstance = new DeviceUtils();
		}
		return sharedInstance;
	}

	private static float GetAspectRatio()
	{
		return (float)System.Math.Max(Screen.width, Screen.height) / System.Math.Min(Screen.width, Screen.height);
	}

	public static bool IsTablet()
	{
		return GetAspectRatio() < 1.5f;
	}

	public static bool IsIPhoneX()
	{
		return GetAspectRatio() > 2.0f;
	}

	public Rect GetSafeArea()
	{
		return new Rect(0f, 0f, Screen.width, Screen.height);
	}
}
