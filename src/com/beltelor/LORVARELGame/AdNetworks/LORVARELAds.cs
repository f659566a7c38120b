/*
 * Wraps the rewarded-video SDK. Construction initializes the SDK once and records a failed start
 * as suicided. showRewarded then offers a video only while the SDK started and reports one
 * available, and it turns the SDK's completion callback into a future of the watched flag.
 */
using AdNetworkSDK;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public struct AdTargetingData {
    public readonly Option<Gender> gender;
    public readonly Option<Age> age;

    public AdTargetingData(Option<Gender> gender, Option<Age> age) {
      this.gender = gender;
      this.age = age;
    }
  }

  public sealed class RewardedVideo {
    public readonly Future<bool> videoWatched;
    public RewardedVideo(Future<bool> videoWatched) { this.videoWatched = videoWatched; }
  }

  /// <summary>The ad networks; suicided when they could not start.</summary>
  public class LORVARELAds {
    public readonly bool suicided;

    /// <summary>
    /// suicided is the negation of what initialize returns, so a false result there disables
    /// showRewarded for this object's whole life.
    /// </summary>
    public LORVARELAds(AdTargetingData targeting) { suicided = !RewardedVideoAds.initialize(); }

    /// <summary>None when no video is available.</summary>
    public virtual Option<RewardedVideo> showRewarded(string placement) {
      if (suicided || !RewardedVideoAds.isAvailable) return F.none<RewardedVideo>();
      return new RewardedVideo(Future<bool>.async(p => RewardedVideoAds.show(placement, p.complete))).some();
    }
  }
}
