/*
 * Delegate types for functions of zero to two arguments and for a one-argument action, plus Unit
 * as a value carrying nothing.
 */
namespace com.beltelor.LORVARELLib.Functional {
  public delegate R Fn<out R>();
  public delegate R Fn<in A, out R>(A a);
  public delegate R Fn<in A, in B, out R>(A a, B b);
  public delegate void Act<in A>(A a);

  public struct Unit {
    public static readonly Unit instance = new Unit();
    public override string ToString() { return "()"; }
  }
}
