/*
 * Runs in the editor without a server: it sets the user to PAYING, rebuilds eligible weeks from
 * twelve generated periods, and reports the check complete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReceiptCheckerImpl_Editor : ReceiptCheckImpl {
   private const UserManager.State    USER_STATE          = UserManager.State.PAYING;
   private const int                    ELIGIBLE_WEEKS      = 0;

	public IEnumerator Check(string receipt)
	{
        UserManager.GetInstance().SetState(UserManager.State.PAYING);
        SubscriptionManager.GetInstance().SetEligibleWeeks(0);

		for(var i = 0; i < 12; ++i)
		{
			var fakeData = FakeReceiptPeriodGenerator.GetPeriod(i);
			SubscriptionManager.GetInstance().AddEligibleWeeks(fakeData.startDate, fakeData.endDate);
		}

		SubscriptionManager.GetInstance().OnReceiptCheckCompleted();

        // Completion is reported before this single yield, which only makes the method a
        // coroutine.
        yield return null;
    }
}
