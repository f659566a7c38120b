/*
 * Wraps an IAP together with its optional sweet pricing group, to list and choose store skus.
 * allSkusFor gives every sku the store must know about for a platform. skuForPlatform and
 * toPurchaseOrder pick the single sku that matches a variant. The subclasses only keep a typed
 * reference to the same IAP.
 */
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Purchases.sweet_pricing {
  public class SweetPricingIAP {
    public readonly IAP iap;

    public Option<SweetPricingGroup> sweetPricing => iap.sweetPricing;

    public SweetPricingIAP(IAP iap) {
      this.iap = iap;
    }

    public IEnumerable<SkuAndPrice> allSkusForCurrentPlatform =>
      allSkusFor(Application.platform, Parts.sweet_pricing);

    public IEnumerable<SkuAndPrice> allSkusFor(
      RuntimePlatform platform, bool sweetPricingEnabled
    ) {
      var normalSkuAndPrice = (SkuAndPrice) iap.toPlatformIAP(platform);
      // The group's skus are used only when sweet pricing is enabled and a group is set. Otherwise
      // the sequence holds just the platform sku and its price.
      if (sweetPricingEnabled) foreach (var sweetPricingGroup in sweetPricing) {
        return sweetPricingGroup.allSkus(normalSkuAndPrice);
      }
      return normalSkuAndPrice.Yield();
    }

    public SPSku skuForPlatform(RuntimePlatform platform, Option<Variant> variantOpt) {
      var platformIAP = iap.toPlatformIAP(platform);
      // The sku is transformed only when both a group and a variant exist; otherwise the platform
      // sku is kept. For example, com.example.game.gold_100 with variant sku p2 becomes
      // com.example.game.gold_100_p2.
      return new SPSku(
        sweetPricing.SelectMany(
          sweetPricingGroup => variantOpt,
          (sweetPricingGroup, variant) => 
            sweetPricingGroup.getTransformedSku(variant, platformIAP.sku)
        ).getOrElse(platformIAP.sku)
      );
    }

    public SPSku skuForCurrentPlatform(Option<Variant> variant) => 
      skuForPlatform(Application.platform, variant);

    /// <summary>
    /// Unlike allSkusFor, this reads no enabled flag. sweetPricingSku is set only when both a group
    /// and a variant are present.
    /// </summary>
    public PurchaseOrder toPurchaseOrder(
      RuntimePlatform platform, Option<Variant> variant
    ) => new PurchaseOrder(
      sku: skuForPlatform(platform, variant).sku, 
      consumable: iap.consumable,
      analyticsId: iap.analyticsId,
      sweetPricingSku: sweetPricing.flatMap(
        group => variant.map(group.sweetPricingSku)
      )
    );

    public PurchaseOrder toCurrentPlatformPurchaseOrder(Option<Variant> variant) => 
      toPurchaseOrder(Application.platform, variant);
  }

  public class SweetPricingIAPWithAmount : SweetPricingIAP {
    public readonly IAPWithAmount iapWithAmount;
    public SweetPricingIAPWithAmount(IAPWithAmount iap) : base(iap) { 
      iapWithAmount = iap; 
    }
  }

  public class SweetPricingIAPWithAmountAndExtraAmount : SweetPricingIAPWithAmount {
    public readonly IAPWithAmountAndExtraAmount iapWithAmountAndExtraAmount;
    public SweetPricingIAPWithAmountAndExtraAmount(
      IAPWithAmountAndExtraAmount iap
    ) : base(iap) { iapWithAmountAndExtraAmount = iap; }
  }
}
