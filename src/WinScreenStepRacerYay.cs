/*
 * Slides Yay to its EndPosition with an overshoot while dropping the character to local y 0 in
 * half a second, then calls TurnOff after a 0.2 s pause.
 */
using UnityEngine;
using DG.Tweening;

public class WinScreenStepRacerYay : WinScreenStep
{
	public WinScreenStepRacerYay() : base()
	{
	}

	public override void TurnOn()
	{
		GameObject yay = GameObject.Find("Yay");
		Transform endPos = yay.transform.Find ("EndPosition");
		GameObject character = WinScreenManager.GetInstance().character;

		DOTween.Sequence()
			// Append: animate sequentially
			.Append(yay.transform.DOMove(endPos.position, 1.0f).SetEase(Ease.OutBack))
			.Join(character.transform.DOLocalMoveY(0, 0.5f))
			.AppendInterval(0.2f)
			.AppendCallback(() => { TurnOff(); });
	}
}
