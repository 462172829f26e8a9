/*
 * Builds the world section that holds the email racer, the email week and the seasonal specials,
 * and records whether the user has given an email. Create instantiates the prefab and runs Init.
 * When the world's asset bundle arrives, Configure marks the section downloaded, applies the bin
 * color and an optional seasonal background, then fills the "Weeks/WeeksContent" container in
 * order: racer, email week, one week per valid special, then a bottom piece. The email flag kept
 * in CustomPlayerPrefs is read by EmailRacer to decide whether its racer starts locked.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class EmailAndSeasonalWorld : World {
	public GameObject emailRacerPrefab;
	public GameObject weekSpecialPrefab;
	public GameObject emailWeekPrefab;
	public GameObject bottomPanel;
	public GameObject bottomPanelIPhoneXFixer;

	/// <summary>
	/// Parsed once in Configure, and the resulting color tints the racer, the email week, every
	/// special week and the bottom piece.
	/// </summary>
	private const string binColorString = "#4FE8E3";

	/// <summary>
	/// Preference key, read and written only through IsEMailGiven and SetEMailGiven.
	/// </summary>
	private const string EMAIL_GIVEN_BY_USER = "has_user_given_email";

	public static EmailAndSeasonalWorld Create(GameObject prefab, int index, int lastIndex) {
		GameObject instance = Instantiate(prefab);
		EmailAndSeasonalWorld worldSection = instance.GetComponent<EmailAndSeasonalWorld>();
		worldSection.Init(index, lastIndex);
		return worldSection;
	}

	protected override void Start() {
		base.Start();
	}

	protected void SetAspect(AssetBundle assetBundle, Color binColor) {
		base.SetAspect(assetBundle, binColor);

		// The seasonal background replaces the base one only when an offer name is active and the
		// seasonal bundle loads. Otherwise the background set by the base call stays.
		string offer = SpecialContentManager.GetInstance().GetActiveOfferName();
		if (!string.IsNullOrEmpty(offer)) {
			if (SeasonalImage.TryToLoadAssetBundle()) {
				Sprite[] theSprites = SeasonalImage.assetBundle.LoadAssetWithSubAssets<Sprite>("seasonal_world_background_top");
				// The sub-asset load can return several sprites, so the loop takes the first one
				// whose name matches exactly; if none matches, nothing changes.
				foreach (var sprite in theSprites) {
					if (sprite.name == "seasonal_world_background_top") {
						SetBackground(sprite);
						break;
					}
				}
			}
		}
	}

	protected override void Configure(AssetBundle assetBundle) {
		isDownloaded = true;
		
		Color binColor;
		ColorUtility.TryParseHtmlString(binColorString, out binColor);
		
		SetAspect(assetBundle, binColor);

		// Each child is parented here in creation order, and that order is the order in which the
		// sections appear in the container.
		GameObject weeksContainer = transform.Find("Weeks").Find("WeeksContent").gameObject;

		//RACER
		Sprite emailRacerThumbnail = assetBundle.LoadAsset<Sprite>("thumbnail");
		RacerSection racerSection = RacerSection.Create(emailRacerPrefab, emailRacerThumbnail, 0, binColor, 1);
		racerSection.transform.SetParent(weeksContainer.transform);
		racerSection.transform.localScale = Vector3.one;

		//EMAIL WEEK
		EmailWeek emailWeek = EmailWeek.Create(emailWeekPrefab, binColor);
		emailWeek.transform.SetParent(weeksContainer.transform);
		emailWeek.transform.localScale = Vector3.one;

		//SPECIALS
		int size = SpecialContentManager.GetInstance().validContent.Count;
		int currentSpecialIndex = 0;
		foreach(SpecialContentDefinition specialDefinition in SpecialContentManager.GetInstance().validContent) {
			// Specials get negative indices ending at -1. With three valid specials,
			// currentSpecialIndex runs 0, 1, 2, so the indices are -3, -2 and -1.
			Week week = Week.CreateSpecial(weekSpecialPrefab, (currentSpecialIndex - size), specialDefinition, 1, binColor);
			week.transform.SetParent(weeksContainer.transform);
			week.transform.localScale = Vector3.one;

			currentSpecialIndex++;
		}

		//BOTTOM PANEL - for IPhone X needs special fixer that depends on quantity of specials
		bottomPanel.transform.localScale = Vector3.one;
		// This moves the panel after every week created so far; the fixer or bottom piece
		// instantiated next is still added after it.
		bottomPanel.transform.SetAsLastSibling();

		// The iPhone X fixer is used only when that device has no specials at all. In every other
		// case a bottom piece tinted with the bin color is added.
		if (DeviceUtils.IsIPhoneX() && SpecialContentManager.GetInstance().validContent.Count == 0) {
			Instantiate(bottomPanelIPhoneXFixer, weeksContainer.transform);
		} else {
			GameObject weeksContainerBottom = Instantiate(weeksContainerBottomPrefab, weeksContainer.transform);
			weeksContainerBottom.GetComponent<Image>().color = binColor;
		}
	}

	/// <summary>
	/// Returns false until SetEMailGiven has stored a value.
	/// </summary>
	public static bool IsEMailGiven() {
		return CustomPlayerPrefs.GetBool (EmailAndSeasonalWorld.EMAIL_GIVEN_BY_USER, false);
	}

	public static void SetEMailGiven(bool value) {
		CustomPlayerPrefs.SetBool (EmailAndSeasonalWorld.EMAIL_GIVEN_BY_USER, value);
	}
}
