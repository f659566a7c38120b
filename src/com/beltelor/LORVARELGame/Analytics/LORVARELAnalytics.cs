/*
 * Analytics events are plain name-and-parameter records. LORVARELAnalytics writes each one to the
 * log at info level, then passes its name and parameters to the agent. AnalyticsOnTrigger holds
 * one shared instance in a static field. AE_LORVARELAds_AdFetch is one such event, built from an
 * ad network, an ad type and a fetch state.
 */
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.AdNetworks.waterfall_controller;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELGame.Analytics {
  public interface IFlurryAgent {
    void logEvent(string eventName);
    void logEvent(string eventName, IEnumerable<KeyValuePair<string, string>> parameters);
  }

  /// <summary>An analytics event: its name and parameters.</summary>
  public class AnalyticsEvent {
    public readonly string name;
    public readonly IDictionary<string, string> parameters;

    public AnalyticsEvent(string name, IDictionary<string, string> parameters) {
      this.name = name;
      this.parameters = parameters;
    }

    public override string ToString() {
      // Prints name(key=value, ...) in the dictionary's enumeration order; name "fetch" with
      // {network=AdMob} gives fetch(network=AdMob), and empty parameters give fetch().
      return name + "(" + string.Join(", ", parameters.Select(kv => kv.Key + "=" + kv.Value)) + ")";
    }
  }

  /// <summary>Logs each event and hands it to the Flurry agent.</summary>
  public class LORVARELAnalytics {
    readonly ILog log;
    readonly IFlurryAgent flurry;

    public LORVARELAnalytics(ILog log, IFlurryAgent flurry) {
      this.log = log;
      this.flurry = flurry;
    }

    public void report(AnalyticsEvent e) {
      log.info("Analytics: " + e);
      flurry.logEvent(e.name, e.parameters);
    }
  }

  public sealed class LORVARELAnalyticsSettings {}

  /// <summary>The game's analytics, for parts that fire events without being handed them.</summary>
  public static class AnalyticsOnTrigger {
    /// <summary>
    /// A static reference, so it stays null until code assigns it, and readers must cope with that.
    /// </summary>
    public static LORVARELAnalytics analytics;
  }

  public sealed class AE_LORVARELAds_AdFetch : AnalyticsEvent {
    public AE_LORVARELAds_AdFetch(AdNetwork network, AdType type, AdFetchReportState state) : base(
      "LORVARELAds Ad Fetch", new Dictionary<string, string> {
        { "network", network.ToString() }, { "type", type.ToString() },
        { "state", AdFetchReportState_.str.s(state) }
      }
    ) {}
  }
}
