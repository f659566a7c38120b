namespace com.beltelor.LORVARELGame.TLPIAB {
  /// <summary>What billing is set up with.</summary>
  public class IabInitData {}

  /// <summary>Leaves billing off.</summary>
  public sealed class DoNotInitializeInitData : IabInitData {
    public static readonly DoNotInitializeInitData instance = new DoNotInitializeInitData();
    DoNotInitializeInitData() {}
  }
}
