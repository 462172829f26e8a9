using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Checks the subscription receipt: remotely through the platform's ReceiptCheckImpl, or locally
/// (offline) from what the last remote check stored.
/// </summary>
public class ReceiptChecker
{
	// Price and currency of the last purchase, read when the receipt is tracked.
	public static string realCurrency;
	public static float realRevenue;

	private const string KEY_LAST_EXPIRATION_DATE_IN_MS = "last_expiration_date_in_ms";
	private const string KEY_NUMBER_OF_ELIGIBLE_WEEKS = "number_of_eligible_weeks";

	/// <summary>
	/// Android checks with Google Play's token, iOS and macOS with the Apple receipt. The returned
	/// coroutine ends by calling SubscriptionManager back.
	/// </summary>
	public IEnumerator RemoteCheck(string receipt)
	{
		ReceiptCheckImpl impl;
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
		{
			impl = new ReceiptCheckerImpl_iOS();
		}
		else
		{
			impl = new ReceiptCheckerImpl_Android();
		}
		return impl.Check(receipt);
	}

	/// <summary>
	/// Restores the state from the stored expiry date: past it a subscriber becomes expired with no
	/// weeks; before it the stored weeks come back (stored minus the 9 starting weeks, as the
	/// remote checks write them). Nothing stored leaves the state as it is.
	/// </summary>
	public void LocalCheck()
	{
		string lastExpiration = CustomPlayerPrefs.GetString(KEY_LAST_EXPIRATION_DATE_IN_MS, string.Empty);
		if(!string.IsNullOrEmpty(lastExpiration))
		{
			double expirationInMs = double.Parse(lastExpiration, CultureInfo.InvariantCulture);
			double nowInMs = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;

			if(nowInMs >= expirationInMs)
			{
				if(UserManager.GetInstance().IsSubscriber())
				{
					UserManager.GetInstance().SetState(UserManager.State.EXPIRED);
				}
				SubscriptionManager.GetInstance().SetEligibleWeeks(0);
			}
			else
			{
				SubscriptionManager.GetInstance().SetEligibleWeeks(CustomPlayerPrefs.GetInt(KEY_NUMBER_OF_ELIGIBLE_WEEKS, 0));
			}
		}

		SubscriptionManager.GetInstance().OnReceiptCheckCompleted();
	}
}
