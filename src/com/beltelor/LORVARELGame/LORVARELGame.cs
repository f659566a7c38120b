/*
 * Billing contracts plus LORVARELIAB, one object that serves both the setup view (ITLPIAB) and the
 * buying view (ITLPSupportedIAB). LORVARELGame builds it from the init data and the SKU list. Its
 * owned dictionary holds one reactive flag per SKU. purchaseState exposes an any-of over those
 * flags for a product, and purchase sets a SKU's flag once the store reports payment, so watchers
 * of purchaseState see the change.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using BillingClient;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.LORVARELGame.TLPIAB;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;

namespace com.beltelor.LORVARELGame {
  public interface ITLPIAB {
    /// <summary>Completes with None when billing is not set up or not supported.</summary>
    Future<Option<ITLPSupportedIAB>> billingSupported { get; }
    /// <summary>True once any of the product's SKUs is owned or was bought.</summary>
    IRxVal<bool> purchaseState(SweetPricingIAP iap);
  }

  /// <summary>
  /// Handed out through billingSupported's value, so buying is not offered when that completes with
  /// None.
  /// </summary>
  public interface ITLPSupportedIAB {
    SweetPricingPurchase getSweetPricingPurchase(SweetPricingIAP iap, LazyVal<Option<Variant>> variant, RuntimePlatform platform);
    /// <summary>Completes true only when the purchase was paid.</summary>
    Future<bool> purchase(PurchaseOrder order);
  }

  public struct SkuDetails {
    public readonly string price;
    public SkuDetails(string price) { this.price = price; }
  }

  public sealed class SweetPricingPurchase {
    public readonly IRxVal<Option<SkuDetails>> details;
    public SweetPricingPurchase(IRxVal<Option<SkuDetails>> details) { this.details = details; }
  }

  public class LORVARELGame {
    public readonly ITLPIAB iab;
    public readonly LORVARELAnalytics analytics;

    public LORVARELGame(
      bool debugMode, Future<LORVARELConfig> config, IabInitData iabData, LORVARELAnalytics analytics,
      LORVARELAnalyticsSettings analyticsSettings, ImmutableArray<string> skus, Option<ITiming> timing
    ) {
      this.analytics = analytics;
      iab = new LORVARELIAB(iabData, skus);
    }
  }

  /// <summary>Billing over the platform's store, which learns every SKU of the game at start.</summary>
  sealed class LORVARELIAB : ITLPIAB, ITLPSupportedIAB {
    /// <summary>
    /// One flag per SKU, made on first request by ownedRx and never removed; purchaseState reads
    /// them and purchase sets them.
    /// </summary>
    readonly Dictionary<string, IRxRef<bool>> owned = new Dictionary<string, IRxRef<bool>>();
    readonly bool initialized;
    public Future<Option<ITLPSupportedIAB>> billingSupported { get; }

    public LORVARELIAB(IabInitData data, ImmutableArray<string> skus) {
      // With DoNotInitializeInitData no SKU is registered and billingSupported completes with
      // None.
      initialized = !(data is DoNotInitializeInitData);
      if (initialized) foreach (var sku in skus) BillingStore.register(sku);
      // Completes at once: with this object when billing is set up and the store reports support,
      // else with None.
      billingSupported = Future.successful((initialized && BillingStore.supported).opt((ITLPSupportedIAB) this));
    }

    IRxRef<bool> ownedRx(string sku) {
      IRxRef<bool> rx;
      // Creates a false flag on first use, so purchase and purchaseState share the same ref
      // whichever runs first.
      if (!owned.TryGetValue(sku, out rx)) owned[sku] = rx = RxRef.a(false);
      return rx;
    }

    public IRxVal<bool> purchaseState(SweetPricingIAP iap) {
      var skus = iap.allSkusForCurrentPlatform.ToList();
      if (initialized) foreach (var s in skus)
        BillingStore.register(s.sku, $"€{s.price.cents / 100}.{s.price.cents % 100:00}");
      // True while any of the product's SKUs is flagged owned.
      return RxVal.anyOf(skus.Select(s => (IRxVal<bool>) ownedRx(s.sku)));
    }

    public SweetPricingPurchase getSweetPricingPurchase(
      SweetPricingIAP iap, LazyVal<Option<Variant>> variant, RuntimePlatform platform
    ) {
      var price = BillingStore.price(iap.skuForPlatform(platform, variant.get).sku);
      // The ref is made once here and is held by nothing else, so the details keep the price read
      // at this call.
      return new SweetPricingPurchase(RxRef.a(F.opt(price).map(p => new SkuDetails(p))));
    }

    public Future<bool> purchase(PurchaseOrder order) {
      return Future<bool>.async(p => BillingStore.purchase(order.sku, paid => {
        // Only a paid result marks the SKU owned; either way the future completes with the store's
        // answer.
        if (paid) ownedRx(order.sku).value = true;
        p.complete(paid);
      }));
    }
  }
}
