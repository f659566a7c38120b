/*
 * Tests the in-app purchase model: how listings and SKUs are checked, how SKUs map to each
 * platform, and how a price-test group picks another SKU. group() and iap() build fixtures from
 * JSON with JsonUtility. iap() can also attach a group to an IAP through reflection. The shared
 * variant maps product id 7, which is the group's id, to price point p2, so passing it selects the
 * group's non-default SKU. When the variant or the group is absent, the code falls back to the
 * base SKU and gives no price-test SKU.
 */
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.LORVARELGame.unity_serialization;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using Xunit;

namespace Game.Tests {
  public class IAPTests {
    /// <summary>
    /// Builds a group with product id 7, default point p1 at 99 cents and p2 at 199 cents;
    /// FromJsonOverwrite fills an instance made by CreateInstance because JsonUtility cannot
    /// construct a ScriptableObject itself.
    /// </summary>
    static SweetPricingGroup group() {
      var g = ScriptableObject.CreateInstance<SweetPricingGroup>();
      JsonUtility.FromJsonOverwrite(
        "{\"_productId\":7,\"_spDefaultSku\":\"p1\",\"_pricePoints\":[" +
        "{\"spProductSku\":\"p1\",\"_priceInCents\":99},{\"spProductSku\":\"p2\",\"_priceInCents\":199}]}", g
      );
      return g;
    }

    /// <summary>
    /// The price of 99 cents and the title "Gems" make a listing that passes validation; a given
    /// group is written into the non-public _sweetPricing field, wrapped as a present option.
    /// </summary>
    static IAP iap(string sku, SweetPricingGroup g = null) {
      var i = JsonUtility.FromJson<IAP>(
        "{\"androidSku\":\"" + sku + "\",\"priceEuroCents\":99,\"defaultLanguageListing\":{\"title\":\"Gems\"}}"
      );
      if (g != null) typeof(IAP).GetField("_sweetPricing", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
        .SetValue(i, new SweetPricingGroupOption(g.some()));
      return i;
    }

    /// <summary>
    /// Key 7 equals the group's _productId, so lookups for that group resolve to point p2.
    /// </summary>
    static readonly Variant variant = new Variant(new Dictionary<int, SPSku> { { 7, new SPSku("p2") } });

    [Fact]
    public void listing_and_sku_validation() {
      // Lengths 60 and 90 are over the limits; OnValidate cuts them to 55 and 80, and the result
      // has no validation errors.
      var listing = new IAPListing { title = new string('t', 60), description = new string('d', 90) };
      listing.OnValidate();
      Assert.Equal(55, listing.title.Length);
      Assert.Equal(80, listing.description.Length);
      Assert.Empty(listing.validate);
      // A title of only whitespace counts as exactly one error.
      listing.title = "  ";
      Assert.Single(listing.validate);

      // "Gem Pack!" becomes "gem_pack_": the text is lowercased and both the space and the '!'
      // turn into underscores.
      var i = iap("Gem Pack!");
      i.onValidate();
      Assert.Equal("gem_pack_", i.androidSku);
      Assert.Empty(i.validate);
      // A null SKU is normalized to "", and together with the empty title it gives two errors.
      i.androidSku = null;
      i.defaultLanguageListing.title = "";
      i.onValidate();
      Assert.Equal("", i.androidSku);
      Assert.Equal(2, i.validate.Count());
    }

    [Fact]
    public void platform_skus_and_purchase_orders() {
      var i = iap("gems");
      // iOS SKUs get the bundle prefix, while Android uses the SKU as written.
      Assert.Equal("com.beltelor.kidsracing.gems", i.toPlatformIAP(RuntimePlatform.IPhonePlayer).sku);
      Assert.Equal("gems", i.toPlatformIAP(RuntimePlatform.Android).sku);
      Assert.Equal("gems", i.skuForPlatform(RuntimePlatform.Android));
      // The Amazon flag is global static state, so the finally block restores it. With the flag
      // on, skuForPlatform(Android) adds the prefix but toPlatformIAP(Android) does not.
      Defines.UNITY_AMAZON_REGULAR = true;
      try {
        Assert.Equal("com.beltelor.kidsracing.gems", i.skuForPlatform(RuntimePlatform.Android));
        Assert.Equal("gems", i.toPlatformIAP(RuntimePlatform.Android).sku);
      }
      finally { Defines.UNITY_AMAZON_REGULAR = false; }

      var pIap = i.toPlatformIAP(RuntimePlatform.Android);
      Assert.Equal(new SPSku("p2").some(), pIap.toPurchaseOrder(group().some(), F.lazy(variant.some())).sweetPricingSku);
      Assert.True(pIap.toPurchaseOrder(group().some(), F.lazy(Option<Variant>.None)).sweetPricingSku.isNone);
      Assert.True(pIap.toPurchaseOrder(F.none<SweetPricingGroup>(), F.lazy(variant.some())).sweetPricingSku.isNone);

      // The implicit conversion keeps the SKU and the price. Equality compares both fields, and a
      // null SKU still gives a stable hash.
      SkuAndPrice sp = pIap;
      Assert.Equal(new SkuAndPrice("gems", new Price(99)), sp);
      Assert.NotEqual(new SkuAndPrice("gems", new Price(100)), sp);
      Assert.Equal(new SkuAndPrice(null, new Price(1)).GetHashCode(), new SkuAndPrice(null, new Price(1)).GetHashCode());
    }

    [Fact]
    public void price_test_groups() {
      var g = group();
      // The default point leaves the SKU unchanged; any other point appends "_" and its name.
      Assert.Equal("gems", g.transformSku("gems", new SPSku("p1")));
      Assert.Equal("gems_p2", g.transformSku("gems", new SPSku("p2")));
      // The first entry is the base SKU at its own price, then one entry per price point; p1
      // repeats "gems:99" and the duplicate is kept.
      Assert.Equal(new[] { "gems:99", "gems:99", "gems_p2:199" },
        g.allSkus(new SkuAndPrice("gems", new Price(99))).Select(s => s.sku + ":" + s.price.cents));

      var sp = new SweetPricingIAP(iap("gems", g));
      // Passing true adds the price-test SKUs, giving 3 entries. Passing false, or having no
      // group, leaves only the base SKU.
      Assert.Equal(3, sp.allSkusFor(RuntimePlatform.Android, true).Count());
      Assert.Single(sp.allSkusFor(RuntimePlatform.Android, false));
      Assert.Single(new SweetPricingIAP(iap("gems")).allSkusFor(RuntimePlatform.Android, true));

      Assert.Equal("gems_p2", sp.skuForPlatform(RuntimePlatform.Android, variant.some()).sku);
      Assert.Equal("gems", sp.skuForPlatform(RuntimePlatform.Android, Option<Variant>.None).sku);
      // The iOS order applies both the bundle prefix and the transformed SKU, and it records the
      // chosen point.
      var order = sp.toPurchaseOrder(RuntimePlatform.IPhonePlayer, variant.some());
      Assert.Equal("com.beltelor.kidsracing.gems_p2", order.sku);
      Assert.Equal(new SPSku("p2").some(), order.sweetPricingSku);
      Assert.True(sp.toPurchaseOrder(RuntimePlatform.Android, Option<Variant>.None).sweetPricingSku.isNone);
    }
  }
}
