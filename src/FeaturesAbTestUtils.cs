/*
 * Gates two features on a non-Android platform, an active subscription and the A/B flow segment: E
 * for stats and F for daily challenge, so both are never on together.
 */
using UnityEngine;

using GalraNix;

public static class FeaturesAbTestUtils
{
    public static bool IsStatsEnabled()
    {
        return Application.platform != RuntimePlatform.Android && HighlightsAbTest.GetInstance().flowSegment == HighlightsAbTest.FlowSegment.E && UserManager.GetInstance().IsSubscriber();
    }

    public static bool IsDailyChallengeEnabled()
    {
        return Application.platform != RuntimePlatform.Android && HighlightsAbTest.GetInstance().flowSegment == HighlightsAbTest.FlowSegment.F && UserManager.GetInstance().IsSubscriber();
    }
}
