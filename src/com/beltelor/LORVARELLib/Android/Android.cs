/*
 * Thin JNI wrappers. csjo calls a static Java method that returns an object. AndroidActivity
 * fetches the current activity from the player class, and its telephonyManager leads to
 * TelephonyManager, whose phoneCountryIso reads the SIM country and falls back to the network's.
 */
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Android {
  public static class AndroidExts {
    /// <summary>Calls a static method that answers a Java object.</summary>
    public static AndroidJavaObject csjo(this AndroidJavaClass klass, string method, params object[] args) {
      return klass.CallStatic<AndroidJavaObject>(method, args);
    }
  }

  public sealed class AndroidActivity {
    public readonly AndroidJavaObject java;
    AndroidActivity(AndroidJavaObject java) { this.java = java; }

    public static AndroidActivity current {
      // Each read makes a new wrapper over a fresh lookup; nothing is cached.
      get { return new AndroidActivity(new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity")); }
    }

    public TelephonyManager telephonyManager {
      get { return new TelephonyManager(java.Call<AndroidJavaObject>("getSystemService", "phone")); }
    }
  }

  public sealed class TelephonyManager {
    readonly AndroidJavaObject java;
    public TelephonyManager(AndroidJavaObject java) { this.java = java; }

    /// <summary>The SIM's country code, else the network's; None when the phone gives neither.</summary>
    public Option<string> phoneCountryIso { get {
      // The network code is asked for only when the SIM result is None; a SIM code that is present
      // is returned as is.
      return java.Call<string>("getSimCountryIso").nonEmptyOpt()
        .fold(() => java.Call<string>("getNetworkCountryIso").nonEmptyOpt(), c => c.some());
    } }
  }
}
