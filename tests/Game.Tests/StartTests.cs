/*
 * Startup tests that drive the game through the Engine harness. start boots one flavor and may
 * take a callback that changes main before init. click, type, shown, log, active and screen then
 * drive and read the fake UI. The tests check the order of init stages, ads init put off until a
 * set level load, debug console commands, how price-test init is chosen, and the parental gate in
 * front of billing.
 */
using System.Linq;
using Assets.Code.GameType;
using Assets.Code.Init;
using BillingClient;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using UnityEngine;
using Xunit;
using static Game.Tests.Engine;

namespace Game.Tests {
  public class StartTests {
    [Theory]
    [InlineData(GameFlavor.FKRs)]
    [InlineData(GameFlavor.Advanced)]
    [InlineData(GameFlavor.MyLittlePony)]
    public void each_flavor_starts(GameFlavor flavor) {
      var main = start(flavor);
      // Only log lines with "Init stage" are kept and trimmed; each flavor must log exactly these
      // six lines in this order.
      var stages = log.Split('\n').Where(l => l.Contains("Init stage")).Select(l => l.Trim());
      Assert.Equal(new[] { "InitLORVARELGame started", "InitLORVARELGame finished", "ModelsInit started", "ModelsInit finished",
        "LORVARELAdsInit started", "LORVARELAdsInit finished" }.Select(s => "[INFO] Init stage " + s), stages);
      // Each IAP's Android SKU must be known to the fake billing store, or purchases would hit an
      // unknown product.
      Assert.All(main.gameData.allIAPs(), i => Assert.True(BillingStore.isKnown(i.iap.iap.androidSku)));
      Assert.NotNull(AnalyticsOnTrigger.analytics);
      Assert.True(active("com.beltelor.trucks") && active("com.beltelor.boats"));
      Assert.Equal("0", PlayerPrefs.GetString("firstXPromoLoad"));
      Assert.Contains("LORVARELAds: init", log);
      Assert.Equal("Start", screen);
    }

    [Fact]
    public void installed_apps_purchased_all_and_ads_at_nth_level_load() {
      // The callback runs before init. With apps reported installed, the trucks promo stays
      // hidden, purchased-all is preset, and ads wait for the second level load.
      start(GameFlavor.MyLittlePony, main => {
        AndroidJavaObject.setAnswer("com.beltelor.tlplib.Bridge", "hasAppInstalled", true);
        PlayerPrefs.SetString("purchased-all", "1");
        main.gameConfigCommon.init.initLORVARELAdsAtNthLevelLoad = 2;
      });
      Assert.False(active("com.beltelor.trucks"));
      click("play", "play");
      Assert.Contains("Castle\n", shown);
      click("Castle", "level 1", "lose", "back");
      Assert.DoesNotContain("LORVARELAds: init", log);
      click("level 1");
      Assert.Contains("LORVARELAds: init", log);
    }

    [Fact]
    public void debug_console() {
      start(GameFlavor.Advanced);
      // The console is reopened before each command because a command closes it.
      DConsole.instance.show();
      click("InitializationController/purchasedAll");
      Assert.Equal("1", PlayerPrefs.GetString("purchased-all"));
      DConsole.instance.show();
      Assert.Contains("purchasedAll: True", shown);
      click("InitializationController/somethingEverPurchased");
      Assert.Contains("somethingEverPurchased = RxRef(True)", log);
      DConsole.instance.show();
      click("DialogFactory/Show RateUs", "rate");
      Assert.Contains("[open] market://details?id=", log);
      DConsole.instance.show();
      click("DialogFactory/Short info dialog");
      Assert.Contains("Works fine!", shown);
      click("OK");
      DConsole.instance.show();
      click("DialogFactory/Chained dialog", "Next", "Next", "Next");
      type("input", "hello");
      click("Next");
      Assert.Contains("Step 5\n\nhello", shown);
      Assert.Contains("Dialog input: hello", log);
      click("Close");
      DConsole.instance.show();
      // Closing the chain partway through leaves no active Dialog object.
      click("DialogFactory/Chained dialog", "Next", "Close");
      Assert.False(active("Dialog"));
    }

    class FixedPricing : ISweetPricing {
      /// <summary>
      /// An empty variant overrides no price points, and fetch resolves at once with this same
      /// instance.
      /// </summary>
      public static readonly Variant variant = new Variant(new System.Collections.Generic.Dictionary<int, SPSku>());
      public Future<Variant> fetch(StoreId storeId) { return Future.successful(variant); }
    }

    [Fact]
    public void price_test_init() {
      var log = new ConsoleLog();
      Fn<ILog, AppKey, ISweetPricing> factory = (l, key) => new FixedPricing();
      var store = new StoreId("s").some();
      var key = new AppKey("k").some();
      // A missing app key or a missing store id each gives the no-op agent and an empty variant.
      foreach (var noOp in new[] {
        SweetPricingInit.create(log, F.none<AppKey>(), store, factory), SweetPricingInit.create(log, key, F.none<StoreId>(), factory)
      }) {
        Assert.IsType<SweetPricingNoOp>(noOp.agent);
        Assert.True(noOp.variant.get.isNone);
      }
      var init = SweetPricingInit.create(log, key, store, factory);
      Assert.IsType<FixedPricing>(init.agent);
      // With both ids present, the factory's agent is used, and the variant is that same instance,
      // available at once because the future has already succeeded.
      Assert.Same(FixedPricing.variant, init.variant.get.get);
    }

    [Fact]
    public void purchases_pass_the_parental_gate_and_pay_only_when_a_test_says() {
      start(GameFlavor.MyLittlePony, main => main.gameConfigCommon.useParentalGate = true);
      // The answer "1" does not pass the gate here, so no billing line is logged; Cancel and noAds
      // then reopen the gate.
      click("noAds");
      type("input", "1");
      click("OK");
      Assert.DoesNotContain("[billing]", log);
      click("noAds", "Cancel", "noAds");
      System.Action pass = () => {
        // The question has the form "What is AxB?". Substring(8) skips "What is ", the '?' is
        // trimmed, and the product of the two numbers is typed.
        var sum = shown.Split('\n').First(l => l.Contains("What is")).Trim().Substring(8).TrimEnd('?').Split('x');
        type("input", (int.Parse(sum[0]) * int.Parse(sum[1])).ToString());
        click("OK");
      };
      pass();
      Assert.Contains("[billing] purchase full_game: cancelled", log);
      // Until paying is set, the fake store cancels each purchase; once it pays, the content it
      // unlocks, "Daisy", appears.
      BillingStore.paying = true;
      click("play", "buyAll");
      pass();
      Assert.Contains("paid=True", log);
      Assert.Contains("Daisy\n", shown);
    }
  }
}
