/// <summary>
/// The offer screen ("Scenes/OfferScreen") is not part of this code; only its flag is.
/// </summary>
public static class OfferScreenManager
{
	/// <summary>
	/// True when the offer screen is shown again to a returning decide-later or expired user.
	/// </summary>
	public static bool IsOSRethrown = false;
}
