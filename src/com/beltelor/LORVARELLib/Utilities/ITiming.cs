namespace com.beltelor.LORVARELLib.Utilities {
  /// <summary>Measures how long the game's start-up parts take.</summary>
  public interface ITiming {}

  /// <summary>Measures nothing.</summary>
  public sealed class NoOpTiming : ITiming {
    public static readonly ITiming instance = new NoOpTiming();
    NoOpTiming() {}
  }
}
