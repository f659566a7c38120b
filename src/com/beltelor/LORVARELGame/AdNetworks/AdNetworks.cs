namespace com.beltelor.LORVARELGame.AdNetworks {
  public enum AdNetwork { AdMob, UnityAds, Chartboost }
  public enum AdType { Banner, Interstitial, Rewarded }

  /// <summary>A status change reported by one network's fetch.</summary>
  public interface IAdStatus<A> {}

  /// <summary>What one network holds, shown in the waterfall's debug state.</summary>
  public interface IAdNetworkState<A> {}
}

namespace com.beltelor.LORVARELGame.AdNetworks.waterfall_controller {
  public delegate void AdFetchReport(AdNetwork network, AdFetchReportState state);

  public enum AdFetchReportState { Start, Delayed, Done, Fail, NoFill, AdExpired, IllegalStateSwitch }
  public enum AdWaterfallState { NotFetched, Fetching, Fetched, Failed, Consumed }
  public enum HasAd { HasAd, NoAd }
}
