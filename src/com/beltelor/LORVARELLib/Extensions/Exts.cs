/*
 * Extension helpers for any value, bools, strings, collections and WWW requests, mostly building
 * Options or arrays. trackWWWSend starts a coroutine through ASync that waits for a request and
 * logs its failure.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Extensions {
  public struct Caster<A> {
    readonly A value;
    public Caster(A value) { this.value = value; }
    /// <summary>
    /// Only downcasts to a subtype of A; a value of another runtime type throws
    /// InvalidCastException.
    /// </summary>
    public B to<B>() where B : A { return (B) value; }
  }

  public static class AnyExts {
    public static IEnumerable<A> Yield<A>(this A a) { yield return a; }
    public static B mapVal<A, B>(this A a, Fn<A, B> f) { return f(a); }
    public static Caster<A> cast<A>(this A a) { return new Caster<A>(a); }
  }

  public static class BoolExts {
    public static Option<A> opt<A>(this bool b, A a) { return b ? a.some() : Option<A>.None; }
    /// <summary>
    /// f runs only when b is true.
    /// </summary>
    public static Option<A> opt<A>(this bool b, Fn<A> f) { return b ? f().some() : Option<A>.None; }
  }

  public static class StringExts {
    /// <summary>Cuts to at most maxLength characters, the last three being "..." when ellipsis is set.</summary>
    public static string trimTo(this string s, int maxLength, bool ellipsis = true) {
      if (s.Length <= maxLength) return s;
      // For example, "abcdefgh" cut to 6 gives "abc..."; with ellipsis, a maxLength below 3 makes
      // Substring throw.
      return ellipsis ? s.Substring(0, maxLength - 3) + "..." : s.Substring(0, maxLength);
    }

    /// <summary>
    /// Throws on null, unlike nonEmptyOpt, which maps both null and "" to None.
    /// </summary>
    public static bool isEmpty(this string s) { return s.Length == 0; }
    public static Option<string> nonEmptyOpt(this string s) { return string.IsNullOrEmpty(s) ? Option<string>.None : s.some(); }
  }

  public static class CollectionExts {
    public static bool isEmpty<K, V>(this IDictionary<K, V> d) { return d.Count == 0; }

    public static B[] ToArray<A, B>(this ICollection<A> c, Fn<A, B> f) {
      // The array is sized from Count, and each mapped element fills the next slot in enumeration
      // order.
      var arr = new B[c.Count];
      var i = 0;
      foreach (var a in c) arr[i++] = f(a);
      return arr;
    }

    public static string mkStringEnum<A>(this IEnumerable<A> e, string separator) { return string.Join(separator, e); }
    public static IEnumerable<A> flatten<A>(this IEnumerable<IEnumerable<A>> e) { return e.SelectMany(_ => _); }
  }

  public static class WWWExts {
    /// <summary>Logs an error when the request fails.</summary>
    public static Coroutine trackWWWSend(this WWW www, string prefix, WWWForm form) {
      return ASync.StartCoroutine(track(www, prefix));
    }

    static IEnumerator track(WWW www, string prefix) {
      while (!www.isDone) yield return null;
      if (www.error != null) Log.error(prefix + ": sending to " + www.url + " failed: " + www.error);
    }
  }
}
