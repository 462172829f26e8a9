/*
 * Coordinates subscription purchase, restore and receipt checking on top of a child Purchaser and
 * a ReceiptChecker, and works out how many content weeks a user may open. Subscribe, Restore and
 * ReceiptCheck each start one operation and share a single busy flag and a single stored delegate,
 * so a call made while another operation is pending is dropped without notice. Results come back
 * through the public callback methods, which find the right delegate method by reflection, clear
 * the flag and forward the result. Eligible weeks are built up from receipt date ranges, capped by
 * the server's count and offset by the starting weeks; the Track methods send analytics events and
 * keep payment counters in CustomPlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using mixpanel;
using System.Collections.Generic;
using GalraNix;

public class SubscriptionManager : MonoBehaviour 
{
	/// <summary>
	/// Awake stores this key as true when the configuration forces fake receipts;
	/// IsFakeReceiptForced reads it only in debug builds or while that configuration flag is on.
	/// </summary>
	public static string KEY_FORCE_FAKE_RECEIPT = "force_fake_receipt";
	/// <summary>
	/// Preferences key whose stored string becomes source_start_free_trial in TrackToFreeTrial,
	/// unless a deep link overrides it.
	/// </summary>
	public static string KEY_START_FREE_TRIAL_ORIGIN = "start_free_trial_origin";
	/// <summary>
	/// End of the last range passed to AddEligibleWeeks; a new range that starts exactly here
	/// counts as contiguous. It starts at 0, and SetEligibleWeeks does not reset it.
	/// </summary>
	private double prevReceiptEndDateInMs;
	
	/// <summary>
	/// Divisor in GetWorldFromWeek.
	/// </summary>
	public const int WEEKS_IN_WORLD = 4;
	public const int GAMES_IN_WEEK = 5;
	
	public const int RACER_PUZZLES_WHEN_YOU_START = 4;

	/// <summary>
	/// Added to the count in each GetNumberOfEligibleWeeks branch except the decide-later and
	/// show-all ones.
	/// </summary>
	public const int WEEKS_WHEN_YOU_START = 9;
	public const int WORLDS_WHEN_YOU_START = 4;

	/// <summary>
	/// Returned as is by GetNumberOfEligibleWeeks when the show-all-weeks debug option is on.
	/// </summary>
	private const int DEBUG_UNLOCK_ALL_WEEKS = 103;

	/// <summary>
	/// Counts the receipts TrackReceipt has already reported.
	/// </summary>
	private const string INCREMENTAL_PAYMENT_NUMBER_TAG = "INCREMENTAL_PAYMENT_NUMBER_TAG";
	/// <summary>
	/// Running revenue total that TrackReceipt adds each receipt's revenue to.
	/// </summary>
	private const string PREVIOUS_REVENUE_TAG = "PREVIOUS_REVENUE_TAG";

	/// <summary>
	/// ReceiptCheck writes this from its argument only when the call is accepted, so a dropped call
	/// leaves the earlier value.
	/// </summary>
	public bool isReceiptCheckedAfterRestore = false;

	/// <summary>
	/// Holds the first instance to run Awake; later instances do not replace it.
	/// </summary>
	private static SubscriptionManager sharedInstance;

	private Purchaser purchaser;
	private ReceiptChecker receiptChecker;

	/// <summary>
	/// Delegate of the pending operation. Each callback casts it to the interface whose method
	/// HasMethod finds, and it is not cleared after completion.
	/// </summary>
	private RemoteOperationDelegate operationOrigin;
    /// <summary>
    /// Set when a store Subscribe, a Restore or a ReceiptCheck starts, and cleared only inside a
    /// callback whose method the stored origin has. While it is true, those three entry points do
    /// nothing.
    /// </summary>
    private bool anOperationIsProcessing = false;
	/// <summary>
	/// Weeks earned from receipt ranges, before the starting weeks are added or the server cap is
	/// applied.
	/// </summary>
	private int numberOfEligibleWeeks;
	private int daysBeforeNextWeek;
	/// <summary>
	/// SetAvailableWeeksOnServer stores the server's count minus one here; 0 means no cap.
	/// </summary>
	private int availableWeeksOnServer;

	/// <summary>
	/// Ceiling division by WEEKS_IN_WORLD: weeks 1 to 4 give world 1, week 5 gives (5+3)/4 = 2, and
	/// week 0 gives 0.
	/// </summary>
	public static int GetWorldFromWeek(int week) 
	{
		return (week + WEEKS_IN_WORLD - 1) / WEEKS_IN_WORLD;
    }

	public static SubscriptionManager GetInstance()
	{
		return sharedInstance;
	}
	
	/// <summary>
	/// Only the first instance registers itself, but every instance still runs the fake-receipt
	/// setup.
	/// </summary>
	void Awake()
	{
		if( sharedInstance == null )
		{
			sharedInstance = this;
		}

		if (CustomGlobals.Configuration.FORCE_FAKE_RECEIPT)
		{
			Debug.Log( "FORCE_FAKE_RECEIPT" );
			CustomPlayerPrefs.SetBool( KEY_FORCE_FAKE_RECEIPT, true );
		}
	}

	/// <summary>
	/// purchaser and receiptChecker are assigned only here, so the methods that use them need Start
	/// to have run. GetComponentInChildren also searches this object itself.
	/// </summary>
	void Start () 
	{
		purchaser = GetComponentInChildren<Purchaser>();
		purchaser.InitializePurchasing();
		receiptChecker = new ReceiptChecker();
	}
	
	public bool IsInitialized()
	{
		return purchaser.IsInitialized();
	}

	public void InitializePurchasing()
	{
		purchaser.InitializePurchasing();
	}

	/// <summary>
	/// Special content is cleared on both paths, but only when no operation is pending. On the
	/// store path the result arrives later through OnPurchaseProcessed or the callbacks. On the
	/// fake-receipt path the user becomes paying at once, and the delegate is called before this
	/// method returns.
	/// </summary>
	public void Subscribe(SubscribeDelegate operationOrigin, bool useDiscount)
	{
        if( !anOperationIsProcessing )
		{
			SpecialContentManager.GetInstance().ClearSpecialContentAfterSubscription();
			if ( ! IsFakeReceiptForced() )
			{
				anOperationIsProcessing = true;
				this.operationOrigin = operationOrigin;
				string productId = string.Empty;
				// A discounted purchase takes DiscountManager's product; otherwise the A/B test
				// supplies the product id.
				if(useDiscount)
				{
					productId = DiscountManager.GetInstance().GetProduct().ProductId;
				} else 
				{
					productId = HighlightsAbTest.GetInstance().GetProductId();
				}

				purchaser.BuySubscription( productId );
			} else
			{
				UserManager.GetInstance().SetState(UserManager.State.PAYING);
				SetEligibleWeeks(0);
				CustomPlayerPrefs.SetString("last_expiration_date_in_ms", (DateTime.Now.Millisecond+TimeSpan.FromDays(28).TotalMilliseconds).ToString());

				// With local weeks just set to 0, and outside the debug and decide-later modes,
				// GetNumberOfEligibleWeeks returns WEEKS_WHEN_YOU_START plus at most 0, so the
				// stored value is at most 0.
				CustomPlayerPrefs.SetInt("number_of_eligible_weeks", (GetInstance().GetNumberOfEligibleWeeks()-WEEKS_WHEN_YOU_START));

				CustomPlayerPrefs.Save();

				// The delegate is called directly here: no subscription_completed event is
				// tracked, and anOperationIsProcessing was never set.
				operationOrigin.OnSubscribeCompleted();
				HighlightsAnalytics.GetInstance().StartTimerWithKey("DAYS_SINCE_FREE_TRIAL_TAG");
			}
			
		}
	}

	/// <summary>
	/// There is no fake-receipt shortcut here. The busy flag stays set until a restore callback
	/// runs with an origin that has that method.
	/// </summary>
	public void Restore(RestorePurchasesDelegate operationOrigin)
	{
		if( !anOperationIsProcessing )
        {
			SpecialContentManager.GetInstance().ClearSpecialContentAfterSubscription();
			anOperationIsProcessing = true;
			this.operationOrigin = operationOrigin;
			purchaser.RestorePurchases();
		}
	}

	/// <summary>
	/// ConnectionUtils.PerformWithConnection gets the remote check as its first action and the
	/// local check as its second. Before the purchaser is initialized, only the local check runs.
	/// </summary>
	public void ReceiptCheck(ReceiptCheckDelegate operationOrigin, bool isReceiptCheckedAfterRestore)
	{
	
		if( !anOperationIsProcessing )
        {
			Debug.Log("colto receipt check");
			
			this.isReceiptCheckedAfterRestore = isReceiptCheckedAfterRestore;
			anOperationIsProcessing = true;
			this.operationOrigin = operationOrigin;

			// The fake path finishes at once through OnReceiptCheckCompleted, which clears the
			// busy flag when the origin's type has a public method with that name.
			if ( IsFakeReceiptForced() )
			{
				// Do not bother about receipts. If we assume the receipt was false, then this must be a debug build, so
				// the receipt should be true when debug build
				OnReceiptCheckCompleted();
				return;
			}

			// The receipt is read before the initialization check, so it is fetched even when only
			// the local check will run.
			string receipt = purchaser.GetReceipt() ;

			if(IsInitialized())
			{
				ConnectionUtils.PerformWithConnection(
				() => {
					// The remote check runs as a coroutine on this component, so it stops if this
					// GameObject is deactivated or destroyed.
					StartCoroutine(receiptChecker.RemoteCheck(receipt)) ;
				},
				() => {
					receiptChecker.LocalCheck();
				});
			} 
			else 
			{
				receiptChecker.LocalCheck();
			}
			
		}
	}

	/// <summary>
	/// Runs the local check outside the operation gate. It does not check or set
	/// anOperationIsProcessing, and it leaves operationOrigin as it is.
	/// </summary>
	public void LocalReceiptCheck()
	{
		receiptChecker.LocalCheck();
	}

	/// <summary>
	/// A purchase result that arrives while no operation is pending is dropped. A failure reported
	/// here is always marked as not cancelled by the user.
	/// </summary>
	public void OnPurchaseProcessed( bool success )
	{
        if (anOperationIsProcessing)
        {
            if (success)
            {
                OnSubscribeCompleted();
            }
            else
            {
                OnPurchaseProcessFailed(false);
            }
        }
	}

	/// <summary>
	/// The HasMethod lookup on the origin serves as its type test. The event is tracked and the
	/// flag cleared before the delegate runs, so the delegate may start a new operation from its
	/// callback. If the origin lacks the method, only a log line is written and the flag stays set.
	/// </summary>
	public void OnSubscribeCompleted()
	{
		if ( HasMethod( operationOrigin, "OnSubscribeCompleted" ) )
		{
			TrackSubscriptionCompleted();

            anOperationIsProcessing = false;
			((SubscribeDelegate) operationOrigin).OnSubscribeCompleted();

		} else
		{
			Debug.Log( "app not crashing" );
		}
	}

	/// <summary>
	/// Passes the caller's cancel flag through; no failure event is tracked here.
	/// </summary>
	public void OnPurchaseProcessFailed(bool userCancel)
	{
		if ( HasMethod( operationOrigin, "OnSubscribeFailed" ) )
		{
            anOperationIsProcessing = false;
            ((SubscribeDelegate)operationOrigin).OnSubscribeFailed(userCancel);
        } else
		{
			Debug.Log( "app not crashing" );
		}
	}

	/// <summary>
	/// The dialog is shown even when no operation is pending. The null test must come before
	/// HasMethod, which calls GetType on its argument.
	/// </summary>
	public void OnPurchasingUnavailable()
	{
		AlertDialog.CreateLocalizedDialog( "inAppDisabled" );

		if (operationOrigin != null && HasMethod(operationOrigin, "OnSubscribeFailed"))
        {
            anOperationIsProcessing = false;
            ((SubscribeDelegate)operationOrigin).OnSubscribeFailed(false);
        } else
		{
			Debug.Log( "app not crashing" );
		}
	}
   
    public void OnReceiptCheckCompleted()
	{
		if ( HasMethod( operationOrigin, "OnReceiptCheckCompleted" ) )
		{
            anOperationIsProcessing = false;
            ((ReceiptCheckDelegate) operationOrigin).OnReceiptCheckCompleted();
		} else
		{
			Debug.Log( "app not crashing" );
		}
	}

	public void OnRestorePurchasesCompleted()
	{
		if ( HasMethod( operationOrigin, "OnRestorePurchasesCompleted" ) )
		{
			anOperationIsProcessing = false;
			((RestorePurchasesDelegate) operationOrigin).OnRestorePurchasesCompleted();
		} else
		{
			Debug.Log( "app not crashing" );
		}
	}

	public void OnRestorePurchasesFailed()
	{
		if ( HasMethod( operationOrigin, "OnRestorePurchasesFailed" ) )
		{
			anOperationIsProcessing = false;
			((RestorePurchasesDelegate) operationOrigin).OnRestorePurchasesFailed();
		} else
		{
			Debug.Log( "app not crashing" );
		}
	}

	/// <summary>
	/// Replaces the receipt-derived count, and AddEligibleWeeks adds to it afterwards.
	/// </summary>
	public void SetEligibleWeeks(int weeks)
	{
		numberOfEligibleWeeks = weeks;
	}
	
	/// <summary>
	/// Counts the delivery days in the range: the full weeks, plus one more if the leftover days
	/// reach back to a delivery day. Example with Monday delivery and a range from a Saturday to
	/// the Tuesday ten days later: weeks = 1, rest = 3, diff = Tuesday(2) - Monday(1) = 1, and 3
	/// &gt;= 1 gives 2, matching the two Mondays inside the range.
	/// </summary>
	public void AddEligibleWeeks(double startDateInMs, double endDateInMs)
	{
		// Both arguments are milliseconds since the Unix epoch.
		DateTime startDate = new DateTime(1970,1,1).AddMilliseconds(startDateInMs);
		DateTime endDate = new DateTime(1970,1,1).AddMilliseconds(endDateInMs);

        TimeSpan differenceDates = endDate - startDate;
        int weeks = (int) Math.Floor(differenceDates.TotalDays / 7);
        // Whole days left over after the full weeks, from 0 to 6; the cast drops any fraction.
        int rest = (int) (differenceDates.TotalDays % 7);
        // Days from the most recent delivery day to the end date's weekday, wrapped into 0 to 6:
        // ending on Sunday(0) with Monday(1) delivery gives -1 + 7 = 6.
        int diffFromDeliveryDay = (int)endDate.DayOfWeek - (int)RemoteConfigurationManager.GetInstance().GetDeliveryDay();
        if (diffFromDeliveryDay < 0) diffFromDeliveryDay += 7;

        if (rest >= diffFromDeliveryDay)
            weeks++;

        // A range that starts exactly at the previous end, on a delivery day, would count that day
        // twice: the previous range counted it with diff 0. The weeks > 0 test keeps the result
        // from going below zero.
        if (weeks > 0 && prevReceiptEndDateInMs == startDateInMs && startDate.DayOfWeek == RemoteConfigurationManager.GetInstance().GetDeliveryDay())
            weeks--;

		numberOfEligibleWeeks += weeks;

		// Kept for the next call's contiguity test, which uses exact double equality.
		prevReceiptEndDateInMs = endDateInMs;
	}

	/// <summary>
	/// Checks run in this order: decide-later or expired users take DecideLaterManager's count,
	/// then the show-all debug value, then a forced debug week capped by the server, then the
	/// receipt count. Example: 5 receipt weeks and SetAvailableWeeksOnServer(4), which stores 3,
	/// give min(5, 3) + 9 = 12.
	/// </summary>
	public int GetNumberOfEligibleWeeks()
	{
		if (UserManager.GetInstance().IsDecideLaterOrExpired())
			return DecideLaterManager.GetInstance().GetNumberOfEligibleWeeks();

		if (CustomGlobals.Configuration.DEBUG_GetShowAllWeeks())
			return DEBUG_UNLOCK_ALL_WEEKS;

		if (CustomGlobals.Configuration.DEBUG_GetForceCurrentWeek () != -1)
		{
			return Math.Min(CustomGlobals.Configuration.DEBUG_GetForceCurrentWeek(), availableWeeksOnServer) + WEEKS_WHEN_YOU_START;
		}

		// Zero means the server reported 1 week or the value was never set, and the receipt count
		// is then used without a cap.
		if (availableWeeksOnServer == 0)
		{
			return numberOfEligibleWeeks + WEEKS_WHEN_YOU_START;
		}

		return Math.Min(numberOfEligibleWeeks, availableWeeksOnServer) + WEEKS_WHEN_YOU_START;
	}

	/// <summary>
	/// Gives 1 to 7; on the delivery day itself it gives 7, not 0. Example: Friday(5) with
	/// Monday(1) delivery gives 7 + (1 - 5) = 3.
	/// </summary>
	public void SetDaysBeforeNextWeek(DayOfWeek currentDay)
	{
		DayOfWeek deliveryDay = RemoteConfigurationManager.GetInstance().GetDeliveryDay();
		int days = 0;
		if ((int)deliveryDay - (int)currentDay > 0)
		{
			days = (int)deliveryDay-(int)currentDay;
		} else
		{
			days = 7 + ((int)deliveryDay - (int)currentDay);
		}
		daysBeforeNextWeek = days;
	}

	public int GetDaysBeforeNextWeek()
	{
		return daysBeforeNextWeek;
	}

	public void SetAvailableWeeksOnServer(int weeks)
	{
		// A server count of 0 stores -1, which caps GetNumberOfEligibleWeeks at -1 + 9 = 8.
		availableWeeksOnServer = weeks-1;
	}

    public string GetPrice(string productId) 
	{
        return purchaser.GetPrice(productId);
    }

	/// <summary>
	/// In a release build with the configuration flag off, this is false whatever is stored.
	/// Otherwise the stored key decides, and it defaults to false.
	/// </summary>
	private bool IsFakeReceiptForced()
	{
		if ( !CustomGlobals.Configuration.FORCE_FAKE_RECEIPT && !Debug.isDebugBuild )
		{
			return false;
		}
		return CustomPlayerPrefs.GetBool( KEY_FORCE_FAKE_RECEIPT, false );
	}

	/// <summary>
	/// Looks up a public method by name on the runtime type, so an explicitly implemented interface
	/// method is not found. A null object throws here, and more than one public overload with that
	/// name makes GetMethod throw AmbiguousMatchException.
	/// </summary>
	private bool HasMethod( object objectToCheck, string methodName )
	{
		Type type = objectToCheck.GetType();
		return type.GetMethod( methodName ) != null;
	}

	/// <summary>
	/// A user in the DECIDE_LATER state passes both checks below, so that user gets both
	/// trial_sign_up and convert_to_paid.
	/// </summary>
	public void TrackToFreeTrial()
	{
		//user state
		HighlightsAnalytics.GetInstance().RegisterSuperAndPeopleProperty("user_state", "free_trial", true);
		
		//timer to track days in free trial
		if(UserManager.GetInstance().GetState() != UserManager.State.FREE_TRIAL)
		{
			HighlightsAnalytics.GetInstance().StartTimerWithKeyOnce("DAYS_SINCE_FREE_TRIAL_TAG");		//days free trial

			string dateStartFreeTrial = HighlightsAnalytics.GetInstance().GetFormattedDate();
			string screenOriginSource = CustomPlayerPrefs.GetString( SubscriptionManager.KEY_START_FREE_TRIAL_ORIGIN, string.Empty ); //trial_sign_up
			if(MainMenuController.ShouldUseDeepLinkAsCvrSource)screenOriginSource="deep_linking";
			
			Value properties 				=new Value();
			properties["date_start_free_trial"]		=dateStartFreeTrial;
			properties["source_start_free_trial"]	=screenOriginSource;

			List<HighlightsAnalytics.AnalyticsServices> services = new List<HighlightsAnalytics.AnalyticsServices>();
			HighlightsAnalytics.GetInstance().TrackEventWithProperties("trial_sign_up", properties, services);
		}

		//track decide later sprint5 updated sprint6
		if(UserManager.GetInstance().GetState() == UserManager.State.DECIDE_LATER)
		{
			HighlightsAnalytics.GetInstance().StopTimerWithKey("DECIDE_LATER_DURATION_TAG");	
			// A value of -1 leaves decide_later_duration out of the event, but -1 is still
			// registered as a property below.
			int decideLaterDuration = HighlightsAnalytics.GetInstance().GetTimerInDaysByKey("DECIDE_LATER_DURATION_TAG");
			Value properties =new Value();
			if(decideLaterDuration != -1)
			{
				properties[ "decide_later_duration" ] = decideLaterDuration;
			}

			// Source priority: the active OfferScreen scene first, then a loaded ParentPage scene,
			// then a deep link, and otherwise cvr_screen.
			string screenOriginSource = string.Empty;
			if(SceneManager.GetActiveScene().name == "OfferScreen")
			{
				screenOriginSource = "offer_screen_reload";
			} else
			{
				if(SceneManager.GetSceneByName("ParentPage").isLoaded)
				{
					screenOriginSource = "parents_page";
				} else 
				{
					if(MainMenuController.ShouldUseDeepLinkAsCvrSource)
					{
						screenOriginSource = "deep_linking";
					} else
					{
						screenOriginSource = "cvr_screen";
					}
				}
			}
			
			properties[ "source_convert_to_paid" ] = screenOriginSource; 
			List<HighlightsAnalytics.AnalyticsServices> servicesConvert2Paid = new List<HighlightsAnalytics.AnalyticsServices>();
			HighlightsAnalytics.GetInstance().TrackEventWithProperties("convert_to_paid", properties, servicesConvert2Paid);
			HighlightsAnalytics.GetInstance().RegisterSuperAndPeopleProperty("decide_later_duration", decideLaterDuration,true);
		}
	}
	
	/// <summary>
	/// Only FREE_TRIAL and EXPIRED users get a transition event, both with the same date property;
	/// any other state only updates user_state.
	/// </summary>
	public void TrackToPaid()
	{
		//user state
		HighlightsAnalytics.GetInstance().RegisterSuperAndPeopleProperty("user_state", "paying", true);

		if(UserManager.GetInstance().GetState() == UserManager.State.FREE_TRIAL)
		{
			string dateFreeToPaid = HighlightsAnalytics.GetInstance().GetFormattedDate();
			
			Value properties = new Value();
			properties[ "date_free_trial to_paid" ] = dateFreeToPaid;
			
			List<HighlightsAnalytics.AnalyticsServices> services = new List<HighlightsAnalytics.AnalyticsServices>();
			HighlightsAnalytics.GetInstance().TrackEventWithProperties("free_trial_to_paid", properties, services);

		} else if(UserManager.GetInstance().GetState() == UserManager.State.EXPIRED)
		{
			string dateFreeToPaid = HighlightsAnalytics.GetInstance().GetFormattedDate();
			
			Value properties = new Value();
			properties[ "date_free_trial to_paid" ] = dateFreeToPaid;
			
			List<HighlightsAnalytics.AnalyticsServices> services = new List<HighlightsAnalytics.AnalyticsServices>();
			HighlightsAnalytics.GetInstance().TrackEventWithProperties("expired_to_paid", properties, services);

		}
	}
	
	public void TrackExpiration(string reason)
	{
		//user state
		HighlightsAnalytics.GetInstance().RegisterSuperAndPeopleProperty("user_state", "expired", true);
		string dateExpired = HighlightsAnalytics.GetInstance().GetFormattedDate();
		
		Value properties = new Value();
		properties[ "date_sub_expired" ] = dateExpired;
		properties[ "reason_expired" ] = reason;
		
		List<HighlightsAnalytics.AnalyticsServices> services = new List<HighlightsAnalytics.AnalyticsServices>();
		HighlightsAnalytics.GetInstance().TrackEventWithProperties("sub_expired", properties, services);
		HighlightsAnalytics.GetInstance().RegisterSuperAndPeoplePropertyWithDateTime("date sub expired", DateTime.Now);
	}
	
	/// <summary>
	/// Each transaction id is tracked once, because the id itself serves as a CustomPlayerPrefs
	/// flag. The event carries the count before it is incremented: the first receipt reports 0 with
	/// both revenues forced to 0, and the second reports 1 with the segment's price.
	/// </summary>
	public void TrackReceipt(float realRevenue, string realCurrency, string transactionId) {
		if (!CustomPlayerPrefs.GetBool(transactionId, false))
		{
			string datePayment = HighlightsAnalytics.GetInstance().GetFormattedDate();
			int	paidCount = CustomPlayerPrefs.GetInt( INCREMENTAL_PAYMENT_NUMBER_TAG, 0 );
			
			// Revenue comes from pricesForGoogle at the current product segment, on every
			// platform.
			double revenue = HighlightsAbTest.GetInstance().pricesForGoogle[HighlightsAbTest.GetInstance().productSegment];
			double real_revenue = realRevenue;
			
			
			if(paidCount == 0)
			{
				revenue = 0;
				real_revenue = 0;
			}
			
			string iapName = "not set";
			if(Application.platform == RuntimePlatform.Android)
			{
				iapName = HighlightsAbTest.GetInstance().googleProductIds[HighlightsAbTest.GetInstance().productSegment];
			} else
			{
				iapName = HighlightsAbTest.GetInstance().appleProductIds[HighlightsAbTest.GetInstance().productSegment];
			}
			
			string rateCurrency = "USD";
			string real_currency = realCurrency;
			string trans_id = transactionId;

			// for Mixpanel, we need to record the lifetime value of the user in the property "Total Revenue". To calculate the
			// right value, we add the received revenue to previous one stored in PlayerPrefs
			double mixpanel_total_revenue = System.Math.Round(CustomPlayerPrefs.GetFloat(PREVIOUS_REVENUE_TAG, 0) + revenue, 2);
			
			// Native Purchasing already tracks revenue for google/apple: in android we need to track it too
			Value revenueProperties = new Value();
			// Called with the looked-up revenue, which is 0 for the first receipt.
			HighlightsAnalytics.GetInstance().TrackRevenue( revenue, revenueProperties );
			
			Value properties = new Value();
			properties[ "date_payment" ]					= datePayment;
			properties[ "paid receipt increment" ]			= paidCount;
			properties[ "revenue" ] 						= System.Math.Round(revenue, 2);
			properties[ "iap_name" ]						= iapName;
			properties[ "real_revenue" ]					= System.Math.Round(real_revenue,2);
			properties[ "currency" ] 						= rateCurrency;
			properties[ "real_currency" ]					= real_currency;
			properties[ "transaction_id" ]					= trans_id;
			
			List<HighlightsAnalytics.AnalyticsServices> services = new List<HighlightsAnalytics.AnalyticsServices>();
			services.Add(HighlightsAnalytics.AnalyticsServices.APPSFLYER);
			
			HighlightsAnalytics.GetInstance().TrackEventWithProperties("paid_receipt_received", properties, services);
			HighlightsAnalytics.GetInstance().RegisterSuperAndPeopleProperty( "paid receipt increment", paidCount,true );
			HighlightsAnalytics.GetInstance().RegisterSuperAndPeopleProperty( "iap_name", iapName,true );
			HighlightsAnalytics.GetInstance().RegisterSuperAndPeopleProperty( "transaction_id", trans_id,false );

			// These writes come last, so the flag, the count and the total change only after
			// tracking. Example: a second receipt priced at 4.99 moves the stored total from 0 to
			// 4.99.
			CustomPlayerPrefs.SetBool( transactionId, true );
			CustomPlayerPrefs.SetInt ( INCREMENTAL_PAYMENT_NUMBER_TAG, ++paidCount);
			CustomPlayerPrefs.SetFloat( PREVIOUS_REVENUE_TAG, (float) mixpanel_total_revenue);
		}
	}

	/// <summary>
	/// all_puzzles_played is true once the distinct puzzles played reach 6 per eligible week, for
	/// example 72 for 12 weeks.
	/// </summary>
	public void TrackEligibleWeeks() {
		int eligibleWeeks = GetNumberOfEligibleWeeks ();
		
		int puzzlesPlayed = CustomPlayerPrefs.GetInt( "TOTAL_NUMBER_OF_DISTINCT_PUZZLES_PLAYED_TAG", 0 );
		bool playedAllPuzzles = puzzlesPlayed >= 6 * eligibleWeeks;
		
		HighlightsAnalytics.GetInstance().RegisterSuperAndPeopleProperty("eligible_weeks",eligibleWeeks,false);
		HighlightsAnalytics.GetInstance().RegisterSuperAndPeopleProperty("all_puzzles_played", playedAllPuzzles, false);
	}
	
	public void TrackCancelledSubscription()
	{
		Value properties = new Value();
		
		List<HighlightsAnalytics.AnalyticsServices> services = new List<HighlightsAnalytics.AnalyticsServices>();
		HighlightsAnalytics.GetInstance().TrackEventWithProperties("sub_cancel", properties, services);
	}

	public void TrackSubscriptionCompleted()
	{
		Value properties = new Value();
		
		List<HighlightsAnalytics.AnalyticsServices> services = new List<HighlightsAnalytics.AnalyticsServices>();
		services.Add(HighlightsAnalytics.AnalyticsServices.APPSFLYER);
		HighlightsAnalytics.GetInstance().TrackEventWithProperties("subscription_completed", properties, services);
	}

	public void TrackSubscriptionFailed(string reason)
	{
		Value properties = new Value();
		properties["reason"] = reason;
		
		List<HighlightsAnalytics.AnalyticsServices> services = new List<HighlightsAnalytics.AnalyticsServices>();
		services.Add(HighlightsAnalytics.AnalyticsServices.APPSFLYER);
		HighlightsAnalytics.GetInstance().TrackEventWithProperties("subscription_failed", properties, services);
	}
}
