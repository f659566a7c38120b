/*
 * Describes a store product as edited in the Unity inspector, and turns it into the immutable
 * values the purchase flow passes around. IAPListing and IAP tidy their own strings in their
 * validate hooks and report blank fields through validate. IAP.onValidate also runs its listing's
 * OnValidate. For one platform an IAP becomes a PlatformIAP, which becomes a PurchaseOrder or, by
 * implicit conversion, a SkuAndPrice. The amount subclasses add granted quantities.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Components.Validation;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using AdvancedInspector;
using JetBrains.Annotations;
using com.beltelor.LORVARELGame.unity_serialization;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.LORVARELGame.Services;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Purchases {
  [AdvancedInspector(true)] [System.Serializable]
  public class IAPListing : IMB_OnValidate {
    /// <summary>
    /// These limits are shared by the help items and OnValidate, so the inspector warning and the
    /// stored value use the same bound.
    /// </summary>
    const int MAX_LENGTH_TITLE = 55;
    const int MAX_LENGTH_DESCRIPTION = 80;
    /// <summary>
    /// The Help attribute on title refers to this property by its name string, so renaming the
    /// property breaks the link.
    /// </summary>
    HelpItem titleHelp
      => FieldValidations.strHelp(() => title, MAX_LENGTH_TITLE);
    HelpItem descriptionHelp => 
      FieldValidations.strHelp(() => description, MAX_LENGTH_DESCRIPTION, false);

    public override string ToString() {
      return $"{nameof(IAPListing)}[" +
        $"{nameof(title)}: {title}, " +
        $"{nameof(description)}: {description}" +
        "]";
    }

    [Inspect, UsedImplicitly]
    // ReSharper disable once InconsistentNaming
    void inspectorPrintTitleToConsole() => Log.info(title);

    [Help("titleHelp")] public string title = "";
    [Help("descriptionHelp")] public string description = "";

    /// <summary>
    /// Cuts both strings with trimTo, using the same limits and flags as the help items, so what is
    /// saved matches what the inspector checks.
    /// </summary>
    public void OnValidate() {
      title = title.trimTo(MAX_LENGTH_TITLE);
      description = description.trimTo(MAX_LENGTH_DESCRIPTION, false);
    }

    /// <summary>
    /// Yields one message when title is blank after trimming, for example "  ", and nothing
    /// otherwise. An empty description passes.
    /// </summary>
    public IEnumerable<string> validate => 
      title.Trim().isEmpty().opt($"{nameof(title)} can't be empty").asEnum();
  }

  [AdvancedInspector(true)] [System.Serializable]
  public class IAP {
    const int MAX_LENGTH_ANDROID_SKU = 141;
    /// <summary>
    /// When the length check raises nothing (HelpType.None), a standing warning is shown instead,
    /// so the field always carries a notice.
    /// </summary>
    HelpItem androidSkuHelp { get {
      return FieldValidations.strHelp(() => androidSku, MAX_LENGTH_ANDROID_SKU)
        .mapVal(help => 
          help.Type == HelpType.None
          ? new HelpItem(
            HelpType.Warning, 
            "Take care when changing this value, this is tied to Google Play purchases!"
          ) : help
        );
    } }

    /// <summary>
    /// Matches each character other than a lowercase letter, a digit, an underscore or a dot.
    /// </summary>
    [HideInInspector]
    public static readonly Regex androidSkuValidationRegex = new Regex(@"[^a-z0-9_\.]");
    
    public IAPListing defaultLanguageListing;
    [Help("androidSkuHelp")]
    public string androidSku;
    [SerializeField] bool _consumable;
    [SerializeField] SweetPricingGroupOption _sweetPricing;

    [RangeValue(50, 35000)] public int priceEuroCents = 50;

    /// <summary>
    /// The analytics id stays the bare androidSku on every platform, even where the store sku gets
    /// the iOS prefix.
    /// </summary>
    public string analyticsId => androidSku;
    public bool consumable => _consumable;
    public Option<SweetPricingGroup> sweetPricing => _sweetPricing;

    public override string ToString() {
      var consumableStr = consumable ? "consumable" : "permanent";
      return $"{nameof(IAP)}[{consumableStr}, sku: {androidSku}]";
    }

    /// <summary>
    /// Order matters. Null becomes empty, the length is cut, and lowercasing runs before the regex,
    /// because the regex would otherwise turn uppercase letters into underscores. Example: "Gold
    /// Pack-1" becomes "gold pack-1" and then "gold_pack_1".
    /// </summary>
    public void onValidate() {
      defaultLanguageListing?.OnValidate();
      androidSku = (androidSku ?? "").trimTo(MAX_LENGTH_ANDROID_SKU).ToLower();
      androidSku = androidSkuValidationRegex.Replace(androidSku, "_");
    }

    /// <summary>
    /// Merges the sku check with the listing's messages, each prefixed with the field name, e.g.
    /// "defaultLanguageListing: title can't be empty".
    /// </summary>
    public IEnumerable<string> validate =>
      new[] {
        androidSku.Trim().isEmpty().opt($"{nameof(androidSku)} cannot be empty").asEnum(),
        defaultLanguageListing.validate.Select(s => $"{nameof(defaultLanguageListing)}: {s}")
      }.flatten();

    /// <summary>
    /// On iPhone the sku is "&lt;bundleIdentifier&gt;.&lt;androidSku&gt;", so gold_100 under
    /// com.example.game gives com.example.game.gold_100. Other platforms keep androidSku as it is.
    /// </summary>
    public PlatformIAP toPlatformIAP(RuntimePlatform platform) => new PlatformIAP(
      platform == RuntimePlatform.IPhonePlayer ?
      $"{GeneratedBuildInfo.bundleIdentifier}.{androidSku}" : androidSku,
      analyticsId: analyticsId,
      price: new Price(priceEuroCents),
      consumable: consumable
    );

    public PlatformIAP toCurrentPlatformIAP() => toPlatformIAP(Application.platform);

    /// <summary>
    /// Uses the same prefix as toPlatformIAP, but also adds it whenever the UNITY_AMAZON_REGULAR
    /// define is on, on any platform.
    /// </summary>
    public string skuForPlatform(RuntimePlatform platform) {
      if (platform == RuntimePlatform.IPhonePlayer || Defines.UNITY_AMAZON_REGULAR) {
        return $"{GeneratedBuildInfo.bundleIdentifier}.{androidSku}";
      }
      return androidSku;
    }

    public string skuForCurrentPlatform => skuForPlatform(Application.platform);
  }

  [AdvancedInspector(true)] [System.Serializable]
  public class IAPWithAmount : IAP {
    /// <summary>
    /// FormerlySerializedAs lets assets saved under the old name amount load into _amount.
    /// </summary>
    [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("amount")]
    int _amount;
    public int amount => _amount;

    public virtual int totalAmount => amount;
  }

  [AdvancedInspector(true)] [System.Serializable]
  public class IAPWithAmountAndExtraAmount : IAPWithAmount {
    [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("extraAmount")]
    int _extraAmount;
    public int extraAmount => _extraAmount;
    /// <summary>
    /// Base amount plus bonus, e.g. 100 + 20 gives 120 in total.
    /// </summary>
    public override int totalAmount => amount + extraAmount;
  }

  public struct PlatformIAP {
    public readonly string sku, analyticsId;
    public readonly Price price;
    public readonly bool consumable;

    public PlatformIAP(
      string sku, string analyticsId, Price price, bool consumable
    ) {
      this.sku = sku;
      this.analyticsId = analyticsId;
      this.price = price;
      this.consumable = consumable;
    }

    public PurchaseOrder toPurchaseOrder(Option<SPSku> sweetPricingSku) => 
      new PurchaseOrder(sku, consumable, analyticsId, sweetPricingSku);

    /// <summary>
    /// flatMap skips the lambda when no group is given, so the lazy variant is only forced when a
    /// group exists.
    /// </summary>
    public PurchaseOrder toPurchaseOrder(
      Option<SweetPricingGroup> sweetPricingGroup, LazyVal<Option<Variant>> sweetPricingVariant
    ) => toPurchaseOrder(
      sweetPricingGroup.flatMap(group => 
        sweetPricingVariant.get.map(variant => variant.getProductSku(group.productId))
      )
    );

    /// <summary>
    /// Keeps only sku and price, dropping analyticsId and consumable.
    /// </summary>
    public static implicit operator SkuAndPrice(PlatformIAP pIap) => 
      new SkuAndPrice(pIap.sku, pIap.price);
  }

  public struct PurchaseOrder {
    public readonly string sku, analyticsId;
    public readonly bool consumable;
    public readonly Option<SPSku> sweetPricingSku;

    public PurchaseOrder(string sku, bool consumable, string analyticsId, Option<SPSku> sweetPricingSku) {
      this.sku = sku;
      this.consumable = consumable;
      this.analyticsId = analyticsId;
      this.sweetPricingSku = sweetPricingSku;
    }
  }

  public struct SkuAndPrice : System.IEquatable<SkuAndPrice> {
    public readonly string sku;
    public readonly Price price;

    public SkuAndPrice(string sku, Price price) {
      this.sku = sku;
      this.price = price;
    }

    /// <summary>
    /// GetHashCode folds in the same two fields and treats a null sku as 0, so equal values hash
    /// alike.
    /// </summary>
    public bool Equals(SkuAndPrice other) {
      return string.Equals(sku, other.sku) && price == other.price;
    }

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      return obj is SkuAndPrice && Equals((SkuAndPrice)obj);
    }

    public override int GetHashCode() {
      unchecked {
        return ((sku != null ? sku.GetHashCode() : 0) * 397) ^ price.GetHashCode();
      }
    }

    public static bool operator ==(SkuAndPrice left, SkuAndPrice right) {
      return left.Equals(right);
    }

    public static bool operator !=(SkuAndPrice left, SkuAndPrice right) {
      return !left.Equals(right);
    }

    public override string ToString() => 
      $"{nameof(SkuAndPrice)}[" + $"{nameof(sku)}: {sku}, " + $"{price}" + "]";
  }

  public struct SkuAndPriceWithOriginalIAP {
    public readonly SkuAndPrice skuAndPrice;
    public readonly IAP originalIAP;

    public SkuAndPriceWithOriginalIAP(SkuAndPrice skuAndPrice, IAP originalIap) {
      this.skuAndPrice = skuAndPrice;
      originalIAP = originalIap;
    }

    /// <summary>
    /// IAP is compared with object.Equals. The IAP classes here define no Equals, so two values
    /// match only when they hold the same instance.
    /// </summary>
    public bool Equals(SkuAndPriceWithOriginalIAP other) {
      return skuAndPrice.Equals(other.skuAndPrice) && Equals(originalIAP, other.originalIAP);
    }

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      return obj is SkuAndPriceWithOriginalIAP && Equals((SkuAndPriceWithOriginalIAP)obj);
    }

    public override int GetHashCode() {
      unchecked {
        return (skuAndPrice.GetHashCode() * 397) ^ (originalIAP != null ? originalIAP.GetHashCode() : 0);
      }
    }

    public override string ToString() => $"{nameof(SkuAndPriceWithOriginalIAP)}[" + 
      $"{nameof(SkuAndPrice)}: {skuAndPrice}, " + 
      $"{nameof(IAP)}: {originalIAP} " + "]";
  }

  public struct UnvalidatedIAP {
    public readonly string path;
    public readonly SweetPricingIAP iap;

    public UnvalidatedIAP(string path, SweetPricingIAP iap) {
      this.path = path;
      this.iap = iap;
    }
  }
}
