/*
 * Java enum bindings: Enum keeps the Java object, and EnumBuilder holds a Java class handle and
 * turns a named static field into A through create.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Android.Bindings.java.lang {
  public abstract class Enum {
    public readonly AndroidJavaObject java;
    protected Enum(AndroidJavaObject java) { this.java = java; }
  }

  /// <summary>Reads each value of a Java enum class once.</summary>
  public sealed class EnumBuilder<A> {
    readonly AndroidJavaClass klass;
    readonly Fn<AndroidJavaObject, A> create;

    public EnumBuilder(string javaClass, Fn<AndroidJavaObject, A> create) {
      klass = new AndroidJavaClass(javaClass);
      this.create = create;
    }

    /// <summary>
    /// Reads the static field by name on every call and passes it to create; nothing is cached
    /// between calls.
    /// </summary>
    public A a(string name) { return create(klass.GetStatic<AndroidJavaObject>(name)); }
  }

  public static class EnumBuilder {
    public static EnumBuilder<A> a<A>(string javaClass, Fn<AndroidJavaObject, A> create) {
      return new EnumBuilder<A>(javaClass, create);
    }
  }
}
