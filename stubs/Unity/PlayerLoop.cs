// Stand-in for the engine's player loop: each frame advances Time, destroys what is due, calls Start
// and Update, and steps coroutines.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public static class PlayerLoop {
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    static readonly List<Coroutine> coroutines = new List<Coroutine>();
    static readonly List<KeyValuePair<float, Object>> toDestroy = new List<KeyValuePair<float, Object>>();

    public static void frame(float deltaTime = 1f / 30) {
      Time.time += deltaTime;
      foreach (var d in toDestroy.Where(d => d.Key <= Time.time).ToList()) {
        toDestroy.Remove(d);
        d.Value.destroyNow();
      }
      behaviours.RemoveAll(b => b.destroyed);
      foreach (var b in behaviours.ToList()) {
        if (b.destroyed || !b.enabled || !b.gameObject.activeInHierarchy) continue;
        // Here a behaviour's first active frame runs only Start, and its Update waits for the next
        // frame; Unity runs Start and then Update in that same frame.
        if (!b.started) {
          b.started = true;
          b.call("Start");
        }
        else b.call("Update");
      }
      foreach (var c in coroutines.ToList()) step(c);
      coroutines.RemoveAll(c => c.done);
      Time.frameCount++;
    }

    /// <summary>Runs frames until the given seconds have passed.</summary>
    public static void run(float seconds, float deltaTime = 1f / 30) {
      var end = Time.time + seconds;
      while (Time.time < end - 0.0001f) frame(System.Math.Min(deltaTime, end - Time.time));
    }

    /// <summary>Drops every object, coroutine and pref, for a fresh start.</summary>
    public static void reset() {
      foreach (var go in GameObject.all.ToList()) go.destroyNow();
      behaviours.Clear();
      coroutines.Clear();
      toDestroy.Clear();
      Time.time = 0;
      Time.frameCount = 0;
      PlayerPrefs.values.Clear();
      AndroidJavaObject.reset();
      BillingClient.BillingStore.reset();
    }

    internal static void destroyAfter(Object obj, float t) {
      toDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
    }

    internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine) {
      var c = new Coroutine(owner, routine);
      coroutines.Add(c);
      step(c);
      return c;
    }

    /// <summary>A nested IEnumerator runs to its end before the outer one goes on.</summary>
    static void step(Coroutine c) {
      if (c.done) return;
      // Only a destroyed owner ends a coroutine here; Unity also stops a behaviour's coroutines
      // when its GameObject is deactivated.
      if (c.owner.destroyed) { c.done = true; return; }
      if (Time.time < c.waitUntil) return;
      while (c.stack.Count > 0) {
        var top = c.stack.Peek();
        if (!top.MoveNext()) { c.stack.Pop(); continue; }
        var current = top.Current;
        var nested = current as IEnumerator;
        if (nested != null) { c.stack.Push(nested); continue; }
        var wait = current as WaitForSeconds;
        if (wait != null) c.waitUntil = Time.time + wait.seconds;
        return;
      }
      c.done = true;
    }
  }
}
