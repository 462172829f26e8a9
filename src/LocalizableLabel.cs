/*
 * On Awake, swaps the label's text for its localized string, using the text as the key.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizableLabel : MonoBehaviour 
{
	void Awake()
	{
		Text label = GetComponent<Text>();
		label.text = LocalizationHelper.GetLocalizedString(label.text);
	}
}
