using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.AdNetworks.waterfall_controller;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.FlurryAnalytics.com.flurry.android;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using Xunit;

namespace Game.Tests {
  public class AdWaterfallTests {
    /// <summary>
    /// Parameters are joined as key=value in the order given, so the assertions below also fix
    /// parameter order.
    /// </summary>
    class RecordingFlurry : IFlurryAgent {
      public readonly List<string> events = new List<string>();
      public void logEvent(string eventName) { events.Add(eventName); }
      public void logEvent(string eventName, IEnumerable<KeyValuePair<string, string>> ps) {
        events.Add(eventName + ":" + string.Join(",", ps.Select(kv => kv.Key + "=" + kv.Value)));
      }
    }

    [Fact]
    public void fetch_reports_go_through_analytics() {
      var flurry = new RecordingFlurry();
      // The report is routed through LORVARELAnalytics into this recorder; the event name and the
      // network, type and state order are part of the expected text.
      var report = AdFetchReport_.create(new LORVARELAnalytics(new ConsoleLog(), flurry), AdType.Rewarded);
      report(AdNetwork.AdMob, AdFetchReportState.NoFill);
      Assert.Equal(new[] { "LORVARELAds Ad Fetch:network=AdMob,type=Rewarded,state=NoFill" }, flurry.events);
    }

    [Fact]
    public void state_names_priority_entries_and_init() {
      foreach (AdFetchReportState s in Enum.GetValues(typeof(AdFetchReportState)))
        Assert.Equal(s.ToString(), AdFetchReportState_.str.s(s));
      // A value outside the enum must throw rather than fall back to its number.
      Assert.Throws<ArgumentOutOfRangeException>(() => AdFetchReportState_.str.s((AdFetchReportState) 99));

      Assert.Equal(new AdNetworkPriority(3), new AdNetworkPriority(3));
      Assert.True(new AdNetworkPriority(3) != new AdNetworkPriority(4));
      Assert.False(new AdNetworkPriority(3).Equals(null));
      // The hash code is the raw priority value, here 3.
      Assert.Equal(3, new AdNetworkPriority(3).GetHashCode());

      var fetched = 0;
      // startFetch must call the given fetch action exactly once.
      var init = AdWaterfallInit.a(AdNetwork.UnityAds, () => fetched++, new Subject<IAdStatus<int>>());
      init.startFetch();
      Assert.Equal(1, fetched);
      var entry = new AdWaterfallEntry<int>(init, AdWaterfallState.Fetched);
      Assert.False(entry.consumed);
      // The entry from withState must report the new state and keep the original network.
      var consumed = entry.withState(AdWaterfallState.Consumed);
      Assert.True(consumed.consumed);
      Assert.Equal(AdNetwork.UnityAds, consumed.network);
      Assert.Equal("AdWaterfallEntry[UnityAds, Consumed]", consumed.ToString());
    }

    [Fact]
    public void debug_state_equality_and_text() {
      Func<DebugState<int>> make = () => new DebugState<int>(true, ImmutableList.Create(
        new Tpl<AdNetwork, Either<AdWaterfallState, IAdNetworkState<int>>, HasAd>(
          AdNetwork.AdMob, Either<AdWaterfallState, IAdNetworkState<int>>.Left(AdWaterfallState.Fetched), true.asHasAd()
        )));
      Assert.Equal(make(), make());
      Assert.Equal(make().GetHashCode(), make().GetHashCode());
      // Two states that differ only in the hasAd flag must be unequal.
      Assert.True(make() != new DebugState<int>(false, make().waterfall));
      // The text layout, newlines included, is asserted exactly.
      Assert.Equal("DebugState[\nhasAd: True,\n(AdMob, Left(Fetched), HasAd)\n]", make().ToString());
      Assert.Equal(HasAd.NoAd, false.asHasAd());
    }
  }
}
