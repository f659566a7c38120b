using AdvancedInspector;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Components.Validation {
  public static class FieldValidations {
    /// <summary>An error when the text is past maxLength, or empty while required; else None.</summary>
    public static HelpItem strHelp(Fn<string> getter, int maxLength, bool required = true) {
      var s = getter() ?? "";
      if (s.Length > maxLength) return new HelpItem(HelpType.Error, $"Too long: {s.Length}/{maxLength}");
      if (required && s.Trim().Length == 0) return new HelpItem(HelpType.Error, "Can't be empty");
      return new HelpItem(HelpType.None, $"{s.Length}/{maxLength}");
    }
  }
}
