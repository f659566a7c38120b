// Stand-ins for the outside services the game talks to: the billing store, the ad networks and the
// price-test service client.
using System;
using System.Collections.Generic;

namespace BillingClient {
  /// <summary>
  /// Knows the products the game registers and their prices; billing is supported. Every purchase
  /// answers unpaid (cancelled) unless a test's own call sets paying.
  /// </summary>
  public static class BillingStore {
    static readonly Dictionary<string, string> products = new Dictionary<string, string>();
    internal static bool paying;

    public static bool supported { get { return true; } }

    internal static void reset() {
      products.Clear();
      paying = false;
    }

    public static void register(string sku, string price = null) {
      string known;
      if (price != null || !products.TryGetValue(sku, out known)) products[sku] = price;
    }

    public static bool isKnown(string sku) { return products.ContainsKey(sku); }

    /// <summary>The store's price text, null while it has none.</summary>
    public static string price(string sku) {
      string p;
      return products.TryGetValue(sku, out p) ? p : null;
    }

    public static void purchase(string sku, Action<bool> onResult) {
      Console.WriteLine("[billing] purchase " + sku + (paying ? ": paid" : ": cancelled"));
      onResult(paying && products.ContainsKey(sku));
    }
  }
}

namespace AdNetworkSDK {
  /// <summary>A rewarded video is always available, and showing it completes as watched.</summary>
  public static class RewardedVideoAds {
    public static bool initialize() { return true; }
    public static bool isAvailable { get { return true; } }

    public static void show(string placement, Action<bool> onClosed) {
      Console.WriteLine("[ads] rewarded video at " + placement + ": watched");
      onClosed(true);
    }
  }
}

namespace PriceTestSDK {
  /// <summary>The price-test service client: its fetch finds no running test.</summary>
  public sealed class PriceTestClient {
    public PriceTestClient(string appKey, IDictionary<string, string> targeting) {}

    /// <summary>Answers the price point per product of the running test; with none, never answers.</summary>
    public void fetch(string storeId, Action<IDictionary<int, string>> onVariant) {}
  }
}
