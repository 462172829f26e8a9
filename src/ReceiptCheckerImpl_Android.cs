/*
 * Checks a Google Play subscription receipt with the validation server, then updates user state
 * and eligible weeks. It unwraps the receipt's nested JSON down to purchaseToken and posts it with
 * the current product id. It compares the server's expiry time with its current time to choose
 * EXPIRED, FREE_TRIAL or PAYING. The first start date is kept under KEY_START_DATE_IN_MS and
 * eligible weeks are rebuilt from it, then expiry and weeks are saved. Both the empty-receipt path
 * and the full path end with OnReceiptCheckCompleted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GalraNix;

public class ReceiptCheckerImpl_Android : ReceiptCheckImpl {
	/// <summary>
	/// Cleared when the subscription is found expired, so the next active check reads a new start
	/// date from the server.
	/// </summary>
	public const string KEY_START_DATE_IN_MS = "start_date_in_ms";

	public IEnumerator Check(string receipt)
	{
        // An empty receipt reports the check complete without touching user state or stored dates.
        if(string.IsNullOrEmpty(receipt))
        {
            Debug.Log("The receipt is null or empty");
            SubscriptionManager.GetInstance().OnReceiptCheckCompleted();
            yield break;
        }
        
        // Three JSON layers: the receipt's Payload string, the json string inside it, and then the
        // token.
        var receiptJson = MiniJSON.Json.Deserialize(receipt) as Dictionary<string, object>;
        var payload = MiniJSON.Json.Deserialize((string)receiptJson["Payload"]) as Dictionary<string, object>;
        var payloadJson = MiniJSON.Json.Deserialize((string)payload["json"]) as Dictionary<string, object>;
        var purchaseToken = (string)payloadJson["purchaseToken"];

        var dict = new Dictionary<string, string>();
        dict.Add("purchase_token", purchaseToken);
        dict.Add("iap_id", HighlightsAbTest.GetInstance().GetProductId());
        
        byte[] body = System.Text.Encoding.ASCII.GetBytes(MiniJSON.Json.Serialize(dict).ToCharArray());

        var headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");

        WWW www = new WWW(EndPoints.GetReceiptValidationUrl(), body, headers);
        // Suspends the coroutine until the POST finishes.
        yield return www;

        Debug.Log("Server Result:");
        Debug.Log(www.text);

        var serverResponseData = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
        
        // expiryTimeMillis comes as a string and is parsed; current_date_ms is cast straight from
        // the parsed number.
        var expiryTimeMillis = long.Parse((string) serverResponseData["expiryTimeMillis"]);
        var currentTimeMillis = (long)serverResponseData["current_date_ms"];

        // Strictly greater, so an expiry equal to the server's current time still counts as
        // active. Example: current 1000 and expiry 900 gives EXPIRED.
        if (currentTimeMillis > expiryTimeMillis) 
        {
            SubscriptionManager.GetInstance().TrackExpiration(string.Empty);
            UserManager.GetInstance().SetState(UserManager.State.EXPIRED);
        } 
        else 
        {
			long paymentState = (long)serverResponseData["paymentState"];

			// A paymentState of 2 sets FREE_TRIAL; every other value sets PAYING.
			if (paymentState == 2)
			{
				SubscriptionManager.GetInstance().TrackToFreeTrial();
				UserManager.GetInstance().SetState(UserManager.State.FREE_TRIAL);
			}
			else 
			{
				SubscriptionManager.GetInstance ().TrackToPaid ();
				UserManager.GetInstance ().SetState (UserManager.State.PAYING);
			}
        }

        // Reads the state just set, so this branch follows the expiry decision above.
        if (UserManager.GetInstance().GetState() == UserManager.State.EXPIRED)
        {
            CustomPlayerPrefs.SetString(KEY_START_DATE_IN_MS, string.Empty);
            SubscriptionManager.GetInstance().SetEligibleWeeks(0);
        } 
        else 
        {
            var previousStartDate = CustomPlayerPrefs.GetString(KEY_START_DATE_IN_MS, string.Empty);

            // First active check: the start time is taken from the server and saved, and weeks are
            // added on top of the current count.
            if (string.IsNullOrEmpty(previousStartDate)) 
            {
                SubscriptionManager.GetInstance().TrackReceipt(ReceiptChecker.realRevenue, ReceiptChecker.realCurrency, (string)serverResponseData["orderId"]);
            
                var startDateMillis = long.Parse((string)serverResponseData["startTimeMillis"]);
                SubscriptionManager.GetInstance().AddEligibleWeeks(startDateMillis, currentTimeMillis);
                
                CustomPlayerPrefs.SetString(KEY_START_DATE_IN_MS, startDateMillis.ToString());
            }
            else 
            {
                SubscriptionManager.GetInstance().TrackReceipt(ReceiptChecker.realRevenue, ReceiptChecker.realCurrency, (string)serverResponseData["orderId"]);
                
                // Later checks reuse the saved start date and reset weeks to 0 before adding, so
                // the same span is not counted twice.
                var startDateMillis = long.Parse(previousStartDate);
                SubscriptionManager.GetInstance().SetEligibleWeeks(0);
                SubscriptionManager.GetInstance().AddEligibleWeeks(startDateMillis, currentTimeMillis);
            }
        }
            
        // Saves the expiry and the week count less 9, then Save writes them out before tracking
        // and completion.
        CustomPlayerPrefs.SetString("last_expiration_date_in_ms", expiryTimeMillis.ToString());
        CustomPlayerPrefs.SetInt("number_of_eligible_weeks", SubscriptionManager.GetInstance().GetNumberOfEligibleWeeks() - 9);
        CustomPlayerPrefs.Save();
        
        SubscriptionManager.GetInstance().TrackEligibleWeeks();
        
        SubscriptionManager.GetInstance().OnReceiptCheckCompleted();
	}
}
