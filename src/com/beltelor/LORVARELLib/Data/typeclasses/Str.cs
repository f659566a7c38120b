/*
 * Str turns values into strings; LambdaStr wraps a function, and s(int) uses the invariant culture
 * so the output does not depend on locale.
 */
using System.Globalization;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Data.typeclasses {
  public interface Str<in A> {
    string s(A a);
  }

  public static class Str {
    public sealed class LambdaStr<A> : Str<A> {
      readonly Fn<A, string> f;
      public LambdaStr(Fn<A, string> f) { this.f = f; }
      public string s(A a) { return f(a); }
    }

    public static string s(int i) { return i.ToString(CultureInfo.InvariantCulture); }
  }
}
