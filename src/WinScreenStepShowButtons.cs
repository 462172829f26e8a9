/*
 * Grows the button panel after 0.2 s, then pops each child Button in with an elastic ease, spaced
 * 0.2 s apart and starting at 0.75 s.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WinScreenStepShowButtons : WinScreenStep
{
	public WinScreenStepShowButtons() : base()
	{
	}
	
	public override void TurnOn()
	{
		GameObject buttons = WinScreenManager.GetInstance().buttons;
		
		float delayBetweenButtons = 0.2f;
		float initialDelay = 0.5f;
		float elapsedTimePerButton = 0.5f;
		
		DOTween.Sequence()
			// Simulated delay
			.AppendInterval(delayBetweenButtons)
			// Change size of buttons in-order
			.Append(buttons.transform.DOScale(Vector3.one, elapsedTimePerButton))
			.AppendCallback(() => { TurnOff(); });
		
		initialDelay += 0.25f; // Start after the panel grows
		
		Button[] wsButtons = buttons.GetComponentsInChildren<Button>();
		for (int i=0; i<wsButtons.Length; i++) {
			// Button i starts at 0.75 + 0.2·i seconds, so the third starts at 1.15 s; each
			// sequence here also calls TurnOff, once per button and once for the panel.
			DOTween.Sequence()
				// Simulated delay
				.AppendInterval(i * delayBetweenButtons+initialDelay)
				// Change size of buttons in-order
				.Append(wsButtons[i].transform.DOScale(Vector3.one, elapsedTimePerButton).SetEase(Ease.OutElastic))
				.AppendCallback(() => { TurnOff(); });
		}
	}
}
