// The host: does the engine's part. It starts the game as the Android player, then takes a command a
// line from standard input and prints the active screen and what the renderer shows after each.
using System;
using System.Globalization;
using Assets.Code;
using Assets.Code.GameType;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Program {
  static int Main(string[] args) {
    // The flavor is parsed by enum member name from the first argument and defaults to FKRs; an
    // unknown name makes Enum.Parse throw before anything starts. It has to be set before Main is
    // added, because Main's gameData field is picked from it when the component is created.
    FKRsGeneratedBuildInfo.flavor = (GameFlavor) Enum.Parse(typeof(GameFlavor), args.Length > 0 ? args[0] : "FKRs");
    Application.platform = RuntimePlatform.Android;
    Application.isEditor = false;
    // These three registered answers chain together: the current activity, the telephony service
    // that activity returns, and the SIM country code "us" that the service returns.
    AndroidJavaObject.setAnswer("com.unity3d.player.UnityPlayer", "currentActivity", new AndroidJavaObject("android.app.Activity"));
    AndroidJavaObject.setAnswer("android.app.Activity", "getSystemService", new AndroidJavaObject("android.telephony.TelephonyManager"));
    AndroidJavaObject.setAnswer("android.telephony.TelephonyManager", "getSimCountryIso", "us");
    // Adding Main runs its Start, which launches the init coroutine; frames are pumped until
    // initialized turns true, and that happens only after the whole init has finished.
    var main = new GameObject("Main").AddComponent<Assets.Code.Main>();
    while (!main.initialized) PlayerLoop.frame();
    show();
    string line;
    while ((line = Console.ReadLine()) != null) {
      // The line is split into at most two parts, so the argument keeps its inner spaces; for
      // example "type Answer 4 2" gives the command "type" and the argument "Answer 4 2".
      var parts = line.Trim().Split(new[] { ' ' }, 2);
      var arg = parts.Length > 1 ? parts[1] : "";
      switch (parts[0]) {
        case "click": {
          // GameObject.Find returns only active objects, so a button on a hidden screen is
          // reported as "No active".
          var go = GameObject.Find(arg);
          // Otherwise every click handler on the object receives a fresh event.
          if (go == null) Console.WriteLine("No active " + arg);
          else foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData());
          break;
        }
        case "type": {
          // The argument is split again: "Answer 42" sets the field named Answer to "42", and a
          // name with no text empties the field.
          var nameAndText = arg.Split(new[] { ' ' }, 2);
          var go = GameObject.Find(nameAndText[0]);
          var input = go == null ? null : go.GetComponent<InputField>();
          if (input == null) Console.WriteLine("No active input " + nameAndText[0]);
          else input.text = nameAndText.Length > 1 ? nameAndText[1] : "";
          break;
        }
        // InvariantCulture makes "0.5" parse the same way under any locale.
        case "wait": PlayerLoop.run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
        case "console": DConsole.instance.show(); break;
        case "quit": return 0;
        // Blank lines and unknown commands use continue to skip the frame and the redraw, and quit
        // exits with 0 at once.
        case "": continue;
        default: Console.WriteLine("Commands: click NAME, type NAME TEXT, wait SECONDS, console, quit"); continue;
      }
      // One frame after each command lets the game react before the screens are printed.
      PlayerLoop.frame();
      show();
    }
    return 0;
  }

  /// <summary>
  /// Lists only the active children of Screens whose names are ScreensEnum members, then prints the
  /// renderer's text.
  /// </summary>
  static void show() {
    var screens = GameObject.Find("Screens").transform;
    for (var i = 0; i < screens.childCount; i++)
      if (screens.GetChild(i).gameObject.activeSelf && Enum.IsDefined(typeof(ScreensEnum), screens.GetChild(i).gameObject.name))
        Console.WriteLine("== screen: " + screens.GetChild(i).gameObject.name);
    Console.Write(TextRenderer.render());
  }
}
