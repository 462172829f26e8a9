/*
 * Builds the locations an asset bundle or starter-pack resource can come from: the remote S3 URL,
 * the copy in persistentDataPath and the bundled copy under StreamingAssets/StarterPack. Most
 * builders branch on Application.platform: Android gets its own folder or URL form, and every
 * other platform is treated like iOS.
 */
using UnityEngine;

public static class DownloadUtils
{

    private const string WEEK_BUNDLE_NAME = "week_bundle";
    private const string WORLD_BUNDLE_NAME = "world_bundle";

    /// <summary>
    /// Any non-Android platform, the editor included, gets the ios/ folder; for example, week 3 on
    /// Android is the S3 URL + android/weeks/week3.assetbundle.
    /// </summary>
    private static string GetPlatformPathOnAws() {
        if (Application.platform == RuntimePlatform.Android)
        {
            return "android/";
        }

        return "ios/";
    }

    public static string GetSeasonalResourcePathInStreamingAssets(string offerName)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return Application.streamingAssetsPath + "/StarterPack/SeasonalContent/seasonal_decorations_" + offerName;
        }

        return "file://" + Application.streamingAssetsPath + "/StarterPack/SeasonalContent/seasonal_decorations_" + offerName;
    }

    public static string GetCharacterPathInStreamingAssets(int worldIndex)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return Application.streamingAssetsPath + "/StarterPack/Characters/character" + worldIndex;
        }

        return Application.streamingAssetsPath + "/StarterPack/Characters/character" + worldIndex;
    }

    public static string GetUrlForSpecialOffer(string offerName)
    {
        return EndPoints.GetAwsS3Url() + GetPlatformPathOnAws() + "special_offers/" + offerName + ".assetbundle";
    }

    public static string GetUrlForWeek(int weekIndex)
    {
        return EndPoints.GetAwsS3Url() + GetPlatformPathOnAws() + "weeks/week" + weekIndex + ".assetbundle";
    }

    public static string GetUrlForWorld(int worldIndex)
    {
        return EndPoints.GetAwsS3Url() + GetPlatformPathOnAws() + "worlds/world" + worldIndex + ".assetbundle";
    }

    /// <summary>
    /// Downloaded copies sit flat in persistentDataPath; for example, week 3 is persistentDataPath
    /// + /week3.assetbundle, and an offer keeps its own name.
    /// </summary>
    public static string GetSpecialOfferPathInDocuments(string offerName)
    {
        return Application.persistentDataPath + "/" + offerName + ".assetbundle";
    }

    public static string GetWeekPathInDocuments(int weekIndex)
    {
        return Application.persistentDataPath + "/week" + weekIndex + ".assetbundle";
    }

    public static string GetWorldPathInDocuments(int worldIndex)
    {
        return Application.persistentDataPath + "/world" + worldIndex + ".assetbundle";
    }

    public static string GetWeekPathInStreamingAssets(int weekIndex)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return Application.streamingAssetsPath + "/StarterPack/Weeks/week" + weekIndex + ".assetbundle";
        }

        return "file://" + Application.streamingAssetsPath + "/StarterPack/Weeks/week" + weekIndex + ".assetbundle";
    }

    public static string GetManifestPath()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return Application.streamingAssetsPath + "/StarterPack/Android";
        }
        else
        {
            return Application.streamingAssetsPath + "/StarterPack/iOS";
        }
    }

    public static string GetWorldPathInStreamingAssets(int worldIndex)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return Application.streamingAssetsPath + "/StarterPack/Worlds/world" + worldIndex +
                ".assetbundle";
        }

        return "file://" + Application.streamingAssetsPath + "/StarterPack/Worlds/world" + worldIndex +
            ".assetbundle";
    }

    /// <summary>
    /// No separator comes before the week number: week 2 of world 5 gives week_bundle2_5, and world
    /// 5 gives world_bundle5.
    /// </summary>
    private static string GetWeekAssetBundleName(int weekIndex, int worldIndex)
    {
        return WEEK_BUNDLE_NAME + weekIndex + "_" + worldIndex;
    }

    private static string GetWorldAssetBundleName(int worldIndex)
    {
        return WORLD_BUNDLE_NAME + worldIndex;
    }
}
