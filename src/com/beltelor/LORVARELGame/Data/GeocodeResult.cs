/*
 * A country code held as a value; ToString prints GeocodeResult(code).
 */
namespace com.beltelor.LORVARELGame.Data {
  public struct GeocodeResult {
    public readonly string countryCode;
    public GeocodeResult(string countryCode) { this.countryCode = countryCode; }
    public override string ToString() { return "GeocodeResult(" + countryCode + ")"; }
  }
}
