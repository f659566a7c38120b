/*
 * Wires the game's startup. MainControllerCommon builds world and car models from the flavor's
 * data, and each flavor's static init then builds the screens args, its own ScreensInitPart and a
 * purchases part, in that order, because the purchases args read the screens part's
 * ScreenController. The args classes carry the scene objects and subsystems down to those parts.
 * Helper parts keep a saved "ever purchased" flag, start the ads at a chosen level load, and
 * answer editor rewarded videos with a dialog. Each init coroutine does all its work in one step
 * and then ends.
 */
using System.Collections;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Configuration;
using Assets.Code.Currency;
using Assets.Code.Daily;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Lottery;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;

namespace Assets.Code.Init {
  /// <summary>
  /// These are the stage names whose start and finish Main logs through StageReporting.
  /// </summary>
  public enum InitStageName { InitLORVARELGame, ModelsInit, LORVARELAdsInit }

  /// <summary>Whether the player ever bought anything; once true, it stays true.</summary>
  public sealed class ModelsInitPart {
    public readonly IRxVal<bool> somethingEverPurchased;

    public ModelsInitPart(
      DataForGameType gameData, ITLPIAB iab, IRxVal<bool> additionalSomethingEverPurchased, LORVARELAnalytics analytics,
      ITiming timing, LazyVal<Option<Variant>> variant
    ) {
      // The flag is stored as a player preference with save set to true, so it keeps its value
      // from one run to the next.
      var ever = PrefVal.player.boolean("something-ever-purchased", defaultValue: false, save: true).toRxRef();
      // Only true values are copied, so a later false from the other source never clears the flag.
      additionalSomethingEverPurchased.subscribe(b => { if (b) ever.value = true; });
      somethingEverPurchased = ever;
    }
  }

  /// <summary>The ads, once up; they start at the configured level load unless they started at load.</summary>
  public sealed class AdsInitPart {
    readonly IDelayedInitSubsystem<LORVARELAds> subsystem;
    readonly int initAtLevelLoad;
    /// <summary>
    /// The value starts as none and becomes some when the subsystem's future completes, whether
    /// this part or something else called tryInit.
    /// </summary>
    readonly IRxRef<Option<LORVARELAds>> _ads = RxRef.a(F.none<LORVARELAds>());
    int levelLoads;

    public AdsInitPart(IDelayedInitSubsystem<LORVARELAds> subsystem, GameConfigCommon config) {
      this.subsystem = subsystem;
      initAtLevelLoad = config.init.initLORVARELAdsAtNthLevelLoad;
      subsystem.future.onComplete(a => _ads.value = a.some());
    }

    public IRxVal<Option<LORVARELAds>> ads { get { return _ads; } }

    /// <summary>
    /// The check uses equality: with initAtLevelLoad 3, loads 1 and 2 do nothing, load 3 calls
    /// tryInit, and loads 4 and later do nothing; with 0, nothing ever happens here.
    /// </summary>
    public void levelLoaded() {
      levelLoads++;
      if (initAtLevelLoad != 0 && levelLoads == initAtLevelLoad) subsystem.tryInit();
    }
  }

  /// <summary>In the editor a rewarded video is a dialog, answered watched or not.</summary>
  public sealed class GameEditorLORVARELAds : LORVARELAds {
    readonly DialogFactory dialogFactory;

    public GameEditorLORVARELAds(DialogFactory dialogFactory) : base(new AdTargetingData()) { this.dialogFactory = dialogFactory; }

    public override Option<RewardedVideo> showRewarded(string placement) {
      // The dialog's text includes the placement, and its two buttons are "Watched" and "Skipped".
      return new RewardedVideo(ModalDialog.ask($"Editor rewarded video at {placement}", "Watched", "Skipped", dialogFactory.pool)).some();
    }
  }

  public sealed class MainControllerCommonArgs {
    public readonly DataForGameType gameData;
    public readonly Ferr2DT_PathTerrain menuTerrain;
    public readonly Camera canvasCamera;
    public readonly ControllerMouseCursor.Init controllerMouseCursor;
    public readonly IRxRef<bool> cmcInScreens;
    public readonly DataCollectionAllowed dataCollectionAllowed;

    public MainControllerCommonArgs(
      StageReporting<InitStageName> stageReporting, DataForGameType gameData, Transform background,
      Ferr2DT_PathTerrain menuTerrain, AudioSource backgroundAudio, ModelsInitPart models, Camera canvasCamera,
      ControllerMouseCursor.Init controllerMouseCursor, IRxRef<bool> cmcInScreens, DataCollectionAllowed dataCollectionAllowed,
      Transform gyroBackgroundParent
    ) {
      this.gameData = gameData;
      this.menuTerrain = menuTerrain;
      this.canvasCamera = canvasCamera;
      this.controllerMouseCursor = controllerMouseCursor;
      this.cmcInScreens = cmcInScreens;
      this.dataCollectionAllowed = dataCollectionAllowed;
    }
  }

  public sealed class MainControllerInitArgs {
    public readonly Transform screens;
    public readonly ITLPIAB iab;
    public readonly RateUs rateUs;
    public readonly RectTransform additionalButtonsPanel;
    public readonly IRxVal<bool> unlockedAll, somethingEverPurchased;
    public readonly LORVARELAnalytics analytics;
    public readonly IDelayedInitSubsystem<LORVARELAds> ads;
    public readonly IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig;
    public readonly GameConfigCommon gameConfigCommon;
    public readonly DialogFactory dialogFactory;
    public readonly Future<Unit> noAdsDisabled;
    public readonly IDelayedInitSubsystem<TLPXPromoStatefulConfig> lorvarelXPromoConfig;
    public readonly com.beltelor.LORVARELLib.Audio.Audio coinCollectSound;
    public readonly Subject<ScreenEvent> eventStream;
    public readonly MainControllerCommonArgs common;
    public readonly SweetPricingInit sweetPricing;
    public readonly ScreenController.IgnoreBackClicks ignoreBackClicks;

    public MainControllerInitArgs(
      Transform screens, ITLPIAB iab, RateUs rateUs, RectTransform additionalButtonsPanel,
      RectTransform offerwallButtonPositions, IRxVal<bool> unlockedAll, LORVARELAnalytics analytics,
      IDelayedInitSubsystem<LORVARELAds> ads, IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig,
      GameConfigCommon gameConfigCommon, DialogFactory dialogFactory, Future<Unit> noAdsDisabled,
      IDelayedInitSubsystem<TLPXPromoStatefulConfig> lorvarelXPromoConfig, com.beltelor.LORVARELLib.Audio.Audio coinCollectSound,
      Subject<ScreenEvent> eventStream, MainControllerCommonArgs common, SweetPricingInit sweetPricing,
      IRxVal<bool> somethingEverPurchased, ScreenController.IgnoreBackClicks ignoreBackClicks
    ) {
      this.screens = screens;
      this.iab = iab;
      this.rateUs = rateUs;
      this.additionalButtonsPanel = additionalButtonsPanel;
      this.unlockedAll = unlockedAll;
      this.analytics = analytics;
      this.ads = ads;
      this.lorvarelConfig = lorvarelConfig;
      this.gameConfigCommon = gameConfigCommon;
      this.dialogFactory = dialogFactory;
      this.noAdsDisabled = noAdsDisabled;
      this.lorvarelXPromoConfig = lorvarelXPromoConfig;
      this.coinCollectSound = coinCollectSound;
      this.eventStream = eventStream;
      this.common = common;
      this.sweetPricing = sweetPricing;
      this.somethingEverPurchased = somethingEverPurchased;
      this.ignoreBackClicks = ignoreBackClicks;
    }
  }

  /// <summary>What every flavor's main controller makes: the world and car models, the shared screens and the parts' args.</summary>
  sealed class MainControllerCommon {
    readonly MainControllerInitArgs args;
    public readonly ImmutableArray<WorldModel> wModels;
    public readonly ImmutableArray<CarsSkinModel> cModels;
    public readonly IRxRef<WorldModel> selectedWorld;
    public readonly GamePrefs gamePrefs = new GamePrefs();

    /// <summary>
    /// wModels follows the world order, and cModels flattens every world's car skin models in world
    /// order and then car order. The first world starts out selected, so gameData needs at least
    /// one world; each flavor shown supplies two or three.
    /// </summary>
    public MainControllerCommon(MainControllerInitArgs args) {
      this.args = args;
      wModels = args.common.gameData.worlds.Select(w => new WorldModel(w, args.unlockedAll)).ToImmutableArray();
      cModels = wModels.SelectMany(w => w.carsSkinModels).ToImmutableArray();
      selectedWorld = RxRef.a(wModels[0]);
    }

    public Transform root { get { return args.screens; } }
    public int levels { get { return args.common.gameData.levels; } }
    public Subject<ScreenEvent> eventStream { get { return args.eventStream; } }

    /// <summary>
    /// Each call creates a new screens binding and a new AdsInitPart; each flavor's init calls this
    /// once.
    /// </summary>
    public ScreensInitPartArgs screensArgs(
      IGameSpecificConfig gameConfig, GameFlavor flavor, LevelSelectScreen.Init levelSelect,
      LevelFinishedScreen.Init levelFinished, Option<CarUnlocksController> carUnlocks
    ) {
      var screens = new ScreensBinding(root, wModels, new CarSelectScreen.Init(root, selectedWorld, carUnlocks), levelSelect, levelFinished);
      // The start screen's no-ads button is hidden once noAdsDisabled completes.
      args.noAdsDisabled.onComplete(_ => screens.start.noAds.gameObject.SetActive(false));
      var c = args.gameConfigCommon;
      return new ScreensInitPartArgs(
        args.common.gameData, flavor, wModels, gamePrefs, screens, args.rateUs, args.additionalButtonsPanel, selectedWorld,
        new AdsInitPart(args.ads, c), args.common.menuTerrain, args.analytics, args.iab, args.lorvarelConfig, c, gameConfig,
        args.dialogFactory, args.lorvarelXPromoConfig, carUnlocks, args.ignoreBackClicks, c.useParentalGate,
        c.useFirstSessionExperience, args.coinCollectSound, args.eventStream, args.somethingEverPurchased
      );
    }

    /// <summary>
    /// Each flavor calls this before purchasesArgs, which reads part.sc.
    /// </summary>
    public void init(ScreensInitPart part) {
      var c = args.common;
      part.init(c.canvasCamera, c.controllerMouseCursor, c.cmcInScreens, c.dataCollectionAllowed);
    }

    public PurchasesInitPartArgs purchasesArgs(ScreensInitPartArgs screensArgs, ScreensInitPart part) {
      return new PurchasesInitPartArgs(screensArgs, part.sc, args.sweetPricing, cModels);
    }
  }

  public static class MainControllerFKRs {
    public static IEnumerator init(MainControllerInitArgs args, FKRsGameConfig config, DataForGameTypeFKR data) {
      var c = new MainControllerCommon(args);
      // One coins model is shared by the state, the daily rewards and the purchases part, so all
      // of them work with the same GameCoinsModel instance.
      var coins = new GameCoinsModel();
      var state = new FKRsStateModel(coins, new GameFreeBoxesModel(), new DailyRewardsModel(coins, config.coins.dailyRewardCoins));
      var sArgs = c.screensArgs(
        config, GameFlavor.FKRs, new LevelSelectScreen.Init(c.root, c.levels),
        new LevelFinishedScreenWithCoins.Init(c.root, state, c.selectedWorld, config.coins.levelBoxCoins),
        new CarUnlocksController(c.cModels, config).some()
      );
      var coinsView = GameCoinsView.create(c.root);
      // The buy-coins screen is told how many coin packs there are, which is 3 for this data.
      var buyCoins = new BuyCoinsScreen.Init(c.root, data.currencyModule.buyCoins.Length, args.coinCollectSound);
      Promise<IRxVal<bool>> inBuyScreen = null;
      // The promise is captured and given to ScreensInitPartFKR; once it completes with a reactive
      // flag, the coins view's buy button is hidden while the flag is true and shown while it is
      // false.
      Future<IRxVal<bool>>.async(p => inBuyScreen = p)
        .onComplete(rx => rx.subscribe(inShop => coinsView.buyButton.gameObject.SetActive(!inShop)));
      var part = new ScreensInitPartFKR(
        sArgs, data, config, state, coinsView, new LotteryScreen.Init(c.root, state, c.selectedWorld, config.coins.lottery),
        buyCoins, new BuyBoxScreen.Init(c.root, c.eventStream, config.coins.lottery.boxPrice, state.gameFreeBoxes),
        new DailyRewards.Init(c.root, state.dailyRewardsModel, c.eventStream), inBuyScreen, new BuyBoxButton.Init(c.root)
      );
      c.init(part);
      // The coin packs are wrapped for sweet pricing in the same order as buyCoins, so the indexes
      // line up with the buy screen.
      new PurchasesInitPartFKRs(
        c.purchasesArgs(sArgs, part), config, coins, coinsView, buyCoins,
        data.currencyModule.buyCoins.Select(i => new SweetPricingIAPWithAmountAndExtraAmount(i)).ToImmutableArray()
      ).init();
      yield break;
    }
  }

  public static class MainControllerAdvanced {
    public static IEnumerator init(MainControllerInitArgs args, AdvancedMotoGameConfig config, DataForGameTypeAdvanced data) {
      var c = new MainControllerCommon(args);
      // This flavor has no car unlocks, and its level select also receives the event stream.
      var sArgs = c.screensArgs(
        config, GameFlavor.Advanced, new LevelSelectScreenAdvanced.Init(c.root, c.levels, c.eventStream),
        new LevelFinishedScreen.Init(c.root), F.none<CarUnlocksController>()
      );
      var part = new ScreensInitPartAdvanced(sArgs, data, config, args.sweetPricing);
      c.init(part);
      new PurchasesInitPart(c.purchasesArgs(sArgs, part)).init();
      yield break;
    }
  }

  public static class MainControllerPony {
    public static IEnumerator init(MainControllerInitArgs args, DataForGameTypePony data) {
      var c = new MainControllerCommon(args);
      var sArgs = c.screensArgs(
        null, GameFlavor.MyLittlePony, new LevelSelectScreen.Init(c.root, c.levels), new LevelFinishedScreen.Init(c.root),
        F.none<CarUnlocksController>()
      );
      var part = new ScreensInitPartPony(sArgs, new PonyCustomizeScreen.Init(c.root, c.cModels));
      c.init(part);
      // The purchases part also receives the screens part.
      new PurchasesInitPartPony(c.purchasesArgs(sArgs, part), part).init();
      yield break;
    }
  }
}
