/*
 * Option holds a value or nothing without using null: default(Option) is None, and the constructor
 * makes Some even for null. map, flatMap, fold and getOrElse branch on isSome. SelectMany and
 * GetEnumerator let it appear in query syntax and foreach, and OptionExts adds construction,
 * flattening and conversion to a Future.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Concurrent;

namespace com.beltelor.LORVARELLib.Functional {
  public struct Option<A> : IEquatable<Option<A>> {
    public static readonly Option<A> None = new Option<A>();

    readonly A value;
    public readonly bool isSome;

    public Option(A value) {
      this.value = value;
      isSome = true;
    }

    public bool isNone { get { return !isSome; } }

    /// <summary>
    /// Throws on None, so check isSome or use getOrElse or fold first.
    /// </summary>
    public A get {
      get {
        if (isNone) throw new InvalidOperationException("#get on None");
        return value;
      }
    }

    public Option<B> map<B>(Fn<A, B> f) { return isSome ? new Option<B>(f(value)) : Option<B>.None; }
    public Option<B> flatMap<B>(Fn<A, Option<B>> f) { return isSome ? f(value) : Option<B>.None; }

    /// <summary>
    /// C# query syntax calls this for two from clauses: from a in x from b in y select a + b, with
    /// x = Some(1) and y = Some(2), gives Some(3), and either None gives None.
    /// </summary>
    public Option<C> SelectMany<B, C>(Fn<A, Option<B>> f, Fn<A, B, C> g) {
      if (isNone) return Option<C>.None;
      var a = value;
      return f(a).map(b => g(a, b));
    }

    public B fold<B>(B ifNone, Fn<A, B> ifSome) { return isSome ? ifSome(value) : ifNone; }
    public B fold<B>(Fn<B> ifNone, Fn<A, B> ifSome) { return isSome ? ifSome(value) : ifNone(); }

    public void voidFold(Action ifNone, Act<A> ifSome) {
      if (isSome) ifSome(value); else ifNone();
    }

    public A getOrElse(A orElse) { return isSome ? value : orElse; }
    /// <summary>
    /// The function runs only on None, so a costly default is not built otherwise.
    /// </summary>
    public A getOrElse(Fn<A> orElse) { return isSome ? value : orElse(); }

    public IEnumerable<A> asEnum() { if (isSome) yield return value; }
    public IEnumerator<A> GetEnumerator() { return asEnum().GetEnumerator(); }

    public bool Equals(Option<A> other) {
      // Two Nones compare equal because both hold default(A); Some(null) differs from None through
      // isSome.
      return isSome == other.isSome && EqualityComparer<A>.Default.Equals(value, other.value);
    }

    public override bool Equals(object obj) { return obj is Option<A> && Equals((Option<A>) obj); }
    public override int GetHashCode() { return isSome ? EqualityComparer<A>.Default.GetHashCode(value) : 0; }
    public static bool operator ==(Option<A> a, Option<A> b) { return a.Equals(b); }
    public static bool operator !=(Option<A> a, Option<A> b) { return !a.Equals(b); }

    public override string ToString() { return isSome ? "Some(" + value + ")" : "None"; }
  }

  public static class OptionExts {
    public static Option<A> some<A>(this A a) { return new Option<A>(a); }
    public static Option<A> flatten<A>(this Option<Option<A>> opt) { return opt.isSome ? opt.get : Option<A>.None; }
    public static A getOrNull<A>(this Option<A> opt) where A : class { return opt.isSome ? opt.get : null; }

    /// <summary>None gives a future that never completes.</summary>
    public static Future<A> toFuture<A>(this Option<A> opt) {
      // Listeners added to the None case are kept but never called.
      return opt.isSome ? Future.successful(opt.get) : Future<A>.unfulfilled;
    }
  }
}
