/*
 * Adds a fuel economy to the shared screen flow. The constructor builds an `AdvancedGameModel`
 * from the config settings and game data, and the base hide pass hands that model to every
 * `IAdvancedScreenElement` found on each screen. Each level load spends fuel. With zero fuel, the
 * player is sent back to level select and the refill panel opens instead. Winning may reward fuel.
 * Refill events are handled by a free refill, a store purchase or a rewarded ad, and after a level
 * the flow returns to level select rather than loading the next level.
 */
using System.Collections.Immutable;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Configuration;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using com.beltelor.LORVARELGame.AdNetworks;

namespace Assets.Code.Init {
  public class ScreensInitPartAdvanced : ScreensInitPart {
    public readonly DataForGameTypeAdvanced gameData;
    public readonly AdvancedGameModel model;
    public readonly SweetPricingInit sweetPricing;
    public LevelSelectScreenAdvanced.Init levelSelect { get; private set; }

    public ScreensInitPartAdvanced(
      ScreensInitPartArgs baseArgs, DataForGameTypeAdvanced gameData, AdvancedMotoGameConfig gameConfig,
      SweetPricingInit sweetPricing
    ) : base(baseArgs, ImmutableList<IScreen>.Empty) {
      this.gameData = gameData;
      model = new AdvancedGameModel(gameConfig.advancedSettings, gameData);
      this.sweetPricing = sweetPricing;
    }

    public override void init(
      Camera canvasCamera, ControllerMouseCursor.Init controllerMouseCursor, IRxRef<bool> cmcInScreens,
      DataCollectionAllowed dataCollectionAllowed
    ) {
      base.init(canvasCamera, controllerMouseCursor, cmcInScreens, dataCollectionAllowed);
      // The cast runs after `base.init`, so `levelSelect` is unset until `init` has run.
      levelSelect = (LevelSelectScreenAdvanced.Init) screens.levelSelect.value;
    }

    protected override void runOnEveryScreen(IScreen screen) {
      base.runOnEveryScreen(screen);
      // Passing true includes inactive children, which is needed because the base call has just
      // hidden the screen.
      foreach (var c in screen.gameObject.GetComponentsInChildren<IAdvancedScreenElement>(true)) c.initAdvanced(model);
    }

    protected override void onLevelCompleted(LevelCompletedData data) {
      // Fuel is granted before the base shows the level finished screen.
      if (data.won && model.rewardFuelOnWin) model.gotFuel();
      base.onLevelCompleted(data);
    }

    protected override bool handleScreenEvent(ScreenEvent evt) {
      // `F.opt` of a failed cast is None, so the loop body runs only for refill events.
      foreach (var e in F.opt(evt as ScreenEventRefillClicked)) {
        if (e.mode == ScreenEventRefillClicked.Mode.Free) {
          model.fullRefill();
        }
        else if (e.mode == ScreenEventRefillClicked.Mode.Buy) {
          // If billing is unknown or unsupported, a connection-problem dialog is shown and no
          // purchase starts.
          iab.billingSupported.value
             .flatMap(_ => _)
             .voidFold(
               () => dialogFactory.createShortInfo("Connection problem.\nTry again later.", "Close"),
               _iab => {
                 // The purchase order combines the platform's IAP data with the sweet pricing
                 // variant.
                 var po = gameData.refillFuel.toCurrentPlatformIAP()
                    .toPurchaseOrder(gameData.refillFuelSweetPricing, sweetPricing.variant);
                 PurchasesInitPart.purchaseItem(
                   sc, false, sweetPricing.agent, analytics, _iab, po,
                   screens, dialogFactory
                 )
                  .onComplete(success => {
                     // The refill happens only after a successful purchase.
                     if (success) model.fullRefill();
                   });
               }
             );
        }
        else if (e.mode == ScreenEventRefillClicked.Mode.WatchAd) {
          adsPart.ads.value
             .flatMap(ads => ads.showRewarded(e.analyticsScreenName))
             .voidFold(
               () => dialogFactory.createShortInfo("No videos available.\nTry again later.", "Close"),
               result => result.videoWatched.onComplete(
                 success => {
                   if (success) {
                     model.gotFuel();
                     // The panel is hidden only after the video is watched; a skipped video leaves
                     // it open.
                     levelSelect.hideRefillPanel();
                   }
                 }))
            ;
        }
        else {
          // Returning false makes `init` log the event as unhandled as well.
          Log.error($"Unknown mode '{e.mode}' for {e}!");
          return false;
        }

        return true;
      }

      return base.handleScreenEvent(evt);
    }

    protected override void nextLevel() {
      // Unlike the base, this never loads the next level: it returns to level select and opens the
      // info panel for the next level number.
      sc.realBack();
      levelSelect.showLevelInfoPanel(selectedLevelNumber.next);
    }

    protected override bool loadSelectedLevel() {
      // Checked before the base load. At 0 fuel it goes back to level select, opens the refill
      // panel and returns false without spending fuel; at 1 fuel the level loads and `useFuel`
      // runs.
      var outOfFuel = model.currentFuel.value == 0;
      if (outOfFuel) {
        sc.backTo(screens.levelSelect.value);
        levelSelect.showRefillPanel();
        return false;
      }

      var loaded = base.loadSelectedLevel();
      if (loaded) model.useFuel();
      return loaded;
    }
  }
}
