using Assets.Code.GameType;
using BillingClient;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using UnityEngine;
using Xunit;
using static Game.Tests.Engine;

namespace Game.Tests {
  public class FKRsTests {
    /// <summary>
    /// Prefs are written in configure so initialization reads them; dailyClaimed marks today's
    /// reward as taken so its dialog stays away.
    /// </summary>
    static void startWith(int coins, bool dailyClaimed = true, bool editor = false) {
      start(GameFlavor.FKRs, _ => {
        PlayerPrefs.SetString("coins", coins.ToString());
        if (dailyClaimed) PlayerPrefs.SetString("daily-reward-claimed-on", System.DateTime.Today.ToString("yyyy-MM-dd"));
        Application.isEditor = editor;
      });
    }

    [Fact]
    public void lottery_button_buy_box_and_counters() {
      startWith(10);
      // These buttons only appear after leaving the Start screen.
      Assert.False(active("lottery") || active("coins") || active("back"));
      click("play");
      Assert.True(active("lottery") && active("back"));
      click("lottery");
      Assert.Equal("BuyBox", screen);
      Assert.Contains("Lottery button clicked", log);
      // The first box is free.
      Assert.Contains("A free box is waiting!", shown);
      click("buy");
      Assert.Equal("Lottery", screen);
      Assert.Contains("You won", shown);
      Assert.False(active("lottery"));
      click("back");
      // Once the free box is taken, a box costs 50 coins.
      Assert.Contains("Open a box for 50 coins", shown);
      // With 10 coins the second box cannot be paid, so the dialog offers the coin shop.
      click("back", "lottery", "buy");
      Assert.Equal("BuyBox", screen);
      click("Yes");
      Assert.Equal("BuyCoins", screen);

      // In the editor the shortage is reported as a plain notice instead.
      startWith(10, editor: true);
      PlayerPrefs.SetString("free-box-taken-on", System.DateTime.Today.ToString("yyyy-MM-dd"));
      click("play", "lottery", "buy");
      Assert.Contains("Not enough coins.\n      [OK]", shown);
    }

    [Fact]
    public void daily_rewards_and_voice_over() {
      startWith(0, dailyClaimed: false);
      // Voice-over starts only after more than a second on the Start screen.
      PlayerLoop.run(1.1f);
      Assert.Contains("vo_start_screen (loop)", log);
      click("play");
      Assert.Contains("Your daily reward: 50 coins", shown);
      click("claim");
      Assert.Equal("WorldSelect", screen);
      click("back");
      Assert.Equal("Start", screen);
      click("play");
      // Claiming with 0 coins gives 0 + 50 = 50.
      Assert.Equal("50", PlayerPrefs.GetString("coins"));
      // The console closes after each command, so it is shown again before the next one.
      DConsole.instance.show();
      click("DailyRewards/reset");
      DConsole.instance.show();
      click("DailyRewards/available");
      Assert.Contains("DailyRewards/available = True", log);
      click("City", "Taxi", "level 1", "win", "box");
      foreach (var sound in new[] { "vo_car_screen", "vo_level_screen", "vo_level_selected", "vo_box_shown" }) Assert.Contains(sound, log);
      // A box gives either a car or coins.
      Assert.True(log.Contains("vo_won_car") || log.Contains("vo_won_coins"));
    }

    [Fact]
    public void world_unlocks_by_video_and_by_coins_after_the_coin_shop() {
      startWith(150);
      click("play", "Space", "watchVideo");
      Assert.Equal("CarSelect", screen);
      Assert.Contains("RV Watched For World(world=Space)", log);
      // After 301 seconds the video unlock has run out, so Space asks to be bought again.
      PlayerLoop.run(301);
      click("back", "Space", "buyWithCoins");
      Assert.Contains("Not Enough Coins(context=buying_world, item=Space)", log);
      // Purchases succeed only while paying is set; otherwise they are logged as cancelled.
      BillingStore.paying = true;
      click("Yes", "pack 1");
      // The bought coins arrive after a delay, then the flow returns to WorldUnlock.
      PlayerLoop.run(1.5f);
      Assert.Equal("WorldUnlock", screen);
      click("No");
      Assert.Contains("success=False, price=200", log);
      // 150 + 100 from pack 1 = 250, and the world costs 200, leaving 50.
      click("buyWithCoins", "Yes");
      Assert.Contains("success=True, price=200", log);
      Assert.Equal("50", PlayerPrefs.GetString("coins"));
      Assert.Equal("CarSelect", screen);
      // A world bought with coins stays unlocked past the time a video unlock lasts.
      PlayerLoop.run(301);
      click("back");
      Assert.Contains("Space\n", shown);
    }

    [Fact]
    public void car_unlock_timer_unlock_all_and_coin_shop() {
      startWith(40);
      click("play", "City");
      // 170 s into the timer leaves 10 s; the price logged for that is 10, so 40 − 10 = 30 coins
      // remain.
      PlayerLoop.run(170);
      click("unlockCar", "Yes");
      Assert.Contains("Car Unlocked By User(success=True, secondsRemaining=10, price=10", log);
      Assert.Equal("30", PlayerPrefs.GetString("coins"));
      Assert.Contains("Bus\n", shown);
      // 181 more seconds let the next car unlock by its timer.
      PlayerLoop.run(181);
      click("back", "City");
      Assert.Contains("Police\n", shown);
      click("unlockAll");
      Assert.Contains("purchase full_game: cancelled", log);

      click("buyCoins");
      Assert.Contains("Store View(skus=coins_100,coins_500,coins_1500)", log);
      Assert.Contains("€3.99\n        500\n        + 100 free!", shown);
      BillingStore.paying = true;
      click("pack 2");
      // 30 + 500 + 100 free = 630 is saved at once, while the on-screen count only updates after
      // 1.5 s.
      Assert.Equal("630", PlayerPrefs.GetString("coins"));
      Assert.Contains("Coins: 30", shown);
      PlayerLoop.run(1.5f);
      Assert.Contains("Coins: 630", shown);
      Assert.Equal("CarSelect", screen);
      DConsole.instance.show();
      click("InitializationController/somethingEverPurchased");
      Assert.Contains("somethingEverPurchased = RxRef(True)", log);
    }
  }

  public class PonyTests {
    [Fact]
    public void pony_flow_and_buy_all() {
      start(GameFlavor.MyLittlePony);
      click("play");
      Assert.Equal("PonyCustomize", screen);
      // A locked pony offers the full game, which is cancelled while paying is off.
      click("Daisy");
      Assert.Contains("UI Button Click(button=Pony Locked Item", log);
      Assert.Contains("purchase full_game: cancelled", log);
      BillingStore.paying = true;
      click("buyAll");
      Assert.Contains("Daisy\n", shown);
      click("play", "Meadow", "level 3", "win", "next");
      Assert.Equal("LevelSelect", screen);
    }

    [Fact]
    public void world_unlock_by_video_only() {
      start(GameFlavor.MyLittlePony);
      // The second play is the one on the PonyCustomize screen.
      click("play", "play", "Castle");
      // This flavor offers no coin purchase for worlds.
      Assert.False(active("buyWithCoins"));
      click("watchVideo");
      Assert.Equal("WorldSelect", screen);
      Assert.Contains("Castle\n", shown);
      // A video unlock here outlasts 301 s but not 601 s.
      PlayerLoop.run(601);
      Assert.Contains("Castle (locked)", shown);
    }
  }

  public class AdvancedTests {
    [Fact]
    public void fuel_per_level_and_next_level_info() {
      start(GameFlavor.Advanced);
      click("play", "Mountains");
      Assert.False(active("buyWithCoins"));
      click("back", "Desert", "Buggy", "level 1");
      Assert.Equal("Level_01", screen);
      click("lose", "back", "level 1", "win", "next");
      Assert.Equal("LevelSelect", screen);
      // In these runs only a lost level uses fuel: one loss takes 3 down to 2.
      Assert.Contains("Fuel: 2", shown);
      Assert.Contains("Level 2", shown);
      click("level 3", "win", "next");
      Assert.False(active("levelInfo"));
      // "start" is the button on the next-level info.
      click("level 1", "win", "next", "start", "lose", "back", "level 1", "lose", "back", "level 1");
      Assert.Equal("LevelSelect", screen);
      Assert.True(active("refillPanel"));
      Assert.Equal("0", PlayerPrefs.GetString("fuel"));
    }

    [Fact]
    public void refills() {
      // Three losses empty the tank of 3, so the fourth start opens the refill panel.
      System.Action emptyTank = () => {
        for (var i = 0; i < 3; i++) click("level 1", "lose", "back");
        click("level 1");
      };
      start(GameFlavor.Advanced);
      click("play", "Desert", "Buggy");
      emptyTank();
      // An ad refill adds one unit.
      click("refillWatchAd");
      Assert.Contains("Fuel: 1", shown);
      Assert.False(active("refillPanel"));
      click("level 1", "lose", "back", "level 1", "refillBuy");
      Assert.Contains("Fuel: 0", shown);
      BillingStore.paying = true;
      click("refillBuy");
      // A paid refill fills the tank to 3.
      Assert.Contains("Fuel: 3", shown);
      emptyTank();
      click("refillFree");
      Assert.Contains("Fuel: 3", shown);

      start(GameFlavor.Advanced, main => {
        // Ads are set to initialize at the 9th level load, which this run never reaches, so no
        // video can be shown.
        main.gameConfigCommon.init.initLORVARELAdsAtNthLevelLoad = 9;
        Application.isEditor = true;
      });
      click("play", "Desert", "Buggy");
      emptyTank();
      click("refillBuy");
      Assert.Contains("Connection problem.\nTry again later.", shown);
      click("Close", "refillWatchAd");
      Assert.Contains("No videos available.\nTry again later.", shown);
    }
  }
}
