// Stand-in for the AdvancedInspector editor asset: its attributes and help items.
using System;

namespace AdvancedInspector {
  public sealed class AdvancedInspectorAttribute : Attribute {
    public AdvancedInspectorAttribute(bool showScript) {}
  }

  public sealed class InspectAttribute : Attribute {}

  public sealed class HelpAttribute : Attribute {
    public HelpAttribute(string memberName) {}
  }

  public sealed class RangeValueAttribute : Attribute {
    public RangeValueAttribute(float min, float max) {}
  }

  public enum HelpType { None, Warning, Error }

  public class HelpItem {
    public HelpType Type { get; }

    public HelpItem(HelpType type, string message) {
      Type = type;
    }
  }
}
