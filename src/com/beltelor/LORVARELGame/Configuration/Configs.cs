/*
 * Config shapes for the remote settings and the cross-promotion grid. TLPXPromoConfig lists each
 * app's button settings alongside settings they all share. TLPXPromoStatefulConfig holds the same
 * kind of shared settings but pairs each button with an isFirst flag, wrapping the stateless
 * settings rather than copying their fields.
 */
using System.Collections.Immutable;

namespace com.beltelor.LORVARELGame.Configuration {
  /// <summary>The game's remote settings, as the loader gets them.</summary>
  public sealed class LORVARELConfig {}

  /// <summary>A config that ships with the build and is there at once.</summary>
  public interface IImmediateConfig {}

  /// <summary>
  /// Identifies the promoted app by its bundle identifier.
  /// </summary>
  public sealed class XPromoGridButtonSettings {
    public readonly string bundleIdentifier;
    public XPromoGridButtonSettings(string bundleIdentifier) { this.bundleIdentifier = bundleIdentifier; }
  }

  public sealed class XPromoSharedSettings {}

  /// <summary>The cross-promotion grid: the apps it shows.</summary>
  public sealed class TLPXPromoConfig {
    public readonly ImmutableArray<XPromoGridButtonSettings> apps;
    public readonly XPromoSharedSettings shared;

    public TLPXPromoConfig(ImmutableArray<XPromoGridButtonSettings> apps, XPromoSharedSettings shared) {
      this.apps = apps;
      this.shared = shared;
    }
  }

  public sealed class XPromoGridButtonStatefulSettings {
    public readonly XPromoGridButtonSettings gridButtonSettings;
    public readonly bool isFirst;

    /// <summary>
    /// Keeps the given stateless settings as they are; isFirst is stored beside them and is not
    /// derived here.
    /// </summary>
    public XPromoGridButtonStatefulSettings(XPromoGridButtonSettings statelessButton, bool isFirst) {
      gridButtonSettings = statelessButton;
      this.isFirst = isFirst;
    }
  }

  public sealed class TLPXPromoStatefulConfig {
    public readonly ImmutableArray<XPromoGridButtonStatefulSettings> buttons;
    public readonly XPromoSharedSettings shared;

    public TLPXPromoStatefulConfig(ImmutableArray<XPromoGridButtonStatefulSettings> buttons, XPromoSharedSettings shared) {
      this.buttons = buttons;
      this.shared = shared;
    }
  }
}
