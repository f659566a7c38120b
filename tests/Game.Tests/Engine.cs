using System;
using System.IO;
using System.Linq;
using Assets.Code;
using Assets.Code.GameType;
using Assets.Code.Screens.enums;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests {
  /// <summary>A fresh engine run as the Android player, the game started as the host does, and a player's actions.</summary>
  public static class Engine {
    /// <summary>
    /// Console output of the whole process is redirected here, which is why tests run one at a
    /// time.
    /// </summary>
    public static StringWriter output;

    public static void reset() {
      PlayerLoop.reset();
      // Cleared so a check that analytics is set cannot pass on a value left by an earlier start.
      com.beltelor.LORVARELGame.Analytics.AnalyticsOnTrigger.analytics = null;
      // Every test runs as an Android player outside the editor unless it changes this after
      // reset.
      Application.platform = RuntimePlatform.Android;
      Application.isEditor = false;
      output = new StringWriter();
      Console.SetOut(output);
    }

    public static Main start(GameFlavor flavor, Action<Main> configure = null) {
      reset();
      // Answers are set before Main is created so initialization finds an activity and a telephony
      // service.
      AndroidJavaObject.setAnswer("com.unity3d.player.UnityPlayer", "currentActivity", new AndroidJavaObject("android.app.Activity"));
      AndroidJavaObject.setAnswer("android.app.Activity", "getSystemService", new AndroidJavaObject("android.telephony.TelephonyManager"));
      FKRsGeneratedBuildInfo.flavor = flavor;
      var main = new GameObject("Main").AddComponent<Main>();
      // Runs before the first frame, so prefs and config set here are in place for initialization.
      if (configure != null) configure(main);
      while (!main.initialized) PlayerLoop.frame();
      return main;
    }

    public static string screen {
      get {
        var s = GameObject.Find("Screens").transform;
        // Only active children named after a ScreensEnum value count; several are joined with
        // commas.
        return string.Join(",", Enumerable.Range(0, s.childCount).Select(s.GetChild).Select(t => t.gameObject)
          .Where(g => g.activeSelf && Enum.IsDefined(typeof(ScreensEnum), g.name)).Select(g => g.name));
      }
    }

    public static string shown { get { return TextRenderer.render(); } }
    public static string log { get { return output.ToString(); } }
    public static bool active(string name) { return GameObject.Find(name) != null; }

    public static void click(params string[] names) {
      foreach (var name in names) {
        var go = GameObject.Find(name);
        // The failure message includes the rendered screen.
        Assert.True(go != null, "no active " + name + " in\n" + shown);
        // Every click handler on the object gets its own fresh event.
        foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData());
        // One frame after each click lets its effects settle before the next name is looked up.
        PlayerLoop.frame();
      }
    }

    public static void type(string name, string text) { GameObject.Find(name).GetComponent<InputField>().text = text; }

    /// <summary>
    /// Throws if the method was never called.
    /// </summary>
    public static AndroidCall lastCall(string method) { return AndroidJavaObject.calls.Last(c => c.method == method); }
  }
}
