/*
 * Sets up purchases for the pony game. A rewarded video unlocks the selected world for 600 and
 * returns to world select, and buying worlds with coins is hidden. Once billing is supported, both
 * the pony screen's buy-all button and clicks on locked items start the buy-all purchase, and
 * locked-item clicks also report a button-click event.
 */
using System;
using System.Collections.Immutable;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Data.typeclasses;
using com.beltelor.LORVARELLib.Functional;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.UI;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Reactive;
using Assets.Code.Analytics;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELLib.Concurrent;
using Object = UnityEngine.Object;

namespace Assets.Code.Init {
  public class PurchasesInitPartPony : PurchasesInitPart {
    readonly ScreensInitPartPony screensInitPart;

    public PurchasesInitPartPony(PurchasesInitPartArgs baseArgs, ScreensInitPartPony screensInitPart) : base(baseArgs) {
      this.screensInitPart = screensInitPart;
    }

    public override void init() {
      base.init();
      
      screens.worldUnlock.watchedIncentivized.subscribe(_ => {
        analytics.report(new AE_RVWatchedForWorld(selectedWorld.value.name));
        // Uses a fixed duration here rather than a value from config.
        selectedWorld.value.unlockTimed(600);
        sc.backTo(screens.worldSelect);
      });

      // Hide buy with coins.
      screens.worldUnlock.buyWithCoins.gameObject.SetActive(false);
    }
    
    protected override void onBillingSupported(
      ITLPSupportedIAB iab, ImmutableArray<CarsSkinModel> cModels, ImmutableArray<WorldModel> wModels,
      UIClickForwarder noAds
    ) {
      base.onBillingSupported(iab, cModels, wModels, noAds);
      
      var ponyScreen = screensInitPart.ponyScreen;
      // Both handlers need the supported iab, so they are attached only in the billing-supported
      // callback.
      ponyScreen.buyAll.onClick.subscribe(_ => buyAllClicked(iab));
      ponyScreen.onLockedItemClick.subscribe(_ => {
        analytics.report(new AE_UIButtonClick("Pony Locked Item", null));
        buyAllClicked(iab);
      });
    }
  }
}
