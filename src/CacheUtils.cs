using UnityEngine;

/// <summary>
/// Hashes of the bundles shipped in StreamingAssets, read once from the platform's
/// AssetBundleManifest (StarterPack/Android or StarterPack/iOS).
/// </summary>
public static class CacheUtils
{
    private static AssetBundleManifest manifest;

    public static Hash128 GetHashForAssetBundle(string assetBundleName)
    {
        if (manifest == null)
        {
            AssetBundle manifestBundle = AssetBundle.LoadFromFile(DownloadUtils.GetManifestPath());
            manifest = manifestBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
            // The manifest asset stays loaded after its bundle is released.
            manifestBundle.Unload(false);
        }

        return manifest.GetAssetBundleHash(assetBundleName);
    }
}
