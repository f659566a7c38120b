using System;

namespace com.beltelor.LORVARELLib.validations {
  /// <summary>Marks a serialized list that must hold at least one element.</summary>
  [AttributeUsage(AttributeTargets.Field)]
  public sealed class NonEmptyAttribute : Attribute {}
}
