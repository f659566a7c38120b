/*
 * Price-test agents behind ISweetPricing. create always returns Agent, which asks PriceTestClient
 * for the store's SKUs and completes with a Variant once the client calls back. SweetPricingNoOp
 * only logs and hands back a future that never completes, so anything waiting on it waits forever.
 */
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Logger;
using PriceTestSDK;

namespace com.beltelor.LORVARELGame.sweet_pricing {
  public struct AppKey {
    public readonly string key;
    public AppKey(string key) { this.key = key; }
  }

  public struct StoreId {
    public readonly string id;
    public StoreId(string id) { this.id = id; }
    public override string ToString() { return "StoreId(" + id + ")"; }
  }

  /// <summary>The price-test agent: fetch gives the running test's variant.</summary>
  public interface ISweetPricing {
    Future<Variant> fetch(StoreId storeId);
  }

  /// <summary>Runs no price test: its fetch never completes.</summary>
  public sealed class SweetPricingNoOp : ISweetPricing {
    readonly ILog log;
    public SweetPricingNoOp(ILog log) { this.log = log; }

    public Future<Variant> fetch(StoreId storeId) {
      log.debug($"No price test for {storeId}");
      return Future<Variant>.unfulfilled;
    }
  }

  public static class SweetPricing {
    public static ISweetPricing create(ILog log, AppKey appKey, Dictionary<string, string> targeting) {
      return new Agent(new PriceTestClient(appKey.key, targeting));
    }

    sealed class Agent : ISweetPricing {
      readonly PriceTestClient client;
      public Agent(PriceTestClient client) { this.client = client; }

      /// <summary>
      /// Each callback entry becomes a product id mapped to an SPSku, e.g. {3: "gold_299"} makes a
      /// Variant where product 3 maps to SPSku(gold_299); if no callback arrives, the future never
      /// completes.
      /// </summary>
      public Future<Variant> fetch(StoreId storeId) {
        return Future<Variant>.async(p => client.fetch(storeId.id, skus =>
          p.complete(new Variant(skus.ToDictionary(kv => kv.Key, kv => new SPSku(kv.Value))))
        ));
      }
    }
  }
}
