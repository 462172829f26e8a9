/*
 * Swaps an Image's sprite for one from an asset bundle named after SpecialContentManager's active
 * offer, or hides the object when hideIfNoActiveOffer is set and no bundle loads. The bundle and
 * sprite array are static, so every instance shares one load.
 */
using UnityEngine;
using UnityEngine.UI;

public class SeasonalImage : MonoBehaviour
{
    public string spriteName;
    [HideInInspector]
    public static AssetBundle assetBundle = null;
    public bool hideIfNoActiveOffer;

    private static Sprite[] assets;

    public static bool TryToLoadAssetBundle()
    {
        string activeOfferName = SpecialContentManager.GetInstance().GetActiveOfferName();

        if (string.IsNullOrEmpty(activeOfferName))
        {
            return false;
        }

        // Once a bundle is held, true comes back without checking the offer name again, so a later
        // change of active offer keeps the first bundle.
        if (assetBundle == null)
        {
            string path = DownloadUtils.GetSeasonalResourcePathInStreamingAssets(activeOfferName);

            Debug.Log("path = " + path);
            // The request is awaited synchronously; a failed load leaves assetBundle null, so
            // false is returned and the next call tries again.
            WWW www = new WWW(path);
            while (!www.isDone) ;
            assetBundle = www.assetBundle;

            return assetBundle != null;
        }
        return true;
    }

    // Start is called before the first frame update
    void Start()
    {
        if (TryToLoadAssetBundle())
        {
            SetSprite();
        }
        else if(hideIfNoActiveOffer)
        {
            gameObject.SetActive(false);
        }
    }

    private void SetSprite()
    {
        if(assets== null || assets.Length==0)
        {
            // Sprites are fetched once; each instance picks its own by spriteName and leaves the
            // image unchanged when no name matches.
            assets = assetBundle.LoadAssetWithSubAssets<Sprite>("seasonal_decorations");
        }

        Image image = GetComponent<Image>();

        foreach (Sprite sprite in assets)
        {
            if(sprite.name== spriteName)
            {
                image.sprite = sprite;
                image.SetNativeSize();
                return;
            }
        }

    }

}
