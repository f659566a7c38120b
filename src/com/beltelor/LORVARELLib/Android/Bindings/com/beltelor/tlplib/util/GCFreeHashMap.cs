/*
 * Builds a Java HashMap from a C# dictionary, optionally mapping each value first.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Android.Bindings.java.util;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Android.Bindings.com.beltelor.tlplib.util {
  /// <summary>A Java HashMap filled from a C# dictionary.</summary>
  public sealed class GCFreeHashMap<K, V> {
    public readonly HashMap map = new HashMap();

    public GCFreeHashMap(IDictionary<K, V> dict) {
      // Puts each pair in enumeration order; keys are already unique in the source dictionary.
      foreach (var kv in dict) map.put(kv.Key, kv.Value);
    }
  }

  public static class GCFreeHashMap {
    public static GCFreeHashMap<K, V> a<K, V>(IDictionary<K, V> dict) { return new GCFreeHashMap<K, V>(dict); }

    public static GCFreeHashMap<K, V1> a<K, V, V1>(IDictionary<K, V> dict, Fn<V, V1> mapper) {
      var mapped = new Dictionary<K, V1>();
      // mapper runs once per value into a new dictionary, e.g. {a:1} with x => x * 2 yields a map
      // holding a → 2.
      foreach (var kv in dict) mapped[kv.Key] = mapper(kv.Value);
      return new GCFreeHashMap<K, V1>(mapped);
    }
  }
}
