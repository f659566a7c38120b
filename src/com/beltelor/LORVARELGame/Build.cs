namespace com.beltelor.LORVARELGame {
  /// <summary>The build's compile-time defines, as values.</summary>
  public static class Defines {
    public static bool UNITY_AMAZON_REGULAR = false;
    public static bool ALL_CONTENT_UNLOCKED = false;
  }

  /// <summary>The optional parts this build includes.</summary>
  public static class Parts {
    public static bool sweet_pricing = true;
    public static bool tlpgame_ads = true;
  }

  /// <summary>What the build writes about itself.</summary>
  public static class GeneratedBuildInfo {
    public static string bundleIdentifier = "com.beltelor.kidsracing";
  }
}
