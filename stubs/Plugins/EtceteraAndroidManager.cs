// Stand-in for the Etcetera Android plugin (not on these machines): the event the review prompt raises
// when the player chooses to rate and the store is about to open. No prompt is shown here, so only a
// test's own call raises it.
using System;

public class EtceteraAndroidManager
{
    public static event Action askForReviewWillOpenMarketEvent;

    /// <summary>For tests: the player chose to rate in the review prompt.</summary>
    public static void TestChooseRateInReviewPrompt()
    {
        PluginLog.Write("EtceteraAndroidManager", "askForReviewWillOpenMarket (test)");
        if (askForReviewWillOpenMarketEvent != null)
            askForReviewWillOpenMarketEvent();
    }
}
