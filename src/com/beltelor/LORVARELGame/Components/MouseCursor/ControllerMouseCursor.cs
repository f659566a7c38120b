namespace com.beltelor.LORVARELGame.Components.MouseCursor {
  /// <summary>A cursor moved with a game controller.</summary>
  public class ControllerMouseCursor {
    /// <summary>Its settings, as the scene gives them.</summary>
    public sealed class Init {}
  }
}
