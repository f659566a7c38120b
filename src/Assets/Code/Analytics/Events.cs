/*
 * Defines analytics events with fixed names, and each one turns its constructor arguments into
 * string key/value parameters for the base AnalyticsEvent. It also holds a static testing flag
 * that is off by default.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Data;

namespace Assets.Code.Analytics {
  public sealed class AE_RVWatchedForWorld : AnalyticsEvent {
    public AE_RVWatchedForWorld(string world) : base("RV Watched For World", new Dictionary<string, string> { { "world", world } }) {}
  }

  public sealed class AE_NotEnoughCoins : AnalyticsEvent {
    public AE_NotEnoughCoins(string context, string item) : base(
      "Not Enough Coins", new Dictionary<string, string> { { "context", context }, { "item", item } }
    ) {}
  }

  public sealed class AE_WorldUnlockConfirmation : AnalyticsEvent {
    public enum Method { Coins }

    /// <summary>
    /// success and price use plain ToString, so success reads "True" or "False" and a price of 200
    /// reads "200".
    /// </summary>
    public AE_WorldUnlockConfirmation(string world, Method method, bool success, int price) : base(
      "World Unlock Confirmation", new Dictionary<string, string> {
        { "world", world }, { "method", method.ToString() }, { "success", success.ToString() }, { "price", price.ToString() }
      }
    ) {}
  }

  public sealed class AE_CarUnlockedByUser : AnalyticsEvent {
    public enum Method { Coins }

    /// <summary>
    /// The "0" format rounds the remaining seconds to a whole number, so 12.6 seconds is sent as
    /// "13".
    /// </summary>
    public AE_CarUnlockedByUser(bool success, Duration timeRemaining, int price, Method method, string car) : base(
      "Car Unlocked By User", new Dictionary<string, string> {
        { "success", success.ToString() }, { "secondsRemaining", timeRemaining.seconds.ToString("0") },
        { "price", price.ToString() }, { "method", method.ToString() }, { "car", car }
      }
    ) {}
  }
}

namespace Assets.Code.Utils {
  public static class TestingShortcuts {
    /// <summary>Shortens waits while testing.</summary>
    public static bool enabled = false;
  }
}
