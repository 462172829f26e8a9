using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Downloads week, world and special-offer bundles from the content bucket into
/// persistentDataPath, and loads a week's or world's bundle without any UI callbacks.
/// The callers run its coroutines on their own objects.
/// </summary>
public class DownloadManager
{
    private static DownloadManager sharedInstance;

    public static DownloadManager GetInstance()
    {
        if (sharedInstance == null)
        {
            sharedInstance = new DownloadManager();
        }
        return sharedInstance;
    }

    /// <summary>
    /// Without a connection the request fails at once and the week is told so; the week shows the
    /// progress and fills itself once the bundle is saved.
    /// </summary>
    public IEnumerator CheckInternetAndDownloadWeek(Week week)
    {
        string url = week.isSpecial ? DownloadUtils.GetUrlForSpecialOffer(week.offer.name) : DownloadUtils.GetUrlForWeek(week.index);
        string path = week.isSpecial ? DownloadUtils.GetSpecialOfferPathInDocuments(week.offer.name) : DownloadUtils.GetWeekPathInDocuments(week.index);

        week.SetProgress(0f);
        WWW www = new WWW(url);
        yield return www;

        if (!Save(www, path))
        {
            week.OnDownloadFailed(www.error);
            yield break;
        }

        week.SetProgress(1f);
        week.OnDownloadCompleted();
    }

    public IEnumerator DownloadWorld(World world)
    {
        WWW www = new WWW(DownloadUtils.GetUrlForWorld(world.index));
        yield return www;

        if (!Save(www, DownloadUtils.GetWorldPathInDocuments(world.index)))
        {
            world.OnDownloadFailed(www.error);
            yield break;
        }

        world.OnDownloadCompleted();
    }

    /// <summary>
    /// Downloads a week's bundle right away (blocking), for a puzzle opened before its week was
    /// downloaded.
    /// </summary>
    public WWW DownloadWeekBundle(int weekIndex)
    {
        WWW www = Wait(new WWW(DownloadUtils.GetUrlForWeek(weekIndex)));
        Save(www, DownloadUtils.GetWeekPathInDocuments(weekIndex));
        return www;
    }

    /// <summary>
    /// The week's bundle: the downloaded file if there is one, else the one in StreamingAssets.
    /// </summary>
    public WWW DownloadWeekBundleNoCallbacks(int weekIndex)
    {
        return Load(DownloadUtils.GetWeekPathInDocuments(weekIndex), DownloadUtils.GetWeekPathInStreamingAssets(weekIndex));
    }

    public WWW DownloadWorldBundleNoCallbacks(int worldIndex)
    {
        return Load(DownloadUtils.GetWorldPathInDocuments(worldIndex), DownloadUtils.GetWorldPathInStreamingAssets(worldIndex));
    }

    private static WWW Load(string downloadedPath, string streamingAssetsPath)
    {
        return Wait(new WWW(File.Exists(downloadedPath) ? "file://" + downloadedPath : streamingAssetsPath));
    }

    private static WWW Wait(WWW www)
    {
        while (!www.isDone)
        {
        }
        return www;
    }

    /// <summary>
    /// Writes the downloaded bytes to path; false when the request failed.
    /// </summary>
    private static bool Save(WWW www, string path)
    {
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Download to " + path + " failed: " + www.error);
            return false;
        }

        File.WriteAllBytes(path, www.bytes);
        return true;
    }
}
