// Stand-in for the PreciseLocale native plugin (not available here): language and region from this machine's culture.
using System.Globalization;

public static class PreciseLocale
{
	/// <summary>Two-letter language of the current culture, "en" when invariant.</summary>
	public static string GetLanguage()
	{
		var culture = CultureInfo.CurrentCulture;
		return culture.Equals(CultureInfo.InvariantCulture) ? "en" : culture.TwoLetterISOLanguageName;
	}

	/// <summary>Two-letter region of the current culture, "US" when invariant or without a region.</summary>
	public static string GetRegion()
	{
		var culture = CultureInfo.CurrentCulture;
		if (culture.Equals(CultureInfo.InvariantCulture)) return "US";
		try { return new RegionInfo(culture.Name).TwoLetterISORegionName; }
		catch (System.ArgumentException) { return "US"; }
	}
}
