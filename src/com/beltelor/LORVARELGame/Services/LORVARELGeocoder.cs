/*
 * Supplies geocoders that expose the device's country code as a future.
 */
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Android.Bindings.com.beltelor.tlplib;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Services {
  public class LORVARELGeocoderNoOp : ITLPGeocoder {
    public static readonly LORVARELGeocoderNoOp instance = new LORVARELGeocoderNoOp();
    private LORVARELGeocoderNoOp() {}

    /// <summary>
    /// Left unfulfilled rather than completed with none, so geocode on this instance gives a result
    /// only when an override is set.
    /// </summary>
    public Future<Option<string>> androidCountryCode { get; } =
      Future<Option<string>>.unfulfilled;
  }

  public class LORVARELGeocoder : ITLPGeocoder {
    public static readonly ITLPGeocoder instance = new LORVARELGeocoder();
    /// <summary>
    /// The value is computed once, when the singleton is created. Outside Android it is an
    /// immediate none. On Android the phone's country ISO is used, and only when that is missing
    /// does the bridge look up the last known location, where a left result becomes none.
    /// </summary>
    private LORVARELGeocoder() {
      if (Application.platform != RuntimePlatform.Android) 
        androidCountryCode = Future.successful(F.none<string>());
      else {
        var countryOpt = 
          AndroidActivity.current.telephonyManager
          .phoneCountryIso;
        androidCountryCode = countryOpt.fold(
          () => LORVARELBridge.countryCodeFromLastKnownLocation
            .map(_ => _.rightValue.flatten()),
          country => Future.successful(country.some())
        );
      }
    }

    public Future<Option<string>> androidCountryCode { get; }
  }
}
