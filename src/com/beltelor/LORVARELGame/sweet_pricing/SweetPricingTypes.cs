/*
 * Value types for price tests: SPSku compares by its string, ProductId wraps an int, and Variant
 * maps product ids to SPSkus.
 */
using System.Collections.Generic;
using System.Collections.Immutable;

namespace com.beltelor.LORVARELGame.sweet_pricing {
  public struct SPSku {
    public readonly string sku;
    public SPSku(string sku) { this.sku = sku; }

    public static bool operator ==(SPSku a, SPSku b) { return a.sku == b.sku; }
    public static bool operator !=(SPSku a, SPSku b) { return !(a == b); }
    public override bool Equals(object obj) { return obj is SPSku && this == (SPSku) obj; }
    /// <summary>
    /// A null sku hashes to 0, matching == which treats two null skus as equal.
    /// </summary>
    public override int GetHashCode() { return sku == null ? 0 : sku.GetHashCode(); }
    public override string ToString() { return "SPSku(" + sku + ")"; }
  }

  public struct ProductId {
    public readonly int id;
    public ProductId(int id) { this.id = id; }
    public override string ToString() { return "ProductId(" + id + ")"; }
  }

  /// <summary>A running price test's choice: the price point for each product.</summary>
  public sealed class Variant {
    readonly ImmutableDictionary<int, SPSku> skus;
    /// <summary>
    /// Copies the given map into an immutable one, so later changes to the caller's dictionary do
    /// not reach it.
    /// </summary>
    public Variant(IDictionary<int, SPSku> skus) { this.skus = skus.ToImmutableDictionary(); }

    /// <summary>
    /// Looks up by the raw int; an id with no entry throws KeyNotFoundException.
    /// </summary>
    public SPSku getProductSku(ProductId productId) { return skus[productId.id]; }
  }
}
