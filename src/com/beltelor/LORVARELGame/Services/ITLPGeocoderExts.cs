/*
 * Resolves the player's country for geocoding. A persisted debug override takes precedence over
 * the geocoder's own Android country code.
 */
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Services {
  public static class ITLPGeocoderExts {
    /// <summary>
    /// Stored per user as an optional string, where none means no override.
    /// </summary>
    static readonly PrefVal<Option<string>> countryCodeOverride = 
      PrefVal.player.create(
        "ITLPGeocoderExts_countryCodeOverride",
        F.none<string>(), 
        PrefValRW.opt(SerializedRW.str), 
        isUserSpecific: true
      );

    /// <summary>
    /// Runs once, before the class is first used. Each time the debug console shows, it registers
    /// commands that set the override to a fixed code, clear it, or read it.
    /// </summary>
    static ITLPGeocoderExts() {
      DConsole.instance.onShow += dc => {
        var r = dc.registrarFor("ITLPGeocoderExts");
        Act<string> regOverride = code =>
          r.register(code, () => countryCodeOverride.value = code.some());
        r.register("reset", () => countryCodeOverride.value = F.none<string>());
        regOverride("us");
        regOverride("in");
        regOverride("br");
        regOverride("uk");
        regOverride("ru");
        r.register("current", () => countryCodeOverride.value);
      };
    }

    public static Future<Option<GeocodeResult>> geocode(this ITLPGeocoder geocoder) {
      var countryOpt = countryCodeOverride.value;
      // An override yields an already completed future; otherwise the geocoder's future is used.
      // Either way a code becomes a GeocodeResult and none stays none.
      var f = countryOpt.fold(
        () => geocoder.androidCountryCode, 
        country => Future.successful(country.some())
      );
      return f.map(codeOpt => codeOpt.map(code => new GeocodeResult(code)));
    }
  }
}
