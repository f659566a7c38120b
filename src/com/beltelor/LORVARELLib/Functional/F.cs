/*
 * Core functional helpers: constructors for Option, These, lazy values and tuples, plus a helper
 * that throws for unmatched cases. The file also holds the These, LazyVal, Either and Tpl types.
 * LazyValImpl recomputes on each read, so F.lazy just returns its captured value each time.
 */
using System;

namespace com.beltelor.LORVARELLib.Functional {
  public static class F {
    public static readonly Unit unit = Unit.instance;

    public static Option<A> none<A>() { return Option<A>.None; }
    /// <summary>
    /// Unlike opt, this makes a null argument Some(null).
    /// </summary>
    public static Option<A> some<A>(A a) { return new Option<A>(a); }
    /// <summary>Null becomes None.</summary>
    public static Option<A> opt<A>(A a) where A : class { return a == null ? Option<A>.None : new Option<A>(a); }

    /// <summary>
    /// Always throws; its generic return type lets it stand where a value of type A is expected.
    /// </summary>
    public static A matchErr<A>(string typeName, string value) {
      throw new ArgumentOutOfRangeException(typeName, value, "Unknown " + typeName + " value");
    }

    /// <summary>
    /// Builds the "both" case, with each side Some.
    /// </summary>
    public static These<A, B> these<A, B>(A a, B b) { return new These<A, B>(a.some(), b.some()); }
    public static LazyVal<A> lazy<A>(A value) { return new LazyValImpl<A>(() => value); }
    public static Tpl<A, B> t<A, B>(A a, B b) { return new Tpl<A, B>(a, b); }
  }

  /// <summary>This, that, or both.</summary>
  public struct These<A, B> {
    public readonly Option<A> thisValue;
    public readonly Option<B> thatValue;

    public These(Option<A> thisValue, Option<B> thatValue) {
      this.thisValue = thisValue;
      this.thatValue = thatValue;
    }
  }

  public struct ThisBuilder<A> {
    readonly A value;
    public ThisBuilder(A value) { this.value = value; }
    /// <summary>
    /// For example, 5.thiz().t&lt;string&gt;() gives thisValue Some(5) and thatValue None; the
    /// builder lets B be named on its own.
    /// </summary>
    public These<A, B> t<B>() { return new These<A, B>(value.some(), Option<B>.None); }
  }

  public static class TheseExts {
    public static ThisBuilder<A> thiz<A>(this A a) { return new ThisBuilder<A>(a); }
  }

  public interface LazyVal<out A> {
    A get { get; }
  }

  /// <summary>Evaluates its function on each read.</summary>
  public sealed class LazyValImpl<A> : LazyVal<A> {
    readonly Fn<A> f;
    public LazyValImpl(Fn<A> f) { this.f = f; }
    /// <summary>
    /// Nothing is cached, so a function with side effects runs again on every get.
    /// </summary>
    public A get { get { return f(); } }
  }

  public struct Either<A, B> {
    readonly A left;
    readonly B right;
    public readonly bool isRight;

    Either(A left, B right, bool isRight) {
      this.left = left;
      this.right = right;
      this.isRight = isRight;
    }

    /// <summary>
    /// default(Either) has isRight false, so it reads as Left holding a default value.
    /// </summary>
    public static Either<A, B> Left(A a) { return new Either<A, B>(a, default(B), false); }
    public static Either<A, B> Right(B b) { return new Either<A, B>(default(A), b, true); }

    /// <summary>
    /// A Left gives None here; fold and ToString read whichever side isRight selects.
    /// </summary>
    public Option<B> rightValue { get { return isRight ? right.some() : Option<B>.None; } }
    public C fold<C>(Fn<A, C> onLeft, Fn<B, C> onRight) { return isRight ? onRight(right) : onLeft(left); }

    public override string ToString() { return isRight ? "Right(" + right + ")" : "Left(" + left + ")"; }
  }

  public struct Tpl<A, B> {
    public readonly A _1;
    public readonly B _2;
    public Tpl(A a, B b) { _1 = a; _2 = b; }
    public override string ToString() { return "(" + _1 + ", " + _2 + ")"; }
  }

  public struct Tpl<A, B, C> {
    public readonly A _1;
    public readonly B _2;
    public readonly C _3;
    public Tpl(A a, B b, C c) { _1 = a; _2 = b; _3 = c; }
    public override string ToString() { return "(" + _1 + ", " + _2 + ", " + _3 + ")"; }
  }
}
