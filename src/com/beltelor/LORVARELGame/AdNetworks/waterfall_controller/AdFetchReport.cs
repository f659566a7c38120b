/*
 * Turns ad fetch progress into analytics events and names each fetch state. create captures the
 * analytics sink and the ad type in a callback that sends one fetch event for each (n, state)
 * call, and str maps each of the seven states to its own name.
 */
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Data.typeclasses;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.AdNetworks.waterfall_controller {
  public static class AdFetchReport_ {
    public static AdFetchReport create(LORVARELAnalytics analytics, AdType type) {
      return new AdFetchReport((n, state) => analytics.report(new AE_LORVARELAds_AdFetch(n, type, state)));
    }
  }

  public static class AdFetchReportState_ {
    public static readonly Str<AdFetchReportState> str = new Str.LambdaStr<AdFetchReportState>(a => {
      switch (a) {
        case AdFetchReportState.Start:
          return "Start";
        case AdFetchReportState.Delayed:
          return "Delayed";
        case AdFetchReportState.Done:
          return "Done";
        case AdFetchReportState.Fail:
          return "Fail";
        case AdFetchReportState.NoFill:
          return "NoFill";
        case AdFetchReportState.AdExpired:
          return "AdExpired";
        case AdFetchReportState.IllegalStateSwitch:
          return "IllegalStateSwitch";
      }
      // Reached only for a value outside the seven cases, such as an integer cast to the enum.
      return F.matchErr<string>("AdFetchReportState", a.ToString());
    });
  }
}
