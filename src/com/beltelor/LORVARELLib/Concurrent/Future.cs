/*
 * A single-assignment future: its value starts as None and is set once through tryComplete.
 * Listeners added before that run in order at completion, and later ones run at once. Promise is
 * the write side handed to async bodies, while map and flatMap chain new futures by adding
 * listeners. ASync runs coroutines and delayed actions on an engine object it creates as needed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Concurrent {
  public sealed class Future<A> {
    Option<A> _value;
    List<Act<A>> listeners = new List<Act<A>>();

    internal Future() {}

    public static Future<A> successful(A a) {
      var f = new Future<A>();
      f.tryComplete(a);
      return f;
    }

    /// <summary>Never completes.</summary>
    public static Future<A> unfulfilled { get { return new Future<A>(); } }

    public static Future<A> async(Act<Promise<A>> body) {
      var f = new Future<A>();
      body(new Promise<A>(f));
      return f;
    }

    public Option<A> value { get { return _value; } }

    /// <summary>
    /// A second completion returns false and keeps the first value. The listener list is detached
    /// and nulled before the listeners run, and afterwards onComplete takes the isSome branch, so
    /// it never touches the null list.
    /// </summary>
    internal bool tryComplete(A a) {
      if (_value.isSome) return false;
      _value = a.some();
      var ls = listeners;
      listeners = null;
      foreach (var l in ls) l(a);
      return true;
    }

    public void onComplete(Act<A> act) {
      if (_value.isSome) act(_value.get); else listeners.Add(act);
    }

    public Future<B> map<B>(Fn<A, B> f) {
      return Future<B>.async(p => onComplete(a => p.complete(f(a))));
    }

    public Future<B> flatMap<B>(Fn<A, Future<B>> f) {
      // The inner future's completion, not f's return, completes the result; if either future
      // never completes, neither does the result.
      return Future<B>.async(p => onComplete(a => f(a).onComplete(p.complete)));
    }

    public override string ToString() { return "Future(" + _value + ")"; }
  }

  public static class Future {
    public static Future<A> successful<A>(A a) { return Future<A>.successful(a); }
    public static Future<A> async<A>(Act<Promise<A>> body) { return Future<A>.async(body); }

    /// <summary>Reads the value when asked, so it is None until the future completes.</summary>
    public static LazyVal<Option<A>> toLazy<A>(this Future<A> f) { return new LazyValImpl<Option<A>>(() => f.value); }
  }

  public sealed class Promise<A> {
    public readonly Future<A> future;
    internal Promise(Future<A> future) { this.future = future; }

    public void complete(A a) {
      // complete turns a duplicate completion into an exception, while tryComplete reports it as
      // false.
      if (!future.tryComplete(a)) throw new InvalidOperationException("Promise already completed with " + future.value);
    }

    public bool tryComplete(A a) { return future.tryComplete(a); }
  }

  /// <summary>Runs code later, on the engine's frames.</summary>
  public static class ASync {
    class Runner : MonoBehaviour {}

    static Runner _runner;
    static Runner runner {
      get {
        // A new runner is made when the old one was destroyed (Unity's null check is then true) or
        // its object is inactive, since coroutines need an active object.
        if (_runner == null || !_runner.gameObject.activeInHierarchy)
          _runner = new GameObject("ASync").AddComponent<Runner>();
        return _runner;
      }
    }

    public static Coroutine StartCoroutine(IEnumerator routine) { return runner.StartCoroutine(routine); }

    public static Coroutine WithDelay(float seconds, Action act) { return StartCoroutine(delayed(seconds, act)); }

    static IEnumerator delayed(float seconds, Action act) {
      yield return new WaitForSeconds(seconds);
      act();
    }
  }
}
