/*
 * Animates the player's star-level progress on the win screen, from the ranked star count before
 * this run to the count after it. Awake hides the counter unless the user is a subscriber in flow
 * segment B. Start derives the starting and ending levels and the bar fractions for each.
 * PerformAnimation then builds a DOTween sequence from those values.
 */
using DG.Tweening;
using GalraNix;
using UnityEngine;
using UnityEngine.UI;

public class StarCounterInWinScreen : StarCounter
{
	private const float TRAIL_DURATION = 0.75f;

	[HideInInspector]
	public bool isActive = true;

	private float progressBarEndValue;

	private int startingLevel;

	private int endingLevel;

	public Image whiteOverlay;

	private void Awake()
	{
		// Registers itself as the shared counter even when it then hides itself.
		StarCounter.sharedInstance = this;
		if (!UserManager.GetInstance().IsSubscriber() || HighlightsAbTest.GetInstance().flowSegment != HighlightsAbTest.FlowSegment.B)
		{
			isActive = false;
			// Zero scale hides the counter visually while the object stays active.
			transform.localScale = Vector3.zero;
		}
	}

	private void Start()
	{
		buttonPositionX = transform.localPosition.x;
		int totalNumberOfStars = StarSystemHelper.GetTotalNumberOfStars();
		int decideLaterNumberOfStars = StarSystemHelper.GetDecideLaterNumberOfStars();
		// Stars counted toward rank now, and the count before this run.
		int rankedStars = totalNumberOfStars - decideLaterNumberOfStars;
		// For example, 30 ranked stars with 5 earned this run gives 25 before the run.
		int rankedStarsBeforeRun = rankedStars - WinScreenManager.totalNumberOfStarsInThisRun;
		startingLevel = StarSystemHelper.GetLevelFromStars(rankedStarsBeforeRun);
		endingLevel = StarSystemHelper.GetLevelFromStars(rankedStars);
		string spriteName = $"starcounter_lv{startingLevel}";
		avatar.sprite = atlas.GetSprite(spriteName);
		avatar.SetNativeSize();
		if (startingLevel == 0)
		{
			// At level 0 the avatar stays hidden until a level-up shows it.
			avatar.gameObject.SetActive(false);
		}
		// Fraction through the current level: stars past the level threshold over the span to the
		// next threshold, e.g. threshold 20, next 40, 25 stars gives 5/20 = 0.25.
		progressBar.fillAmount = (float)(rankedStarsBeforeRun - StarSystemHelper.GetStarsForLevel(startingLevel)) / (float)(StarSystemHelper.GetStarsToNextLevel(rankedStarsBeforeRun) - StarSystemHelper.GetStarsForLevel(startingLevel));
		progressBarEndValue = (float)(rankedStars - StarSystemHelper.GetStarsForLevel(endingLevel)) / (float)(StarSystemHelper.GetStarsToNextLevel(rankedStars) - StarSystemHelper.GetStarsForLevel(endingLevel));
		transform.localPosition = new Vector3(buttonPositionX + xOffset, transform.localPosition.y, transform.localPosition.z);
	}

	public Sequence PerformAnimation()
	{
		MainMenuView.isLevelingUp = (startingLevel < endingLevel);
		Sequence sequence = DOTween.Sequence();
		sequence.Append(ShowWithAnimation()).AppendCallback(delegate
		{
			WinScreenManager.GetInstance().starsParticle.Play();
			WinScreenManager.GetInstance().starsParticle.transform.DOMove(WinScreenManager.GetInstance().starCounter.transform.position, TRAIL_DURATION).SetEase(Ease.OutSine);
		})
			.AppendInterval(TRAIL_DURATION)
			.AppendCallback(delegate
			{
				WinScreenManager.GetInstance().starsParticle.Stop();
			});
		if (MainMenuView.isLevelingUp)
		{
			// On a level-up, the bar fills to full and the white flash hides the sprite swap and
			// the bar reset.
			sequence.Append(progressBar.DOFillAmount(1f, 0.5f)).Append(whiteOverlay.DOFade(1f, 0.2f))
				.AppendInterval(0.2f)
				.AppendCallback(delegate
				{
					if (startingLevel == 0)
					{
						avatar.gameObject.SetActive(true);
					}
					avatar.sprite = atlas.GetSprite($"starcounter_lv{endingLevel}");
					avatar.SetNativeSize();
					progressBar.fillAmount = 0f;
				})
				.Append(whiteOverlay.DOFade(0f, 0.2f))
				.AppendInterval(1f)
				.AppendCallback(delegate
				{
					MakeItShine();
				});
		}
		// Runs in both cases; after a level-up the bar fills from 0 to the ending fraction.
		sequence.Append(progressBar.DOFillAmount(progressBarEndValue, 0.5f));
		return sequence;
	}
}
