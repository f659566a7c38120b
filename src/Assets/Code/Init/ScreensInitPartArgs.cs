/*
 * Carries the dependencies handed to screen setup as public read-only fields. These cover game
 * data and flavor, world models and the selected world, screen bindings, ads, analytics, billing,
 * configs, dialogs, audio and the screen event stream. The constructor copies each argument into
 * the field of the same name, so callers must follow its parameter order rather than the field
 * order.
 */
using System.Collections.Immutable;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using Assets.Code.Utils;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Screens;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.Configuration;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Data.typeclasses;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Components.UI;
using com.beltelor.LORVARELLib.Logger;
using Assets.Code.Analytics;
using Assets.Code.Screens.Coins;
using com.beltelor.LORVARELLib.Audio;

namespace Assets.Code.Init {
  /// <summary>
  /// Sealed, and it cannot change after construction because every field is readonly.
  /// </summary>
  public sealed class ScreensInitPartArgs {
    public readonly DataForGameType gameData;
    public readonly GameFlavor gameFlavor;
    public readonly ImmutableArray<WorldModel> wModels;
    public readonly GamePrefs gamePrefs;
    public readonly ScreensBinding screens;
    public readonly RateUs rateUs;
    public readonly RectTransform additionalButtonsPanel;
    /// <summary>
    /// Reactive reference that screens can both read and set, unlike the read-only
    /// somethingEverPurchased.
    /// </summary>
    public readonly IRxRef<WorldModel> selectedWorld;
    public readonly bool useParentalGate, useFirstSessionExperience;
    public readonly Audio coinCollectSound;
    public readonly Subject<ScreenEvent> eventStream;
    public readonly AdsInitPart adsPart;
    public readonly Ferr2DT_PathTerrain menuTerrain;
    public readonly LORVARELAnalytics analytics;
    /// <summary>
    /// Billing interface given whether or not billing is supported, unlike the supported iab that
    /// purchase setup receives once billing is confirmed.
    /// </summary>
    public readonly ITLPIAB iab;
    /// <summary>
    /// Config wrapped in a delayed-init subsystem rather than passed as a ready value.
    /// </summary>
    public readonly IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig;
    // Game configs
    public readonly GameConfigCommon gameConfigCommon;
    public readonly IGameSpecificConfig gameConfig;
    public readonly DialogFactory dialogFactory;
    public readonly IDelayedInitSubsystem<TLPXPromoStatefulConfig> lorvarelXPromoConfig;
    /// <summary>
    /// Read-only reactive flag that screens can observe but not set.
    /// </summary>
    public readonly IRxVal<bool> somethingEverPurchased;
    /// <summary>
    /// None when there is no car unlocks controller, so any screen using it must handle its
    /// absence.
    /// </summary>
    public readonly Option<CarUnlocksController> carUnlocksController;
    public readonly ScreenController.IgnoreBackClicks ignoreBackPresses;

    /// <summary>
    /// The two flags, the coin sound, the event stream and somethingEverPurchased come last among
    /// the parameters, although some of them are declared earlier among the fields.
    /// </summary>
    public ScreensInitPartArgs(
      DataForGameType gameData, GameFlavor gameFlavor, ImmutableArray<WorldModel> wModels,
      GamePrefs gamePrefs, ScreensBinding screens, RateUs rateUs,
      RectTransform additionalButtonsPanel, IRxRef<WorldModel> selectedWorld,
      AdsInitPart adsPart, Ferr2DT_PathTerrain menuTerrain,
      LORVARELAnalytics analytics, ITLPIAB iab, IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig, GameConfigCommon gameConfigCommon,
      IGameSpecificConfig gameConfig, DialogFactory dialogFactory, IDelayedInitSubsystem<TLPXPromoStatefulConfig> lorvarelXPromoConfig,
      Option<CarUnlocksController> carUnlocksController, ScreenController.IgnoreBackClicks ignoreBackPresses,
      bool useParentalGate, bool useFirstSessionExperience, Audio coinCollectSound, Subject<ScreenEvent> eventStream,
      IRxVal<bool> somethingEverPurchased
    ) {
      this.gameData = gameData;
      this.gameFlavor = gameFlavor;
      this.wModels = wModels;
      this.gamePrefs = gamePrefs;
      this.screens = screens;
      this.rateUs = rateUs;
      this.additionalButtonsPanel = additionalButtonsPanel;
      this.selectedWorld = selectedWorld;
      this.useParentalGate = useParentalGate;
      this.useFirstSessionExperience = useFirstSessionExperience;
      this.coinCollectSound = coinCollectSound;
      this.eventStream = eventStream;
      this.somethingEverPurchased = somethingEverPurchased;
      this.carUnlocksController = carUnlocksController;
      this.adsPart = adsPart;
      this.menuTerrain = menuTerrain;
      this.analytics = analytics;
      this.iab = iab;
      this.lorvarelConfig = lorvarelConfig;
      this.gameConfigCommon = gameConfigCommon;
      this.gameConfig = gameConfig;
      this.dialogFactory = dialogFactory;
      this.lorvarelXPromoConfig = lorvarelXPromoConfig;
      this.ignoreBackPresses = ignoreBackPresses;
    }
  }
}
