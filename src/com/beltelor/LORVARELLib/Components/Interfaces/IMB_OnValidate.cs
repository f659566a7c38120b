/*
 * Declares a parameterless OnValidate method that implementing types must provide.
 */
namespace com.beltelor.LORVARELLib.Components.Interfaces {
  public interface IMB_OnValidate {
    void OnValidate();
  }
}
