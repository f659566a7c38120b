using System;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Android.Bindings.com.beltelor.tlplib {
  public static class LORVARELBridge {
    /// <summary>
    /// The country of the device's last known location; Left with the error when the lookup
    /// fails.
    /// </summary>
    public static Future<Either<string, Option<string>>> countryCodeFromLastKnownLocation {
      get {
        try {
          var code = new AndroidJavaClass("com.beltelor.tlplib.Bridge").CallStatic<string>("countryCodeFromLastKnownLocation");
          return Future.successful(Either<string, Option<string>>.Right(code.nonEmptyOpt()));
        }
        catch (Exception e) {
          return Future.successful(Either<string, Option<string>>.Left(e.Message));
        }
      }
    }
  }
}
