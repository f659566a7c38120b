/*
 * Price stores whole cents and compares and hashes by them alone. ToString prints euros, so 250
 * gives Price(2.50 EUR) and 7 gives Price(0.07 EUR).
 */
namespace com.beltelor.LORVARELGame.Purchases {
  /// <summary>A price in euro cents.</summary>
  public struct Price {
    public readonly int cents;
    public Price(int cents) { this.cents = cents; }

    public static bool operator ==(Price a, Price b) { return a.cents == b.cents; }
    public static bool operator !=(Price a, Price b) { return a.cents != b.cents; }
    public override bool Equals(object obj) { return obj is Price && this == (Price) obj; }
    public override int GetHashCode() { return cents; }
    public override string ToString() { return $"Price({cents / 100}.{cents % 100:00} EUR)"; }
  }
}
