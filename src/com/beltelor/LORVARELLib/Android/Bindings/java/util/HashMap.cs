/*
 * Wraps a new Java HashMap; put forwards each key and value to the Java put method.
 */
using UnityEngine;

namespace com.beltelor.LORVARELLib.Android.Bindings.java.util {
  public sealed class HashMap {
    public readonly AndroidJavaObject java = new AndroidJavaObject("java.util.HashMap");
    public void put(object key, object value) { java.Call<AndroidJavaObject>("put", key, value); }
  }
}
