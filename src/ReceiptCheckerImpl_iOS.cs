/*
 * Sends the Apple receipt to the validation server and turns the response into user state,
 * eligible weeks and tracking. A missing status, a nonzero status, missing latest_receipt_info or
 * no matching receipts fall back to SubscriptionManager.LocalReceiptCheck. Otherwise the last
 * pending_renewal_info entry supplies the auto-renew and expiration intent. The last
 * latest_receipt_info entry's product id picks which receipts count. Matching receipts add
 * eligible weeks and give the latest expiry, which decides EXPIRED, FREE_TRIAL or PAYING.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;


public class ReceiptCheckerImpl_iOS : ReceiptCheckImpl {
    /// <summary>
    /// PlayerPrefs flag, true by default; set false after a cancellation is tracked, so it is
    /// tracked only once while it stays false.
    /// </summary>
    private const string AUTO_RENEW_STATUS_TAG = "AUTO_RENEW_STATUS_TAG";

	public IEnumerator Check(string receipt)
	{
		var dict = new Dictionary<string, string>();
		dict.Add ("receipt", receipt);

        byte[] body = System.Text.Encoding.ASCII.GetBytes(MiniJSON.Json.Serialize(dict).ToCharArray());

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");

        WWW www = new WWW(EndPoints.GetReceiptValidationUrl(), body, headers);
        yield return www;

        Debug.Log(www.text);

        // The whole response text is unescaped before parsing.
        var json = Regex.Unescape(www.text);
		var serverResponseData = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;

		if (!serverResponseData.ContainsKey ("status")) 
        {
			SubscriptionManager.GetInstance().LocalReceiptCheck();
		} 
        else 
        {
			var status = (long)serverResponseData ["status"];
			if (status == 0 && serverResponseData.ContainsKey ("latest_receipt_info")) 
            {
				var pending_renewal_infos = serverResponseData ["pending_renewal_info"] as List<object>;
				var lastPendingRenewalInfo = pending_renewal_infos [pending_renewal_infos.Count - 1] as Dictionary<string,object>;

				var autoRenewStatus = lastPendingRenewalInfo ["auto_renew_status"] as string;

				// Tracks a cancellation only when renewal is off and the flag still holds its true
				// state.
				if (autoRenewStatus == "0" && CustomPlayerPrefs.GetBool(AUTO_RENEW_STATUS_TAG, true)) 
                {
					SubscriptionManager.GetInstance ().TrackCancelledSubscription ();
					CustomPlayerPrefs.SetBool (AUTO_RENEW_STATUS_TAG, false);
				}

                // Reset before summing, so the total is rebuilt from the receipts on every check.
                SubscriptionManager.GetInstance().SetEligibleWeeks(0);
                
                var currentTimeMillis = (long)serverResponseData["current_date_ms"];

                var receipts = serverResponseData["latest_receipt_info"] as List<object>;
                
				var maxExpireTimeMillis = 0L;
                Dictionary<string, object> maxExpirationReceipt = null;

				// Only receipts with the same product id as the last entry are counted.
				var renewingProductId = (receipts [receipts.Count - 1] as Dictionary<string,object>) ["product_id"] as string;
				Debug.Log ("kestrel product id = " + renewingProductId);
				
                var receiptsList = new List<string>();

                foreach (var singleReceiptInfoData in receipts)
                {
                    var singleReceipt = singleReceiptInfoData as Dictionary<string, object>;
                    
                    if (singleReceipt ["product_id"] as string == renewingProductId) 
                    {
                        receiptsList.Add((string)singleReceipt["transaction_id"]);
                        
                        var expires_dateMillis = long.Parse((string)singleReceipt["expires_date_ms"]);
                        if (expires_dateMillis > maxExpireTimeMillis)
                        {
                            maxExpireTimeMillis = expires_dateMillis;
                            maxExpirationReceipt = singleReceipt;
                        }

                        var purchase_dateMillis = long.Parse((string)singleReceipt["purchase_date_ms"]);

						// Periods are clipped at the server's current time. Example: purchase 0,
						// expiry 2000 and now 1500 adds the span 0 to 1500.
						var endDateMillis = expires_dateMillis < currentTimeMillis ? expires_dateMillis : currentTimeMillis;
						SubscriptionManager.GetInstance().AddEligibleWeeks(purchase_dateMillis, endDateMillis);
                    }
                }

                if (maxExpirationReceipt != null)
                {
                    // An expiry equal to the current time counts as expired.
                    if (currentTimeMillis >= maxExpireTimeMillis)
                    {
						var expiration_intent = lastPendingRenewalInfo ["expiration_intent"] as string;
						SubscriptionManager.GetInstance().TrackExpiration(expiration_intent);
						UserManager.GetInstance().SetState(UserManager.State.EXPIRED);
                    }
                    else 
                    {
						// The trial flag is read as the string "true" or "false" from the receipt
						// with the latest expiry.
						var is_trial_period = bool.Parse((string) maxExpirationReceipt["is_trial_period"]);
						if (is_trial_period)
						{
							SubscriptionManager.GetInstance().TrackToFreeTrial();
							UserManager.GetInstance().SetState(UserManager.State.FREE_TRIAL);
						}
						else 
						{
							SubscriptionManager.GetInstance().TrackToPaid();
							UserManager.GetInstance().SetState(UserManager.State.PAYING);
						}
                    }

                    // One TrackReceipt per matching transaction, each with the same revenue and
                    // currency stored by Purchaser.
                    foreach (string transaction_id in receiptsList) {
                        SubscriptionManager.GetInstance ().TrackReceipt (ReceiptChecker.realRevenue, ReceiptChecker.realCurrency, transaction_id);
                    }
                    
                    CustomPlayerPrefs.SetString("last_expiration_date_in_ms", maxExpireTimeMillis.ToString());
                    // Like the Android check, stores the week count less 9 alongside the latest
                    // expiry.
                    CustomPlayerPrefs.SetInt("number_of_eligible_weeks", SubscriptionManager.GetInstance().GetNumberOfEligibleWeeks() - 9);
                    CustomPlayerPrefs.Save();
                    
					SubscriptionManager.GetInstance().TrackEligibleWeeks();
					SubscriptionManager.GetInstance().OnReceiptCheckCompleted();
				} 
                else
                {   
					Debug.Log("something went wrong with receipt 1");
					SubscriptionManager.GetInstance().LocalReceiptCheck();
				}

			} else {
				Debug.Log("something went wrong with receipt 2");
				SubscriptionManager.GetInstance().LocalReceiptCheck();
			}
		}
        yield return null;
    }
}
