/*
 * Immutable setup record for one network in the ad waterfall: the network, an action that starts a
 * fetch, and a stream of ad status changes. The static a method builds one and lets C# infer the
 * type parameter from the stream.
 */
using System;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks.waterfall_controller {
  public static class AdWaterfallInit {
    public static AdWaterfallInit<A> a<A>(
      AdNetwork network, Action startFetch, IObservable<IAdStatus<A>> adStatusChanged
    ) {
      return new AdWaterfallInit<A>(network, startFetch, adStatusChanged);
    }
  }

  public struct AdWaterfallInit<A> {
    public readonly AdNetwork network;
    public readonly Action startFetch;
    public readonly IObservable<IAdStatus<A>> adStatusChanged;

    public AdWaterfallInit(AdNetwork network, Action startFetch, IObservable<IAdStatus<A>> adStatusChanged) {
      this.network = network;
      this.startFetch = startFetch;
      this.adStatusChanged = adStatusChanged;
    }
  }
}
