using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests {
  /// <summary>A fresh engine, run as the Android player, and what a player does with it.</summary>
  public static class Engine {
    public static void reset() {
      PlayerLoop.reset();
      Application.platform = RuntimePlatform.Android;
      Application.isEditor = false;
    }

    public static void click(string name) {
      var go = GameObject.Find(name);
      Assert.True(go != null, "no active " + name + " in\n" + TextRenderer.render());
      foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData());
      PlayerLoop.frame();
    }

    public static AndroidCall lastCall(string method) { return AndroidJavaObject.calls.Last(c => c.method == method); }
  }
}
