/*
 * Beltarix integration with a disabled start-up and ad close data. init ignores its argument and
 * always returns an already completed future holding no API. AdCloseResult reads the ad network
 * and an optional error message from Java maps, and BeltarixTDEvent stores an event name with its
 * string parameters.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Android.Bindings;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace com.beltelor.LORVARELGame.beltarix {
  public static class BeltarixApi {
    public static Future<Option<IBeltarixApi>> init(bool isFirstSession) {
      return Future<Option<IBeltarixApi>>.successful(F.none<IBeltarixApi>());
    }

    public struct AdCloseResult {
      public readonly AdCloseReason reason;
      public readonly string adNetwork;
      public readonly Option<string> errorInBetween;

      public AdCloseResult(AdCloseReason reason,
      AndroidJavaObject map, Option<AndroidJavaObject> errorMap) {
        adNetwork = "N/A";
        errorInBetween = F.none<string>();
        // The fields start as "N/A" and no error. If a Java call throws, the exception is logged
        // and any value read before it is kept. reason is set after the try, so it is always
        // stored.
        try {
          adNetwork = map.Call<string>("get", "Ad Network");
          foreach ( var em in errorMap )
            errorInBetween = em.Call<string>("get", "Error Msg").nonEmptyOpt();
        }
        catch ( Exception e ) {
          Log.error(e);
        }

        this.reason = reason;
      }

      public override string ToString() {
        return $"{nameof(reason)}: {reason}, {nameof(adNetwork)}: {adNetwork}, " +
               $"{nameof(errorInBetween)}: {errorInBetween}";
      }
    }

    public enum AdCloseReason {
      Finished, Closed, Skipped
    }
  }

  public class BeltarixTDEvent : IBeltarixTDEvent {
    public string eventName { get; }
    public IDictionary<string, string> beltarixParams { get; }

    public BeltarixTDEvent(string eventName, IDictionary<string, string> beltarixParams) {
      this.eventName = eventName;
      this.beltarixParams = beltarixParams;
    }
  }
}
