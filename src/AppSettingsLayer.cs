using UnityEngine.SceneManagement;

/// <summary>
/// Controller of the additive "Scenes/Settings" scene; GetInstance is null when it is not loaded.
/// </summary>
public class AppSettingsLayer : Layer
{
	private static AppSettingsLayer sharedInstance;

	public static AppSettingsLayer GetInstance()
	{
		return sharedInstance;
	}

	void Awake()
	{
		sharedInstance = this;
	}

	public void CloseButtonCallback()
	{
		SceneManager.UnloadSceneAsync("Scenes/Settings");
	}
}
