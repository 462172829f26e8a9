/*
 * Shows a loading overlay for a background task: Create spawns the prefab hidden at zero scale and
 * starts the spinner, and Open and Close show or hide it by scale.
 */
using UnityEngine;
using UnityEngine.UI;
	
public class AsyncProcessLoadingScreen : LoadingScreen
{
	/// <summary>
	/// This static flag follows Open and Close, and OnDestroy also clears it so a destroyed screen
	/// never leaves it true.
	/// </summary>
	public static bool isProcessing = false;	
	
	public AsyncProcessLoadingScreen() : base()
	{
	}
	
	public static AsyncProcessLoadingScreen Create()
	{
		GameObject loadingScreen = GameObject.Instantiate(Resources.Load("Prefabs/AsyncProcessLoadingScreen",typeof(GameObject))) as GameObject;
		loadingScreen.transform.localScale = new Vector3(0,0,0);

		AsyncProcessLoadingScreen asyncProcessLoadingScreen = loadingScreen.GetComponent<AsyncProcessLoadingScreen>();
		asyncProcessLoadingScreen.Animate();

		return asyncProcessLoadingScreen;
	}

	void OnDestroy() {
		isProcessing = false;
	}

	public void Open() {
		isProcessing = true;
		transform.localScale = new Vector3(1, 1, 1);
	}

	public void Close() {
		isProcessing = false;
		transform.localScale = new Vector3(0, 0, 0);
	}

	public void SetMessage(string message) {
		transform.Find("Canvas").Find("Panel").Find("Label").GetComponent<Text>().text = message;
	}
}
