using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// A thumbnail button for one hidden-pictures game. It shows that game's collected stars and, when
/// clicked, sets the current exercise and loads the HiddenPictures scene behind a loading screen.
/// </summary>
public class ExerciseButton : MonoBehaviour {
	public int week;
	public int index;

	public static ExerciseButton Create(GameObject prefab, int index, int week, Sprite thumbnail) {
		GameObject instance = Instantiate(prefab);
		ExerciseButton exerciseButton = instance.GetComponent<ExerciseButton>();
		exerciseButton.Init(index, week, thumbnail);

		return exerciseButton;
	}

	private void Init(int index, int week, Sprite thumbnail) {
		this.index = index;
		this.week = week;
		GetComponent<Image>().sprite = thumbnail;
		GetComponent<Button>().onClick.AddListener(OnClick);
        int stars = StarSystemHelper.GetCollectedStarsForHiddenPictures(index, week);
		Transform starsParent = transform.Find("Stars");
        // Exactly one of the children "Stars0" to "Stars3" is shown: the one matching the star
        // count. For example, 2 stars shows only "Stars2". A count outside 0 to 3 hides them all.
        for (int i = 0; i < 4; ++i)
        {
            if (i == stars) {
                starsParent.Find("Stars" + i).localScale = Vector3.one;
            } else {
                starsParent.Find("Stars" + i).localScale = Vector3.zero;
            }
        }
	}

	private void OnClick() {
		SoundManager.GetInstance().Play("Puzzle Click", false);
		// This must be set before the scene loads so that the HiddenPictures scene opens the right
		// game.
		HiddenPicturesManager.SetCurrentExercise(index, week);

        SceneLoadingScreen screen = SceneLoadingScreen.Create();
        screen.LoadScene("Scenes/HiddenPictures");
	}
}
