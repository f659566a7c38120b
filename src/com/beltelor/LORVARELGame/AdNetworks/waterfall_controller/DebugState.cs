/*
 * Debug snapshot of the waterfall: whether an ad is available, plus one tuple per network with
 * either its waterfall state or its network state, and whether it has an ad. asHasAd turns a bool
 * into HasAd. Equality compares hasAd and then the two lists element by element, in order.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELLib.Data.typeclasses;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.AdNetworks.waterfall_controller {
  public static class HasAd_ {
    public static HasAd asHasAd(this bool b) {
      return b ? HasAd.HasAd : HasAd.NoAd;
    }
  }

  public struct DebugState<A> : IEquatable<DebugState<A>> {
    public readonly bool hasAd;
    public readonly ImmutableList<Tpl<AdNetwork, Either<AdWaterfallState, IAdNetworkState<A>>, HasAd>> waterfall;

    public bool Equals(DebugState<A> other) {
      return hasAd == other.hasAd && waterfall.SequenceEqual(other.waterfall);
    }

    public override bool Equals(object obj) {
      if (obj == null) return false;
      return obj is DebugState<A> && Equals((DebugState<A>) obj);
    }

    public override int GetHashCode() {
      unchecked {
        // The list hash folds in order as h * 31 + element hash, so [x, y] gives hash(x) * 31 +
        // hash(y), which matches the order-sensitive SequenceEqual. A null list adds 0, and
        // unchecked keeps the products wrapping on overflow.
        return (hasAd.GetHashCode()*397) ^ (waterfall != null ? waterfall.Aggregate(0, (h, e) => h * 31 + e.GetHashCode()) : 0);
      }
    }

    public static bool operator ==(DebugState<A> left, DebugState<A> right) {
      return left.Equals(right);
    }

    public static bool operator !=(DebugState<A> left, DebugState<A> right) {
      return !left.Equals(right);
    }

    public DebugState(bool hasAd, ImmutableList<Tpl<AdNetwork, Either<AdWaterfallState, IAdNetworkState<A>>, HasAd>>
      waterfall) {
      this.hasAd = hasAd;
      this.waterfall = waterfall;
    }

    public override string ToString() {
      return $"DebugState[\n{nameof(hasAd)}: {hasAd},\n{waterfall.mkStringEnum("\n")}\n]";
    }
  }
}
