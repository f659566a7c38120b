/*
 * Pairs a network's waterfall setup with its current state as an immutable value. Changes go
 * through withState, which returns a copy with the same setup and a new state. network reads
 * through to the setup, and consumed holds only for the Consumed state.
 */
using com.beltelor.LORVARELLib.Data.typeclasses;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks.waterfall_controller {
  public struct AdWaterfallEntry<A> {
    public readonly AdWaterfallInit<A> init;
    public readonly AdWaterfallState state;

    public AdWaterfallEntry(AdWaterfallInit<A> init, AdWaterfallState state) {
      this.init = init;
      this.state = state;
    }

    public AdNetwork network {
      get {
        return init.network;
      }
    }

    public bool consumed {
      get {
        return state == AdWaterfallState.Consumed;
      }
    }

    public AdWaterfallEntry<A> withState(AdWaterfallState state) {
      return new AdWaterfallEntry<A>(init, state);
    }

    public override string ToString() {
      return $"AdWaterfallEntry[{init.network}, {state}]";
    }
  }
}
