/*
 * Adds a Button on wake-up whose click tells the Character under its fourth ancestor to trigger
 * its general message.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowMessageButton : MonoBehaviour 
{
	private Button button;
	
	void Awake()
	{
		button = gameObject.AddComponent<Button>();
		button.onClick.AddListener(OnClick);
	}

	private void OnClick()
	{
		transform.parent.parent.parent.parent.GetComponentInChildren<Character>().TriggerGeneralMessage();
	}
}
