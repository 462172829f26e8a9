/*
 * Builds a fixed week at index 0 from a bundle in streaming assets and gates it behind the email
 * popup. Create hides Week.Create, and Init tints the section and fills it through Populate.
 * Populate adds one button per game plus a special button whose star count is the number of games
 * with any stars. The play button follows the same flow as the racer: parent gate, then email
 * popup, then unlock.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmailWeek : Week, ParentGateDelegate, EmailPopupDelegate {
	public GameObject playButton;

	public static new EmailWeek Create(GameObject prefab, Color backgroundColor) {
		GameObject instance = Instantiate(prefab);
		
		EmailWeek weekSection = instance.GetComponent<EmailWeek>();
		weekSection.Init(backgroundColor);
		
		return weekSection;
	}

	protected void Init(Color backgroundColor) {
		// Index 0 selects both the bundle path and the cache hash key "week0.assetbundle".
		index = 0;
		transform.Find("Pattern1").gameObject.SetActive(false);
		GetComponent<Image>().color = backgroundColor;
		thumbnailsTransform = transform.Find("Thumbnails");

		Populate();
	}

	void Start() {
		// Visibility here follows HighlightsEmail's own record, not the flag stored by
		// EmailAndSeasonalWorld.
		if (GalraNix.HighlightsEmail.GetInstance().IsEmailAlreadyCollected()) {
			playButton.SetActive(false);
		}
	}

	protected override void Populate() {
        string weekAssetBundlePath = DownloadUtils.GetWeekPathInStreamingAssets(index);

		WWW theWeekLoader = WWW.LoadFromCacheOrDownload(weekAssetBundlePath, CacheUtils.GetHashForAssetBundle("week" + index + ".assetbundle"));
		while(!theWeekLoader.isDone) {
		}

		if(!string.IsNullOrEmpty(theWeekLoader.error)) {
			// On a load error the method returns before the thumbnails container is scaled up and
			// before the download section is removed.
			return ;
		}

		transform.Find("ThumbnailsContainer").localScale = Vector3.one;
		AssetBundle bundle = theWeekLoader.assetBundle;
		int stars = 0;
		for(int i=0; i<SubscriptionManager.GAMES_IN_WEEK; ++i) {
			// Game thumbnails are named from "thumbnail1.png" up to the GAMES_IN_WEEK count.
			string thumbnailName = "thumbnail" + (i+1) + ".png";
			Sprite thumbnail = theWeekLoader.assetBundle.LoadAsset<Sprite>(thumbnailName);
			ExerciseButton button = ExerciseButton.Create(exerciseButtonPrefab, (i+1), index, thumbnail);
			button.transform.SetParent(thumbnailsTransform);
			button.transform.localScale = Vector3.one;
			button.transform.localPosition = Vector3.zero;

			// This counts games with at least one star, not the total stars. For example, games
			// with 3, 0 and 1 stars give 2.
			if(StarSystemHelper.GetCollectedStarsForHiddenPictures(i+1, index) > 0) {
				++stars;
			}
		}
		Sprite specialthumbnail = theWeekLoader.assetBundle.LoadAsset<Sprite>("thumbnail6.png");
		SpecialExerciseButton specialButton = SpecialExerciseButton.Create(specialExerciseButtonPrefab, index, specialthumbnail, stars);
		specialButton.transform.SetParent(thumbnailsTransform);
		specialButton.transform.localScale = Vector3.one;
		specialButton.transform.localPosition = Vector3.zero;
		// The thumbnails stay; the bundle is released so that the week can be built again.
		bundle.Unload(false);
		theWeekLoader.Dispose();
		Destroy(transform.Find("DownloadSection").gameObject);
	}

	private void UnlockWeek() {
		playButton.SetActive(false);

		//Burst the particles
		ParticleSystem particles = GetComponentInChildren<ParticleSystem>();
		particles.Play();

		//Make the character react
		Character character = MainMenuController.GetInstance().GetWorldAtIndex(0).character.GetComponent<Character>();
		character.PlaySurpriseAnimation();
	}

	public void PlayButtonCallback() {
		ParentGateManager.GetInstance().Open(this);
	}

	public void OnParentGateSuccess() {
		EmailPopup.GetInstance().Open(this);
	}

	public string GetReadableName() {
		return "email_world";
	}

	public void OnEmailCollected() {
		UnlockWeek();
	}
}
