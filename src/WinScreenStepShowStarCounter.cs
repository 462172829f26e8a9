/*
 * Runs the star counter's own animation. When it ends, the gold confetti pair plays if the player
 * is leveling up and the normal pair plays otherwise, and then the step ends.
 */
using UnityEngine;
using DG.Tweening;

public class WinScreenStepShowStarCounter : WinScreenStep
{
	public WinScreenStepShowStarCounter() : base()
	{
	}
	
	public override void TurnOn()
	{
		StarCounterInWinScreen starCounter = WinScreenManager.GetInstance().starCounter;

		starCounter.PerformAnimation()
			.AppendCallback(delegate {
				if (MainMenuView.isLevelingUp) {
					WinScreenManager.GetInstance().confetti_gold.Play();
					WinScreenManager.GetInstance().subConfetti_gold.Play();
				}
				else {
					WinScreenManager.GetInstance().confetti.Play();
					WinScreenManager.GetInstance().subConfetti.Play();
				}

				TurnOff(); 
			});
	}
}
