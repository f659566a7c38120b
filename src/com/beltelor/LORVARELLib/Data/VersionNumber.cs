/*
 * Plain value structs: a three-part version rendered with a chosen separator, and a duration kept
 * in whole milliseconds.
 */
namespace com.beltelor.LORVARELLib.Data {
  public struct VersionNumber {
    public readonly int major, minor, bugfix;
    public readonly char separator;

    public VersionNumber(int major, int minor, int bugfix, char separator = '.') {
      this.major = major;
      this.minor = minor;
      this.bugfix = bugfix;
      this.separator = separator;
    }

    public VersionNumber withSeparator(char s) { return new VersionNumber(major, minor, bugfix, s); }

    /// <summary>
    /// For example, 1, 4 and 10 with '-' give "1-4-10".
    /// </summary>
    public string asString { get { return string.Join(separator.ToString(), major, minor, bugfix); } }

    public override string ToString() { return "VersionNumber(" + asString + ")"; }
  }

  public struct Duration {
    public readonly int millis;
    public Duration(int millis) { this.millis = millis; }
    /// <summary>
    /// Uses float division, so 1500 ms gives 1.5.
    /// </summary>
    public float seconds { get { return millis / 1000f; } }
    public override string ToString() { return "Duration(" + millis + "ms)"; }
  }
}
