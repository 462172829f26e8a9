/*
 * Builds the thumbnail button for exercise slot 6 of a week and decides from the count of played
 * exercises whether it is unlocked. Create instantiates the prefab, and Init sets the sprite, the
 * click handler and the star or lock display. An unlocked click records the exercise and loads the
 * HiddenPictures scene. A locked click instead pulses each sibling ExerciseButton that has no
 * stars yet and flashes a star on it, with each button starting a little after the one before.
 */
using UnityEngine;
using GalraNix;
using DG.Tweening;
using UnityEngine.UI;

public class SpecialExerciseButton : MonoBehaviour {
	/// <summary>
	/// The fixed slot number used both for star lookup and for
	/// HiddenPicturesManager.SetCurrentExercise.
	/// </summary>
	private const int index = 6;
	public int week;
	private bool isEnabled;
	private Sequence bounce;
	private Sequence stars;

	public static SpecialExerciseButton Create(GameObject prefab, int week, Sprite thumbnail, int exercisesPlayed)
	{
		GameObject thumbnailInstance = Object.Instantiate(prefab);
		SpecialExerciseButton thumbnailButton = thumbnailInstance.GetComponent<SpecialExerciseButton>();
		thumbnailButton.Init(week, thumbnail, exercisesPlayed);
		
		return thumbnailButton;
	}

	private void Init(int week, Sprite thumbnail, int exercisesPlayed)
	{
		this.week = week;
		// Unlocked once every regular exercise of the week has been played (exercisesPlayed
		// reaches GAMES_IN_WEEK), or when the debug lock-status call returns true.
		isEnabled = exercisesPlayed >= SubscriptionManager.GAMES_IN_WEEK || CustomGlobals.Configuration.DEBUG_GetSuperChallengesLockStatus();
		
		// Thumbnail
		GetComponent<Image>().sprite = thumbnail;
		
		// Events
		GetComponent<Button>().onClick.AddListener(OnClick);

		//star system
		int collectedStars = StarSystemHelper.GetCollectedStarsForHiddenPictures(index, week);

		Transform starsParent = transform.Find("Stars");

		if(!isEnabled)
		{
			// While locked, the child named after the played count is shown; for example, 3 played
			// shows "Locked3".
			starsParent.Find("Locked" + exercisesPlayed).localScale = Vector3.one;
		}
		else
		{
			// Exactly one of Stars0 to Stars3 is shown, the one equal to collectedStars; 2
			// collected shows Stars2. A count outside 0 to 3 hides all four.
			for(int i = 0; i < 4; i++)
			{
				if(i == collectedStars)
				{
					starsParent.Find("Stars" + i).localScale = Vector3.one;
				}
				else
				{
					starsParent.Find("Stars" + i).localScale = Vector3.zero;
				}
			}
		}

	}
	
	private void OnClick()
	{
		if(isEnabled)
		{
			SoundManager.GetInstance().Play("Puzzle Click");
			HiddenPicturesManager.SetCurrentExercise(index, week);
			
			SceneLoadingScreen loadingScreen = SceneLoadingScreen.Create();
			loadingScreen.LoadScene("Scenes/HiddenPictures");
		}
		else
		{
			// A new animation starts only after both previous sequences have stopped playing.
			if((bounce == null || !bounce.IsPlaying()) && (stars == null || !stars.IsPlaying())) //protection against multiple clicks
			{
				SoundManager.GetInstance().Play("Puzzle Click");

				float delayTimeInSeconds = 0;
				float animationTime = 0.4f;
				float musicTime = 1f;

				bounce = DOTween.Sequence();
				stars = DOTween.Sequence();

				ExerciseButton[] exercises = transform.parent.GetComponentsInChildren<ExerciseButton>();
				foreach(ExerciseButton button in exercises)
				{
					int collectedStars = StarSystemHelper.GetCollectedStarsForHiddenPictures(button.index, button.week);
					// Exercises that already have stars are left out of the animation.
					if(collectedStars > 0) continue;

					// Each star flash shows Stars1 and snaps its alpha to 0. It fades in over
					// musicTime (1 s), holds for 0.4 s, fades out over 0.4 s and is then hidden
					// again.
					stars.Join(DOTween.Sequence()
					           .AppendCallback(() => {button.transform.Find("Stars").Find("Stars1").localScale = Vector3.one;})
					           .Append(button.transform.Find("Stars").Find("Stars1").GetComponent<Image>().DOFade(0f, 0.001f))
					           .Append(button.transform.Find("Stars").Find("Stars1").GetComponent<Image>().DOFade(1f,musicTime))
					           .AppendInterval(animationTime)
					           .Append(button.transform.Find("Stars").Find("Stars1").GetComponent<Image>().DOFade(0f, animationTime))
					           .AppendCallback(() => {button.transform.Find("Stars").Find("Stars1").localScale = Vector3.zero;}));
					
					// Each button waits delay d, grows to 1.08 over 0.4 s and then waits 1 - d.
					// Shrinking therefore always starts at 1.4 s, whatever d is.
					bounce.Join(DOTween.Sequence()
					            .AppendInterval(delayTimeInSeconds)
					            .Append(button.transform.DOScale(Vector3.one * 1.08f, animationTime))
					            .AppendInterval(musicTime - delayTimeInSeconds)
					            .Append(button.transform.DOScale(Vector3.one, musicTime)));
					
					// The joined sequences run in parallel, so the first button starts at 0 s, the
					// second at 0.1 s, the third at 0.2 s, and so on.
					delayTimeInSeconds += 0.1f;
				}
			}
		}
	}


}
