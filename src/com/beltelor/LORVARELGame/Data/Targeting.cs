/*
 * Gender and years-of-age values that AdTargetingData carries as options.
 */
namespace com.beltelor.LORVARELGame.Data {
  public enum Gender { Male, Female }

  public struct Age {
    public readonly int years;
    public Age(int years) { this.years = years; }
  }
}
