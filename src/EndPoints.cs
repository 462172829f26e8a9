using System;

/// <summary>
/// Every server address, built on one base address taken from the environment variable
/// GAME_SERVER_URL (ending with "/", e.g. "http://127.0.0.1:8080/").
/// </summary>
public static class EndPoints
{
	private static string GetBaseUrl()
	{
		return Environment.GetEnvironmentVariable("GAME_SERVER_URL");
	}

	/// <summary>
	/// Root of the content bucket, or of the test bucket beside it when the secret room's "use test
	/// bundles" is on; DownloadUtils appends "android/weeks/week9.assetbundle" etc.
	/// </summary>
	public static string GetAwsS3Url()
	{
		return GetBaseUrl() + (CustomGlobals.Configuration.DEBUG_GetUseTestBundles() ? "test-bucket/" : "bucket/");
	}

	public static string GetConfigurationUrl()
	{
		return GetBaseUrl() + "configuration.json";
	}

	/// <summary>
	/// The server answers "updated" when its file is not newer than currentVersion.
	/// </summary>
	public static string GetHpLocalizationJsonUrl(long currentVersion)
	{
		return GetBaseUrl() + "localization/hp_localization.json?version=" + currentVersion;
	}

	public static string GetReceiptValidationUrl()
	{
		return GetBaseUrl() + "receipt";
	}

	public static string GetStoreUrl()
	{
		return GetBaseUrl() + "store";
	}

	public static string GetTermsOfServiceUrl()
	{
		return GetBaseUrl() + "terms.html";
	}

	/// <summary>
	/// Answered by the server when it is reachable (ConnectionUtils).
	/// </summary>
	public static string GetPingUrl()
	{
		return GetBaseUrl() + "ping";
	}
}
