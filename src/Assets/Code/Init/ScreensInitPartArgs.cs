using System.Collections.Immutable;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using Code;
using Code.Services;
using Code.Screens.Forwarded;
using Assets.Code.Utils;
using Assets.Code.Configuration;
using Assets.Code.Configuration.versions;
using Assets.Code.Configuration.magic;
using Assets.Code.GameType;
using Assets.Code.Models.ImmutableData;
using Assets.Code.Models.Timing;
using Assets.Code.Screens;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Scroll;
using Assets.Code.Services.FakeTraffic;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.Configuration;
using Assets.Code.Screens.Coins.RateUsPopups;
using Assets.Code.Screens.Debug;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Services.rateUs;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration.PurchaseToRewards;
using com.beltelor.LORVARELGame.Init;
using Assets.Code.Screens.Popups;
using com.beltelor.LORVARELGame.scene;
using com.beltelor.LORVARELLib.Data.typeclasses;
using com.beltelor.LORVARELLib.PlatformDependent;
using com.beltelor.LORVARELLib.Unity;
using Code.Screens.ImmutableData;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Gui;
using com.beltelor.LORVARELLib.Time;
using UnityEngine.Advertisements;
using com.beltelor.LORVARELGame.gamePanel;
using com.beltelor.LORVARELLib.Components.UI;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive.xcross;
using com.beltelor.LORVARELLib.Time.xcross;
using Assets.Code.Analytics;
using Code.Screens.Coins.RateUsPopups;
using Assets.Code.Init.variants;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Map;
using Assets.Code.Screens.Time;
using com.beltelor.LORVARELLib.Audio;
using com.beltelor.LORVARELLib.Reactive.commandbus;

namespace Assets.Code.Init {
  /// <summary>
  /// Holds the arguments for screen setup. Fields are assigned once and never changed after
  /// construction.
  /// </summary>
  public sealed class ScreensInitPartArgs {
    public readonly DataForGameType gameData;
    public readonly GameFlavor gameFlavor;
    public readonly ImmutableArray<WorldModel> wModels;
    public readonly GamePrefs gamePrefs;
    public readonly ScreensBinding screens;
    public readonly RateUs rateUs;
    public readonly RectTransform additionalButtonsPanel;
    public readonly IRxRef<WorldModel> selectedWorld;
    public readonly bool useParentalGate, useFirstSessionExperience;
    public readonly Audio coinCollectSound;
    public readonly Subject<ScreenEvent> eventStream;
    public readonly AdsInitPart adsPart;
    public readonly Ferr2DT_PathTerrain menuTerrain;
    public readonly LORVARELAnalytics analytics;
    public readonly ITLPIAB iab;
    public readonly IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig;
    // Game configs
    public readonly GameConfigCommon gameConfigCommon;
    public readonly IGameSpecificConfig gameConfig;
    public readonly DialogFactory dialogFactory;
    public readonly IDelayedInitSubsystem<TLPXPromoStatefulConfig> lorvarelXPromoConfig;
    public readonly IRxVal<bool> somethingEverPurchased;
    /// <summary>
    /// This is None in variants without car unlock timers.
    /// </summary>
    public readonly Option<CarUnlocksController> carUnlocksController;
    /// <summary>
    /// Passed on to screen setup, which can use it to ignore back presses.
    /// </summary>
    public readonly ScreenController.IgnoreBackClicks ignoreBackPresses;

    /// <summary>
    /// The parameter order differs from the field order. Several parameters share a type (the two
    /// bool flags, the two delayed config subsystems), so swapped arguments at a call site still
    /// compile.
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
