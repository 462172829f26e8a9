using UnityEngine.SceneManagement;

/// <summary>
/// Controller of the additive "Scenes/ParentPage" scene; GetInstance is null when it is not loaded.
/// </summary>
public class ParentPageLayer : Layer
{
	private static ParentPageLayer sharedInstance;

	public static ParentPageLayer GetInstance()
	{
		return sharedInstance;
	}

	void Awake()
	{
		sharedInstance = this;
	}

	public void CloseButtonCallback()
	{
		SceneManager.UnloadSceneAsync("Scenes/ParentPage");
	}
}
