/*
 * Wires coin spending into the purchase flow. On init it hooks the world unlock screen's rewarded
 * video and buy-with-coins buttons, and it re-subscribes to the car unlock actions each time the
 * car select screen's init changes. Every coin purchase first goes through
 * checkIfItIsPossibleToBuyWithCoinsAndOfferMoreCoinsIfNot. That check either resolves at once or
 * offers the coin store and waits, and on true buyDialog deducts the coins and runs the unlock.
 * Once billing is supported, onBillingSupported fills the coin store buttons with prices and
 * amounts and turns their clicks into store purchases that add coins. The
 * afterBuyCoinsScreenPurchase event links the two paths, so a finished coin purchase lets a
 * waiting check complete with the new balance.
 */
using System;
using System.Linq;
using Assets.Code.Currency;
using Assets.Code.Screens.Coins;
using System.Collections.Immutable;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.UI;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Data.typeclasses;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Concurrent;
using Assets.Code.Analytics;
using Assets.Code.Screens;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Extensions;

namespace Assets.Code.Init {
  /// <summary>
  /// Adds a coin currency on top of the shared purchase setup; each override calls the base method
  /// first.
  /// </summary>
  public class PurchasesInitPartFKRs : PurchasesInitPart {
    readonly FKRsGameConfig gameConfig;
    readonly GameCoinsModel gameCoins;
    readonly GameCoinsView gameCoinsView;
    readonly BuyCoinsScreen.Init buyCoinsScreen;
    /// <summary>
    /// Matched to coin store buttons by position in onBillingSupported, so entry i prices and fills
    /// button i; it needs at least as many entries as buyCoinsScreen.buttons.
    /// </summary>
    readonly ImmutableArray<SweetPricingIAPWithAmountAndExtraAmount> coinsSweetPricingIAPs;
    
    public PurchasesInitPartFKRs(
      PurchasesInitPartArgs baseArgs, FKRsGameConfig gameConfig, GameCoinsModel gameCoins, GameCoinsView gameCoinsView,
      BuyCoinsScreen.Init buyCoinsScreen, ImmutableArray<SweetPricingIAPWithAmountAndExtraAmount> coinsSweetPricingIAPs
    ) : base(baseArgs) {
      this.gameConfig = gameConfig;
      this.gameCoins = gameCoins;
      this.gameCoinsView = gameCoinsView;
      this.buyCoinsScreen = buyCoinsScreen;
      this.coinsSweetPricingIAPs = coinsSweetPricingIAPs;
    }

    /// <summary>
    /// Holds the handlers of coin checks that are waiting on the coin store; each handler is added
    /// before the store opens and removed by the store's exit callback, so it fires only for
    /// purchases made while that wait is open.
    /// </summary>
    event Action afterBuyCoinsScreenPurchase;

    public override void init() {
      base.init();

      // With testing shortcuts on, the timed unlock uses 600 instead of the configured world
      // unlock duration.
      var unlockTime = TestingShortcuts.enabled ? 600f : gameConfig.generalKids.worldUnlockDuration;
      // After a rewarded video, the selected world unlocks for unlockTime, then the flow returns
      // to world select and moves on to car select.
      screens.worldUnlock.watchedIncentivized.subscribe(_ => {
        analytics.report(new AE_RVWatchedForWorld(selectedWorld.value.name));
        selectedWorld.value.unlockTimed(unlockTime);
        sc.backTo(screens.worldSelect);
        sc.changeScreen(screens.carSelect.value);
      });

        var ws = screens.worldUnlock;
      // Coin purchase of worlds is shown here, while the pony setup hides the same button.
      ws.buyWithCoins.gameObject.SetActive(true);
      
      var worldPrice = gameConfig.coins.worldCoinPrice;
      ws.coinPrice.text = Str.s(worldPrice);
      ws.buyWithCoins.onClick.subscribe(_ => {
        // The world is captured at click time, so the unlock goes to the world selected when the
        // button was pressed even if the selection changes while the check waits.
        var world = selectedWorld.value;
        checkIfItIsPossibleToBuyWithCoinsAndOfferMoreCoinsIfNot(worldPrice, "buying_world", world.name)
              .onComplete(enoughCoins => { if (enoughCoins) buyWorld(world, worldPrice); });
      });
      
      // Is None when the car select screen's init is not a CarSelectScreen.Init, which leaves no
      // unlock subscriptions in place.
      var carUnlocksC =
        screens.carSelect.map(
          init => 
            F.opt(init as CarSelectScreen.Init)
                .map(_ => _.carUnlocksData));
      var carUnlocksSubscriptions = new DisposableTracker();
      carUnlocksC.subscribe(carUnlocksOpt => {
        // Drops the subscriptions made for the previous unlocks data before adding new ones, so
        // handlers from an earlier screen init do not stay attached.
        carUnlocksSubscriptions.Dispose();
        foreach (var carUnlocks in carUnlocksOpt) {
          carUnlocksSubscriptions.track(carUnlocks.unlockAllContent.subscribe(buyAllClickedWithCarUnlocks));
          carUnlocksSubscriptions.track(
            carUnlocks.unlockCarWithCoins.subscribe(
              _ => {
                var carUnlocksController = carUnlocks.controller;
                // The price is read once per click and used for both the coin check and the
                // deduction.
                var unlockTimerToZeroPrice = carUnlocksController.currentPrice;
                // Does nothing when no car is currently unlockable.
                foreach (var car in carUnlocks.currentUnlockableCar) {
                  checkIfItIsPossibleToBuyWithCoinsAndOfferMoreCoinsIfNot(
                    unlockTimerToZeroPrice, "buying_unlock_timer", car.iapData.analyticsId).onComplete(
                    enoughCoins => {
                      // The timer reset is passed as a callback so it runs only after the user
                      // confirms spending the coins.
                      if (enoughCoins) buyCarUnlockTimerToZero(
                        car, carUnlocksController.remainingUnlockTime, unlockTimerToZeroPrice,
                        () => carUnlocksController.setTimerToZero());
                    }
                  );
                }
              }
            )
          );
        }
      });
    }

    /// <summary>
    /// Resolves true at once when coins cover price, e.g. 120 coins against a price of 100.
    /// Otherwise it reports the shortfall. With billing available, it asks the user and, on yes,
    /// opens the coin store; the result then comes from whichever happens first, a finished coin
    /// purchase (true only if the new balance covers price) or leaving the store (false). Without
    /// billing it shows an info dialog and resolves false.
    /// </summary>
    public Future<bool> checkIfItIsPossibleToBuyWithCoinsAndOfferMoreCoinsIfNot(int price, string analyticsContext, string itemName) {
      if (gameCoins.coins >= price) return Future.successful(true);
      else {
        analytics.report(new AE_NotEnoughCoins(analyticsContext, itemName));
        // The value is an option inside an option, and both levels must be Some for the coin store
        // to be offered.
        if (lorvarelIab.billingSupported.value.flatten().isSome) {
          return BuyBoxScreen.notEnoughCoinsDialog(dialogFactory).flatMap(
            result => {
              if (!result) return Future.successful(false);
              else return Future<bool>.async(promise => {
                // The balance is compared when a purchase finishes, so a pack too small to cover
                // price still yields false.
                Action act = () => promise.complete(gameCoins.coins >= price);
                afterBuyCoinsScreenPurchase += act;
                // The exit callback unsubscribes the handler and uses tryComplete because the
                // promise may already be complete from a purchase.
                sc.changeScreen(new BuyCoinsScreen.InitEphemeral(buyCoinsScreen, () => {
                  afterBuyCoinsScreenPurchase -= act;
                  promise.tryComplete(false);
                }));
              });
            });
        }
        else {
          BuyBoxScreen.notEnoughCoinsInfo(dialogFactory);
          return Future.successful(false);
        }
      }
    }

    /// <summary>
    /// Coins are deducted only on Yes, right before unlockAction runs, and each unlockAction
    /// reports its own success; No and the dialog's cancel action both report false.
    /// </summary>
    private void buyDialog(Act<bool> reportAnalytics, Action unlockAction, int price, string action) {
      var okay = new ModalDialog.BA_Code(() => {
        gameCoins.coins -= price;
        unlockAction();
      });
      var cancel = new ModalDialog.BA_Code(() => reportAnalytics(false));
      ModalDialog.run(
        $"Are you sure you want to spend {price} coins to {action}?",
        F.these(new ModalDialog.ButtonData(new ModalDialog.ButtonCommonData("Yes", ModalDialog.ButtonColor.GREEN), okay),
                new ModalDialog.ButtonData(new ModalDialog.ButtonCommonData("No", ModalDialog.ButtonColor.ORANGE), cancel)),
        dialogFactory.pool, cancel, false, default(Vector2)
      );
    }

    private void buyWorld(WorldModel world, int price) {
      Act<bool> reportAnalytics = success => 
        analytics.report(new AE_WorldUnlockConfirmation(world.name, AE_WorldUnlockConfirmation.Method.Coins, success, price));
      // Returns to world select and then moves to car select, the same screens the rewarded-video
      // path ends on.
      Action unlockAction = () => {
        world.unlockPermanently();
        reportAnalytics(true);
        sc.backTo(screens.worldSelect);
        sc.changeScreen(screens.carSelect.value);
      };
      buyDialog(reportAnalytics, unlockAction, price, "buy this world");
    }

    private void buyCarUnlockTimerToZero(
      CarsSkinModel car, Duration timeRemaining, int price, Action unlockCar 
    ) {
      Act<bool> reportAnalytics = success => 
        analytics.report(
          new AE_CarUnlockedByUser(
            success, timeRemaining, price,
            AE_CarUnlockedByUser.Method.Coins, car.iapData.analyticsId
          )
        );
      // The timer is zeroed before success is reported.
      buyDialog(reportAnalytics, () => { unlockCar(); reportAnalytics(true); }, price, "unlock this car");
    }

    protected override void onBillingSupported(
      ITLPSupportedIAB iab, ImmutableArray<CarsSkinModel> cModels, ImmutableArray<WorldModel> wModels,
      UIClickForwarder noAds
    ) {
      base.onBillingSupported(iab, cModels, wModels, noAds);
      
      gameCoinsView.onBuyCoinsClicked.subscribe(_ => {
        // Pushes the coin store only when it is not already the active screen, so repeated clicks
        // do not open it again.
        if (sc.active.value.screenType != ScreensEnum.BuyCoins) {
          sc.eventStream.push(new ScreenEventChangeToScreen(buyCoinsScreen));
        }
      });
      buyCoinsScreen.onBecomeActiveObs.subscribe(_ => {
        // Runs each time the coin store becomes active.
        trackStore(coinsSweetPricingIAPs);
      });
      
      var buyButtonSPWithAmountObss =
        buyCoinsScreen.buttons
          .Select((currentButton, i) => {
            var currentSPIap = coinsSweetPricingIAPs[i];
            // Each button gets the sweet pricing purchase for its own IAP under the current
            // variant and platform.
            var currentSPPurchase = iab.getSweetPricingPurchase(currentSPIap, args.sweetPricing.variant, Application.platform);
            // Shows the store's SKU price once details are known, and otherwise the configured
            // euro price, e.g. priceEuroCents 200 shows 2.
            currentSPPurchase.details.subscribe(
              skuOpt => currentButton.price.text =
                skuOpt.fold(
                  $"{currentSPIap.iap.priceEuroCents * 0.01}", sku => sku.price
                )
            );
            currentButton.amount.text = currentSPIap.iapWithAmountAndExtraAmount.amount.ToString();
            // Extra-coins text appears only for a positive extra amount, e.g. 50 gives "+ 50
            // free!".
            currentButton.freeAmount.text = currentSPIap.iapWithAmountAndExtraAmount.extraAmount > 0 ? $"+ {currentSPIap.iapWithAmountAndExtraAmount.extraAmount} free!" : "";
            // Each button's clicks carry its own IAP, and joinAll combines the per-button streams
            // into one.
            return currentButton.button.onClick.map(_ => currentSPIap);
          })
          .ToList()
          .joinAll();

      buyButtonSPWithAmountObss.subscribe(spIap => {
        // Reads the sweet pricing variant with get, so a value must be present when a button is
        // clicked.
        var order = spIap.toCurrentPlatformPurchaseOrder(args.sweetPricing.variant.get);
        PurchasesInitPart.purchaseItem(
          sc, useParentalGate, args.sweetPricing.agent, analytics, iab, order, screens, dialogFactory
        ).onComplete(success => {
                  // A purchase that did not succeed leaves both coin balances unchanged.
                  if (!success) return; 
                  
                  // The saved balance rises at once by amount plus extra, while the shown balance
                  // catches up only after the coin animation's first stage completes.
                  gameCoins.savedCoins += spIap.iapWithAmountAndExtraAmount.totalAmount;
                  buyCoinsScreen
                    .coinsAcquired(spIap.iapWithAmountAndExtraAmount.totalAmount, gameCoinsView.iconPosition)
                    .onComplete(
                      f => {
                        gameCoins.viewCoins = gameCoins.savedCoins;
                        f.onComplete(_ => {
                          // The handlers run before leaving the screen, because leaving it runs the
                          // exit callback, which removes the waiting handler and completes the wait
                          // with false. So the waiting check completes with the new balance.
                          afterBuyCoinsScreenPurchase?.Invoke();
                          sc.userClickedBack();
                        });
                      }
                    );
                }
              );
      });
    }

    /// <summary>
    /// Buy-all from car unlocks waits for the billing check and does nothing when billing is not
    /// supported.
    /// </summary>
    void buyAllClickedWithCarUnlocks(Unit _) =>
      lorvarelIab.billingSupported.onComplete(iabSupportedOpt => {
        foreach (var iab in iabSupportedOpt) buyAllClicked(iab);
      });
  }
}
