using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Modal message with an OK button that closes it, created from the "Prefabs/AlertDialog" prefab.
/// </summary>
public class AlertDialog : MonoBehaviour
{
	public Text messageText;

	public static AlertDialog CreateLocalizedDialog(string key)
	{
		return CreateDialog(LocalizationHelper.GetLocalizedString(key));
	}

	public static AlertDialog CreateDialog(string message)
	{
		Debug.Log("Alert: " + message);
		GameObject dialog = Instantiate(Resources.Load("Prefabs/AlertDialog", typeof(GameObject))) as GameObject;
		AlertDialog alertDialog = dialog.GetComponent<AlertDialog>();
		alertDialog.messageText.text = message;
		return alertDialog;
	}

	public void OkButtonCallback()
	{
		Destroy(gameObject);
	}
}
