using UnityEngine;
using GalraNix;

/// <summary>
/// Asks once, before the system prompt, whether to allow push notifications; Accept prompts,
/// Later just closes. Created from the "Prefabs/PushNotificationsPermissionsPopup" prefab.
/// </summary>
public class PushNotificationsPermissionsPopup : MonoBehaviour
{
	private const string KEY_PUSH_POPUP_SHOWN = "PUSH_POPUP_SHOWN";

	public static void TryToOpenPopup()
	{
		if(HighlightsPushNotifications.GetInstance().IsPushAccepted() || CustomPlayerPrefs.GetBool(KEY_PUSH_POPUP_SHOWN, false))
		{
			return;
		}

		CustomPlayerPrefs.SetBool(KEY_PUSH_POPUP_SHOWN, true);
		Instantiate(Resources.Load("Prefabs/PushNotificationsPermissionsPopup", typeof(GameObject)));
	}

	public void AcceptButtonCallback()
	{
		HighlightsPushNotifications.GetInstance().PromptForPushNotifications();
		Destroy(gameObject);
	}

	public void LaterButtonCallback()
	{
		Destroy(gameObject);
	}
}
