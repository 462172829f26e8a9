/*
 * Builds one week row of the menu, either a normal week tied to a World or a special-offer week.
 * The row holds GAMES_IN_WEEK exercise buttons plus one special exercise button, all taken from an
 * asset bundle. Create or CreateSpecial instantiates the prefab and runs Init, which chooses the
 * background pattern and color and calls Populate at once. Populate reads the bundle from
 * streaming assets for week indexes up to 8, and from the documents path for later weeks and
 * offers. If that fails, the row keeps its download section. Tapping download sets the downloading
 * state and hands the row to DownloadManager. OnDownloadCompleted or OnDownloadFailed then handles
 * the outcome.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Week : MonoBehaviour
{
    /// <summary>
    /// Blocks repeated download taps; it is set by SetDownloadingState and cleared on completion or
    /// failure.
    /// </summary>
    private bool isDownloading = false;
    public GameObject downloadArrow;
    public GameObject downloadProgressBar;
    public GameObject exerciseButtonPrefab;
    public GameObject specialExerciseButtonPrefab;
    public GameObject separatorLine;
    public GameObject background;
    public int index;
    public SpecialContentDefinition offer;
    public bool isSpecial;
    [HideInInspector]
    public bool isDownloaded = false;
    private bool isActive;
    private World worldRef;
    protected Transform thumbnailsTransform;

    public static Week Create(GameObject prefab, int index, int patternIndex, Color backgroundColor, World worldRef)
    {
        GameObject weekInstance = UnityEngine.Object.Instantiate(prefab);
        Week week = weekInstance.GetComponent<Week>();
        week.InitNormal(index, patternIndex, backgroundColor, worldRef);
        return week;
    }

    public static Week CreateSpecial(GameObject prefab, int index, SpecialContentDefinition offer, int patternIndex, Color backgroundColor)
    {
        GameObject weekInstance = UnityEngine.Object.Instantiate(prefab);
        Week week = weekInstance.GetComponent<Week>();
        week.InitSpecial(index, offer, patternIndex, backgroundColor);
        return week;
    }

    protected void Init(int patternIndex, Color backgroundColor)
    {
        // Pattern index 0 keeps Pattern1; any other value keeps Pattern2.
        if(patternIndex == 0)
        {
            transform.Find("Pattern2").gameObject.SetActive(false);
        }
        else
        {
            transform.Find("Pattern1").gameObject.SetActive(false);
        }
        GetComponent<Image>().color = backgroundColor;

        thumbnailsTransform = transform.Find("Thumbnails");
        Populate();
    }

    protected void InitNormal(int index, int patternIndex, Color backgroundColor, World worldRef)
    {
        this.index = index;
        this.worldRef = worldRef;
        isSpecial = false;

        Init(patternIndex, backgroundColor);
    }

    protected void InitSpecial(int index, SpecialContentDefinition offer, int patternIndex, Color backgroundColor)
    {
        this.offer = offer;
        this.index = index;
        // Special weeks have no World, so UpdateWorldStats returns early and
        // PopulateAsyncWithParticle treats them as world 0.
        this.worldRef = null;
        isSpecial = true;
        GetComponentInChildren<Text>().text = offer.title;

        Init(patternIndex, backgroundColor);
    }

    protected virtual void Populate()
    {
        string bundlePath = string.Empty;
        WWW www;

        if(isSpecial)
        {
            bundlePath = "file://" + DownloadUtils.GetSpecialOfferPathInDocuments( offer.name);
            // Bundles from the documents path are cached with version 0, while streaming-asset
            // bundles use a hash from CacheUtils.
            www = WWW.LoadFromCacheOrDownload(bundlePath, 0);
        }
        else if(index > 8)
        {
            // Indexes above 8 are read from the documents path, so week 9 onward only loads after
            // it has been fetched there.
            bundlePath = "file://" + DownloadUtils.GetWeekPathInDocuments(index);
            www = WWW.LoadFromCacheOrDownload(bundlePath, 0);
        }
        else
        {
            bundlePath = DownloadUtils.GetWeekPathInStreamingAssets(index);
            www = WWW.LoadFromCacheOrDownload(bundlePath, CacheUtils.GetHashForAssetBundle("week" + index + ".assetbundle"));
        }

        // Spins on the calling frame until the request finishes, so Populate returns with the row
        // either built or failed.
        while(!www.isDone) {}

        if(!string.IsNullOrEmpty(www.error))
        {
            // On error the row is left as it is, including its DownloadSection, so the user can
            // still download.
            isDownloaded = false;
            return;
        }

        if(isSpecial && !SpecialContentManager.GetInstance().ShouldDisplaySpecialContent(offer.name))
        {
            // Content that should no longer be displayed destroys the whole row, even though its
            // bundle loaded.
            Destroy(this.gameObject);
            return;
        }
        isDownloaded = true;
        if(isSpecial)
        {
            SpecialContentManager.GetInstance().SaveSpecialContentDownloaded(offer.name);
        }
        AssetBundle bundle = www.assetBundle;

        int exercisesPlayed = 0;

        // The bundle may hold one "thumbnail" sheet whose sub-sprites are indexed from 0. If it
        // does not, the sprites are loaded one by one as "thumbnail1.png", "thumbnail2.png" and so
        // on.
        Sprite[] thumbnails = bundle.LoadAssetWithSubAssets<Sprite>("thumbnail");

        for(int i = 0; i < SubscriptionManager.GAMES_IN_WEEK; i++)
        {
            Sprite thumb;
            if(thumbnails.Length > 0)
            {
                thumb = thumbnails[i];
            }
            else
            {
                string subAssetName = "thumbnail" + (i + 1) + ".png";
                thumb = bundle.LoadAsset<Sprite>(subAssetName);
            }
            
            // Exercise numbers are 1-based: loop index 0 creates exercise 1.
            ExerciseButton thumbnailButton = ExerciseButton.Create(exerciseButtonPrefab, i + 1, index, thumb);
            thumbnailButton.transform.SetParent(thumbnailsTransform);
            thumbnailButton.transform.localScale = Vector3.one;
			thumbnailButton.transform.localPosition = Vector3.zero;

            // Counts exercises with at least one star; SpecialExerciseButton unlocks when this
            // count reaches GAMES_IN_WEEK.
            if(StarSystemHelper.GetCollectedStarsForHiddenPictures(i + 1, index) > 0)
            {
                exercisesPlayed++;
            }

            if (FeaturesAbTestUtils.IsStatsEnabled())
            {
                UpdateWorldStats(bundle, i);
            }
        }

        Sprite superChallengeThumb;
        if(thumbnails.Length > 0)
        {
            // Sheet index 5 (file "thumbnail6.png") is the special exercise's thumbnail.
            superChallengeThumb = thumbnails[5];
        }
        else
        {
            superChallengeThumb = bundle.LoadAsset<Sprite>("thumbnail6.png");
        }
        SpecialExerciseButton superChallengeButton = SpecialExerciseButton.Create(specialExerciseButtonPrefab, index, superChallengeThumb, exercisesPlayed);
        superChallengeButton.transform.SetParent(thumbnailsTransform);
        superChallengeButton.transform.localScale = Vector3.one;
        superChallengeButton.transform.localPosition = Vector3.zero;

        if (FeaturesAbTestUtils.IsStatsEnabled())
        {
            UpdateWorldStats(bundle, 5);
        }
        // The thumbnails stay; the bundle is released so that the week can be built again.
        bundle.Unload(false);
        www.Dispose();

        // The download UI is removed only after a successful build.
        Destroy(transform.Find("DownloadSection").gameObject);
    }

    public IEnumerator PopulateAsync()
    {
        // Populate runs synchronously, and the coroutine then yields a single frame.
        Populate();
        yield return null;
    }

    public IEnumerator PopulateAsyncWithParticle()
    {
        Populate();
        if(!isSpecial)
            worldRef.HideDownloadableWeekMessage();

        int worldIndex = isSpecial ? 0 : worldRef.index;

        // The particle burst plays only when the week's world is the one currently shown.
        if (MainMenuController.GetInstance().GetCurrentWorld().index == worldIndex)
        {
            ParticleSystem particleSystem = this.GetComponentInChildren<ParticleSystem>();
            particleSystem.Play();
        }

        if (SoundManager.GetInstance() != null)
        {
            // The completion sound plays only in the "Menu" scene.
            if (SceneManager.GetActiveScene().name == "Menu")
                SoundManager.GetInstance().Play("DownloadButton End");
        }

        yield return null;
    }

    public void OnDownloadButtonClickCallback()
    {
        // The settings label is closed even when a download is already running.
        SettingsAndParentPageButton.GetInstance().CloseButtonLayerCallback();
        if (isDownloading)
            return;

        SoundManager.GetInstance().Play("DownloadButton Tap");

        SetDownloadingState();
        StartCoroutine(DownloadManager.GetInstance().CheckInternetAndDownloadWeek(this));
    }

    public void OnDownloadCompleted()
    {
        isDownloading = false;
        StartCoroutine (PopulateAsyncWithParticle());
        // Special weeks have no worldRef, so world stats are refreshed only for normal weeks.
        if (worldRef)
            worldRef.UpdateWorldStats();
    }

    public void OnDownloadFailed(string errorMessage)
    {
        Debug.Log("Download failed: " + errorMessage);
        UnsetDownloadingState();
    }

    public void SetProgress(float progress)
    {
        this.downloadProgressBar.GetComponent<Image>().fillAmount = progress;
    }

    public bool IsDownloading()
    {
        return isDownloading;
    }

    public void SetDownloadingState()
    {
        Debug.Log("downloading week " + index);
        isDownloading = true;

        // Hides the arrow by scaling it to zero; UnsetDownloadingState scales it back to one.
        if (downloadArrow)
            downloadArrow.transform.localScale = Vector3.zero;
    }

    public void UnsetDownloadingState()
    {
        isDownloading = false;
        this.downloadArrow.transform.localScale = Vector3.one;
        this.downloadProgressBar.GetComponent<Image>().fillAmount = 0f;
    }

    private void UpdateWorldStats(AssetBundle bundle, int exerciseIndex)
    {
        if(worldRef == null)
        {
            return;
        }

        string exerciseJSON = "hp" + (exerciseIndex + 1) + ".json";
        TextAsset jsonAsset = bundle.LoadAsset<TextAsset>(exerciseJSON);

        if(jsonAsset != null)
        {
            ExerciseDefinition exerciseDefinition = HiddenPicturesUtils.GetExerciseDefinitionFromJson(jsonAsset.text, true);

            // The key combines week and exercise: week 3, exercise index 2 gives 32.
            int exerciseKey = index * 10 + exerciseIndex;
            // The found-object lookup takes the 1-based exercise number, while the key above uses
            // the zero-based index.
            int found = StarSystemHelper.GetObjectsFoundForHiddenPictures(exerciseIndex + 1, index);
            worldRef.SetObjectsCount(exerciseKey, exerciseDefinition.hiddenObjects.Count, found);
        }
    }
}
