/*
 * Holds up to four values inline in a struct and enumerates only the first Count of them, so no
 * array is needed.
 */
using System.Collections;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Collection {
  /// <summary>A list of up to four elements kept in fields.</summary>
  public struct SList4<A> : IEnumerable<A> {
    readonly A a0, a1, a2, a3;
    public readonly int Count;

    public SList4(int count, A a0, A a1 = default(A), A a2 = default(A), A a3 = default(A)) {
      Count = count;
      this.a0 = a0;
      this.a1 = a1;
      this.a2 = a2;
      this.a3 = a3;
    }

    /// <summary>
    /// Count decides which fields are yielded: Count 2 yields a0 and a1 only, Count 0 or a default
    /// struct yields nothing, and a Count above 4 still stops after a3.
    /// </summary>
    public IEnumerator<A> GetEnumerator() {
      if (Count > 0) yield return a0;
      if (Count > 1) yield return a1;
      if (Count > 2) yield return a2;
      if (Count > 3) yield return a3;
    }

    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }

  public static class SList4 {
    public static SList4<A> create<A>(A a0, A a1) { return new SList4<A>(2, a0, a1); }
  }
}
