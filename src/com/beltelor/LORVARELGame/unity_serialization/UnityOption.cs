using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame.unity_serialization {
  /// <summary>An Option the engine can serialize: a flag and a value.</summary>
  public class UnityOption<A> {
    [SerializeField] bool _isSome;
    [SerializeField] A _value;

    public UnityOption() {}

    public UnityOption(Option<A> value) {
      _isSome = value.isSome;
      _value = value.getOrElse(default(A));
    }

    public static implicit operator Option<A>(UnityOption<A> o) {
      return o != null && o._isSome ? o._value.some() : Option<A>.None;
    }
  }
}
