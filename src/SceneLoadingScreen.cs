/*
 * Loading overlay for scene changes: Create spawns it hidden, and LoadScene sets the static
 * isLoading flag, starts async loading and runs a coroutine that shows the overlay and mutes
 * sounds while activation is held back, then re-enables both.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class SceneLoadingScreen : LoadingScreen
{
	public static bool isLoading = false;
	AsyncOperation asyncOperation;
	string sceneToLoadAfterAsyncProcess = null;	
	
	public SceneLoadingScreen() : base()
	{
	}
	
	public static SceneLoadingScreen Create()
	{
		GameObject loadingScreen = GameObject.Instantiate(Resources.Load("Prefabs/LoadingScreen",typeof(GameObject))) as GameObject;
		loadingScreen.transform.localScale = new Vector3(0,0,0);
		return loadingScreen.GetComponent<SceneLoadingScreen>();
	}

	public void LoadScene(string sceneName) {
		isLoading = true;

		asyncOperation = SceneManager.LoadSceneAsync(sceneName);
		StartCoroutine(LoadSceneCoroutine());
	}

	IEnumerator LoadSceneCoroutine() {
		SoundManager.GetInstance().AllowSounds(false);
		asyncOperation.allowSceneActivation = false;

		Animate();
		gameObject.transform.localScale = new Vector3(1, 1, 1);
		
		// This waits at most one frame because it is an if and not a loop.
		if(asyncOperation.progress < 0.9f)
			yield return new WaitForEndOfFrame();

		SoundManager.GetInstance().AllowSounds(true);
		asyncOperation.allowSceneActivation = true;

		yield return asyncOperation;
	}

	void OnDestroy() {
		isLoading = false;
	}
}
