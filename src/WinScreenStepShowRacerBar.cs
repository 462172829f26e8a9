/*
 * Over one second, moves the racer score bar so its anchored y reaches 20% of its parent's height,
 * then ends the step with TurnOff.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class WinScreenStepShowRacerBar : WinScreenStep
{
	public WinScreenStepShowRacerBar() : base()
	{
	}
	
	public override void TurnOn()
	{
		GameObject racerScore = WinScreenManager.GetInstance().racerScore;
		float screenHeight = racerScore.transform.parent.GetComponent<RectTransform>().rect.height;

		DOTween.Sequence()
			// Append: animate sequentially
			.Append(racerScore.GetComponent<RectTransform>().DOAnchorPosY(screenHeight * 0.2f, 1.0f))
			.AppendCallback(() => { TurnOff(); });
	}
}
