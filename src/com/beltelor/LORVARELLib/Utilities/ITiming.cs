namespace com.beltelor.LORVARELLib.Utilities {
  /// <summary>Measures how long the game's start-up parts take; nothing here measures yet.</summary>
  public interface ITiming {}

  public sealed class NoOpTiming : ITiming {
    public static readonly ITiming instance = new NoOpTiming();
    NoOpTiming() {}
  }
}
