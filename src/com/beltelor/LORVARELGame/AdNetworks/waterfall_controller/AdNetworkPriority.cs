/*
 * An equatable wrapper around an integer ad network priority. Two priorities are equal exactly
 * when their integers are, and the integer itself is the hash, so equal values always hash alike.
 */
using System;

namespace com.beltelor.LORVARELGame.AdNetworks.waterfall_controller {
  public struct AdNetworkPriority : IEquatable<AdNetworkPriority> {
    public readonly int priority;

    public AdNetworkPriority(int priority) {
      this.priority = priority;
    }

    public bool Equals(AdNetworkPriority other) {
      return priority == other.priority;
    }

    public override bool Equals(object obj) {
      if (obj == null) return false;
      // The type test rejects boxes of other types before the cast, so the cast cannot fail.
      return obj is AdNetworkPriority && Equals((AdNetworkPriority) obj);
    }

    public override int GetHashCode() {
      return priority;
    }

    public static bool operator ==(AdNetworkPriority left, AdNetworkPriority right) {
      return left.Equals(right);
    }

    public static bool operator !=(AdNetworkPriority left, AdNetworkPriority right) {
      return !left.Equals(right);
    }

    public override string ToString() {
      return $"{nameof(AdNetworkPriority)}({priority})";
    }
  }
}
