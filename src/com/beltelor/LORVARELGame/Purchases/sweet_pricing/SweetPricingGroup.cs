/*
 * Defines sweet pricing groups: assets that list alternative price points for one product and
 * derive a store sku for each point. A variant chooses one price point sku per productId.
 * transformSku turns that sku into a store sku by suffixing the base sku, unless it is the group's
 * default sku.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.LORVARELGame.unity_serialization;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.validations;
using UnityEngine;
using UnityEngine.Serialization;

namespace com.beltelor.LORVARELGame.Purchases.sweet_pricing {
  [System.Serializable]
  public struct PricePoint {
    [SerializeField] [FormerlySerializedAs("productId")] 
    string spProductSku;
    [SerializeField] [FormerlySerializedAs("priceInCents")] 
    int _priceInCents;

    public SPSku productSku => new SPSku(spProductSku);
    public Price price => new Price(_priceInCents);
  }

  [CreateAssetMenu(menuName = "Game/IAP/SweetPricing Group")]
  public class SweetPricingGroup : ScriptableObject {
    [SerializeField, FormerlySerializedAs("_groupId")] int _productId;
    [SerializeField, FormerlySerializedAs("_defaultSku")] string _spDefaultSku;

    [SerializeField, NonEmpty] List<PricePoint> _pricePoints;

    public ProductId productId => new ProductId(_productId);
    public SPSku spDefaultSku => new SPSku(_spDefaultSku);
    /// <summary>
    /// Builds a new immutable copy of the serialized list on every access.
    /// </summary>
    public ImmutableList<PricePoint> pricePoints => ImmutableList.CreateRange(_pricePoints);

    /// <summary>
    /// Example: base gold_100 with point sku p2 gives gold_100_p2, while the default sku gives
    /// gold_100 unchanged.
    /// </summary>
    public string transformSku(string androidBaseSku, SPSku pricePointSku) {
      return pricePointSku == spDefaultSku
             ? androidBaseSku
             : $"{androidBaseSku}_{pricePointSku.sku}";
    }

    /// <summary>
    /// The default pair comes first, then one pair per price point carrying that point's price. A
    /// point whose sku equals the default repeats the base sku.
    /// </summary>
    public IEnumerable<SkuAndPrice> allSkus(SkuAndPrice defaultValue) {
      return defaultValue.Yield().Concat(
        pricePoints.Select(pricePoint =>
          new SkuAndPrice(transformSku(defaultValue.sku, pricePoint.productSku), pricePoint.price)
        )
      );
    }

    public SPSku sweetPricingSku(Variant variant) => variant.getProductSku(productId);

    public string getTransformedSku(Variant variant, string androidBaseSku) =>
      transformSku(androidBaseSku, variant.getProductSku(productId));
  }

  [System.Serializable]
  public class SweetPricingGroupOption : UnityOption<SweetPricingGroup> {
    public SweetPricingGroupOption() { }
    public SweetPricingGroupOption(Option<SweetPricingGroup> value) : base(value) { }
  }
}
