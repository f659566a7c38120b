/*
 * Asks a Java bridge class whether an app is installed, and answers false on every other platform.
 */
using UnityEngine;

namespace com.beltelor.LORVARELLib.Platform {
  public sealed class PlatformPackageManager {
    public static readonly PlatformPackageManager packageManager = new PlatformPackageManager();
    PlatformPackageManager() {}

    /// <summary>Asks Android's package manager; elsewhere no app counts as installed.</summary>
    public bool hasAppInstalled(string bundleIdentifier) {
      // && short-circuits, so the Java class is loaded only on Android.
      return Application.platform == RuntimePlatform.Android &&
        new AndroidJavaClass("com.beltelor.tlplib.Bridge").CallStatic<bool>("hasAppInstalled", bundleIdentifier);
    }
  }
}
