using UnityEngine;
using DG.Tweening;

/// <summary>
/// Only stars marked new grow; each starts 0.1s after the previous index.
/// </summary>
public class WinScreenStepShowStars : WinScreenStep
{
	
	public WinScreenStepShowStars() : base()
	{
	}

	public override void TurnOn()
	{
		WinScreenStar[] stars = WinScreenManager.GetInstance().stars;
		
		float delayBeforeAnimation = 0.2f;
		float delayBetweenAnimations = 0.1f;

		// Make them grow in-order
		for (int i=0; i<stars.Length; i++) {
			if (stars[i].isNew) {
				DOTween.Sequence()
					// Simulated delay
					.AppendInterval(i*delayBetweenAnimations+delayBeforeAnimation)
					// Make them grow
					.Append(stars[i].transform.Find("StarParticleSystem").GetComponent<RectTransform>().DOScale(Vector3.one, 1));
			}
		}

		// The step ends after the last star's start delay, e.g. 3 stars give 0.5s, not after its
		// one-second growth.
		DOTween.Sequence()
			// Simulated delay (star indicator delay + indicator animation duration)
			.AppendInterval(delayBeforeAnimation+stars.Length*delayBetweenAnimations)
			// Open next step
			.AppendCallback(() => { TurnOff(); });
	}
}
