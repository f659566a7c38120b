/*
 * Runs game startup as a Unity coroutine that builds runtime services stage by stage and then
 * hands them to a flavor-specific main controller. init reports each stage through stageReporting
 * and yields one frame after starting the first two stages. Along the way it creates the pricing
 * service, the LORVARELGame instance (through initLORVARELGame, fed every SKU of the game's IAPs),
 * the cross-promo config, reactive purchase flags, the models, a dialog factory and the ads.
 * Everything is packed into MainControllerInitArgs, and the coroutine finally yields the init
 * enumerator picked by FKRsGeneratedBuildInfo.flavor. Debug console entries are added through
 * onShow handlers, both in init and in registerToDConsole.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Immutable;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.TLPIAB;
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Platform;
using UnityEngine;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using com.beltelor.LORVARELGame.Analytics;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using com.beltelor.LORVARELGame;
using Assets.Code.Init;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Components.DebugConsole.ToggleControls;
using com.beltelor.LORVARELLib.Logger;

namespace Assets.Code.Init {
  public static class InitializationController {
    /// <summary>
    /// The caller must run this through Unity's coroutine machinery, because the last step yields
    /// the main controller's own enumerator. Startup is only finished once that nested coroutine
    /// ends.
    /// </summary>
    public static IEnumerator init(
      StageReporting<InitStageName> stageReporting,
      Main main,
      LORVARELGameLoader.IParseConfigsStageResult<GameConfigCommon, IImmediateConfig> parseConfigsStage,
      LORVARELAnalytics analytics, LORVARELAnalyticsSettings analyticsSettings,
      ITiming timing, ILog log,
      Camera canvasCamera, ControllerMouseCursor.Init controllerMouseCursor, IRxRef<bool> cmcInScreens,
      Option<Age> playerAge, Option<Gender> gender,
      DataCollectionAllowed dataCollectionAllowed,
      ScreenController.IgnoreBackClicks ignoreBackClicks
    ) {
      var gameData = main.gameData;
      var packageManager = PlatformPackageManager.packageManager;

      // Basic stuff
      stageReporting.start(InitStageName.InitLORVARELGame);
      // Lets one frame pass between starting the stage report and doing the stage's work.
      yield return null;

      // Both options start as None, so no app key or store id is passed in from here. How
      // SweetPricingInit handles that is decided inside it.
      var sweetPricingAppKeyOpt = Option<AppKey>.None;
      var sweetPricingStoreIdOpt = Option<StoreId>.None;
      // The factory always sends device_model. It adds country once for each result in
      // deviceGeocoding, so with no geocode result only the device model is sent.
      var sweetPricing = SweetPricingInit.create(log, sweetPricingAppKeyOpt, sweetPricingStoreIdOpt, (_log, key) => {
        var keyValues =
          new Dictionary<string, string> {
            { "device_model", SystemInfo.deviceModel }
          };
        foreach (var geocodeResult in parseConfigsStage.deviceGeocoding)
          keyValues.Add("country", geocodeResult.countryCode);
        return SweetPricing.create(_log, key, keyValues);
      });

      // collect ALL skus from all IAPs.
      var skus = gameData.allIAPs().SelectMany(
        unvalidatedIap => unvalidatedIap.iap.allSkusForCurrentPlatform, (unvalidatedIap, a) => a.sku
      ).ToImmutableArray();

      // lorvarel config
      var lorvarelConfig = parseConfigsStage.lorvarelCfgSubsystem;
      // The SKU list flattens every current-platform SKU of every IAP and keeps duplicates. For
      // example, two IAPs with two and one SKUs give a three-element array. The config is passed
      // as a future, so the game is built before that config has resolved.
      var tlpgame = initLORVARELGame(
        lorvarelConfig.future, analytics, analyticsSettings, timing, skus
      );

      // tlpxpromo
      var firstXPromoInit = PrefVal.player.boolean("firstXPromoLoad", defaultValue: true, save: true);
      // Each stateless app is turned into a stateful button whose isFirst comes from the saved
      // firstXPromoLoad pref. Apps whose bundle identifier is already installed on the device are
      // filtered out of the grid.
      var lorvarelXPromoConfig = 
        parseConfigsStage.lorvarelXPromoCfgSubsystem.map(
          "TLPXPromoStateful", statelessConfig =>
            new TLPXPromoStatefulConfig(
              statelessConfig.apps.Select(statelessButtonSettings =>
                new XPromoGridButtonStatefulSettings(statelessButtonSettings, isFirst: firstXPromoInit.value)
              ).Where(
                buttonSettings => !packageManager.hasAppInstalled(buttonSettings.gridButtonSettings.bundleIdentifier)
              ).ToImmutableArray(), statelessConfig.shared
            ).some()
        );
      // Once the cross-promo config completes, the saved flag is set to false, so buttons created
      // on later launches get isFirst false.
      lorvarelXPromoConfig.future.onComplete(_ => firstXPromoInit.value = false);

      initChartboost();

      stageReporting.finish(InitStageName.InitLORVARELGame);
      
      // Model init
      stageReporting.start(InitStageName.ModelsInit);
      {
        yield return null;

        // With ALL_CONTENT_UNLOCKED defined, this is a constant true. Otherwise it is the saved
        // purchased-all player pref, defaulting to false.
        IRxRef<bool> purchasedAll =
          !Defines.ALL_CONTENT_UNLOCKED
            ? PrefVal.player.boolean("purchased-all", defaultValue: false, save: true).toRxRef()
            : RxRef.a(true);

        var fullGamePurchased =
          tlpgame.iab.purchaseState(gameData.gameIAPs.fullGame);
 
        // True while either the purchased-all pref or the full-game IAP's purchase state is true.
        var unlockedAll = RxVal.anyOf(
          SList4.create<IRxVal<bool>>(purchasedAll, fullGamePurchased)
        );

        // The sequence starts with unlockedAll, so an unlocked game always counts as something
        // ever purchased.
        IEnumerable<IRxVal<bool>> additionalSomethingEverPurchased = unlockedAll.Yield();

        // coins specific
        foreach (var fkr in F.opt(gameData as DataForGameTypeFKR)) {
          // F.opt of the cast is empty when gameData is not DataForGameTypeFKR, so the loop runs
          // zero times and only unlockedAll is checked. For FKR data, each coin pack's purchase
          // state is appended.
          additionalSomethingEverPurchased = additionalSomethingEverPurchased.Concat(
            fkr.currencyModule.buyCoins.Select(
              iap => tlpgame.iab.purchaseState(new SweetPricingIAP(iap))
            )
          );
        }

        // True if any source is true. For example, nothing unlocked but one coin pack bought still
        // gives true.
        var additionalSomethingEverPurchasedRx = RxVal.anyOf(additionalSomethingEverPurchased);
        var models = new ModelsInitPart(
          gameData, tlpgame.iab, additionalSomethingEverPurchasedRx, tlpgame.analytics,
          timing, sweetPricing.variant
        );

        // The handler is subscribed, so it runs on every console show. Toggling purchasedAll also
        // flips unlockedAll, which is derived from it.
        DConsole.instance.onShow += dc => {
          var register = dc.registrarFor(nameof(InitializationController));
          register.registerToggle("purchasedAll", purchasedAll);
          register.register("somethingEverPurchased", () => models.somethingEverPurchased);
        };

        // Also ads require dialog, and it needs to be general in nature.
        var dialogFactory = new DialogFactory(main.canvasForeground, main.gameData.gamePrefabs.dialogPrefab);

        // Adds the dialog test entries. The factory must exist first because those entries use its
        // pool.
        registerToDConsole(main, log, dialogFactory);

        stageReporting.finish(InitStageName.ModelsInit);

        // Init LORVARELAds
        stageReporting.start(InitStageName.LORVARELAdsInit);

        // In the editor a GameEditorLORVARELAds built on the dialog factory is supplied.
        // somethingEverPurchased is read once here as a plain value, so later purchases do not
        // update what the ads were given.
        var ads     = parseConfigsStage.initLORVARELAds(
          tlpgame, timing.some(), Application.isEditor.opt<LORVARELAds>(() => new GameEditorLORVARELAds(dialogFactory)), 
          new AdTargetingData(gender, playerAge),
          log, tlpgame.analytics, models.somethingEverPurchased.value
        );
        var gameConfigCommon = parseConfigsStage.immediateConfigs.gameCommon;
        var gameConfig = parseConfigsStage.immediateConfigs.game;

        // If we want to configure showing LORVARELAds at start - init them immediately.
        if (gameConfigCommon.init.initLORVARELAdsAtNthLevelLoad == 0) {
          // Only a configured value of 0 triggers tryInit here. Any other value leaves ad
          // initialization to later level loads.
          if (log.isDebug()) log.debug("Trying to init LORVARELAds at load");
          ads.tryInit();
        }

        stageReporting.finish(InitStageName.LORVARELAdsInit);
        // When ads are not part of the build, this is already completed with unit. Otherwise it
        // depends on the ads future and on that instance's suicided flag.
        var noAdsDisabled = !Parts.tlpgame_ads
          ? Future.successful(F.unit)
          : ads.future.flatMap(a => a.suicided.opt(F.unit).toFuture());
        // One shared subject through which screen events reach the main controller and whatever it
        // wires to them.
        var eventStream = new Subject<ScreenEvent>();

        var mainControllerInitArgs = new MainControllerInitArgs(
          main.screens, tlpgame.iab, main.rateUs, main.additionalButtonsPanel, main.offerwallButtonPositions,
          unlockedAll, tlpgame.analytics,
          ads, lorvarelConfig, gameConfigCommon,
          dialogFactory, noAdsDisabled,
          lorvarelXPromoConfig, main.coinCollectSound,
          eventStream,
          new MainControllerCommonArgs(
            stageReporting, gameData, main.background, main.menuTerrain,
            main.backgroundAudio, models, canvasCamera, controllerMouseCursor, cmcInScreens,
            dataCollectionAllowed,
            gyroBackgroundParent: main.gyroBackgroundParent
          ),
          sweetPricing,
          models.somethingEverPurchased,
          ignoreBackClicks
        );

        // The flavor picks both the controller and the concrete config and data types it casts to.
        // gameData and gameConfig must match the built flavor.
        switch (FKRsGeneratedBuildInfo.flavor) {
          case GameFlavor.Advanced:
            yield return MainControllerAdvanced.init(
              mainControllerInitArgs, 
              gameConfig.cast<IImmediateConfig>().to<AdvancedMotoGameConfig>(),
              main.gameData.cast<DataForGameType>().to<DataForGameTypeAdvanced>()
            );
            break;
          case GameFlavor.MyLittlePony:
            yield return MainControllerPony.init(
              mainControllerInitArgs,
              main.gameData.cast<DataForGameType>().to<DataForGameTypePony>()
            );
            break;
          default:
            yield return MainControllerFKRs.init(
              mainControllerInitArgs,
              gameConfig.cast<IImmediateConfig>().to<FKRsGameConfig>(),
              main.gameData.cast<DataForGameType>().to<DataForGameTypeFKR>()
            );
            break;
        }
      }
    }

    /// <summary>
    /// Groups the entries under the DialogFactory name, separate from the InitializationController
    /// group registered in init.
    /// </summary>
    static void registerToDConsole(Main main, ILog log, DialogFactory dialogFactory) {
      DConsole.instance.onShow += dc => {
        var register = dc.registrarFor(nameof(DialogFactory));

        register.register($"Show {nameof(RateUs)}",
          () => main.rateUs.show()
        );

        register.register("Short info dialog",
          () => dialogFactory.createShortInfo("Works fine!")
        );

        // Dialog chaining
        register.register("Chained dialog", () => {
          // The steps are declared in reverse because each Next button captures the step after it.
          // Step 4's text input is logged and then shown in step 5.
          Action<string> step5 = input => ModalDialog.run(
            $"Step 5\n\n{input}",
            new ModalDialog.ButtonData(
              "Close", ModalDialog.ButtonColor.GREEN
            ).thiz().t<ModalDialog.ButtonData>(),
            dialogFactory.pool, ModalDialog.BA_NoOp.instance
          );

          // Close buttons carry no action, so pressing one simply ends the chain at that step.
          Action step4 = () => ModalInputDialog.runInput(
            "Step 4", "Input things",
            F.these(
              new ModalInputDialog.ButtonData(
                "Close", ModalDialog.ButtonColor.ORANGE
              ),
              new ModalInputDialog.ButtonData(
                "Next", ModalDialog.ButtonColor.GREEN,
                input => new ModalDialog.BA_Code(() => {
                  log.debug($"Dialog input: {input}");
                  step5(input);
                })
              )
            ),
            dialogFactory.pool, ModalDialog.BA_NoOp.instance
          );

          Action step3 = () => ModalDialog.run(
            "Step 3",
            F.these(
              new ModalDialog.ButtonData(
                "Close", ModalDialog.ButtonColor.ORANGE
              ), new ModalDialog.ButtonData(
                "Next", ModalDialog.ButtonColor.GREEN,
                new ModalDialog.BA_Code(step4)
              )
            ),
            dialogFactory.pool, ModalDialog.BA_NoOp.instance
          );

          Action step2 = () => ModalDialog.run(
            "Step 2",
            F.these(
              new ModalDialog.ButtonData(
                "Close", ModalDialog.ButtonColor.ORANGE
              ), new ModalDialog.ButtonData(
                "Next", ModalDialog.ButtonColor.GREEN,
                new ModalDialog.BA_Code(step3)
              )
            ),
            dialogFactory.pool, ModalDialog.BA_NoOp.instance
          );

          // Only step 1 opens when the entry is invoked. Each later step opens from the previous
          // step's Next button.
          ModalDialog.run(
            "Step 1",
            F.these(
              new ModalDialog.ButtonData(
                "Close", ModalDialog.ButtonColor.ORANGE
              ), new ModalDialog.ButtonData(
                "Next", ModalDialog.ButtonColor.GREEN,
                new ModalDialog.BA_Code(step2)
              )
            ),
            dialogFactory.pool, ModalDialog.BA_NoOp.instance
          );
        });
      };
    }

    static LORVARELGame initLORVARELGame(
      Future<LORVARELConfig> lorvarelConfig,
      LORVARELAnalytics analytics, LORVARELAnalyticsSettings analyticsSettings,
      ITiming timing,
      ImmutableArray<string> skus
    ) {
      // When PurchasesInitPart offers no IAB options, DoNotInitializeInitData is used instead.
      var iabData = PurchasesInitPart.iabOptions().getOrElse(() => DoNotInitializeInitData.instance);
      var lorvarelGame = new LORVARELGame(
        false, lorvarelConfig, iabData, analytics, analyticsSettings, skus, timing.some()
      );
      // Sets the shared static used by AnalyticsOnTrigger. Triggers that fire before this
      // assignment do not see this game's analytics.
      AnalyticsOnTrigger.analytics = lorvarelGame.analytics;

      return lorvarelGame;
    }

    static void initChartboost() {}
  }
}
