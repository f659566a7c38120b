/*
 * Adds coins, a lottery (buy box), a buy coins screen, daily rewards and optional voice-over to
 * the shared flow. The four extra screens go to the base constructor, so the base hides them with
 * the rest. `init` completes the promise of an "in buy coins screen" flag, hooks the debug console
 * and the lottery button, and plays voice-over sounds on level finished events. Screen events for
 * buying a box either open the lottery or turn into a "need more coins" prompt. `screenChanged`
 * decides on each change whether the coins view and the lottery button are shown and which sound
 * plays.
 */
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using Assets.Code.Currency;
using Assets.Code.Daily;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Lottery;
using Assets.Code.Configuration;
using Assets.Code.Screens.enums;
using Assets.Code.Sounds;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace Assets.Code.Init {
  public class ScreensInitPartFKR : ScreensInitPart {
    readonly GameCoinsView gameCoinsView;
    readonly DataForGameTypeFKR gameData;
    readonly Currency.BuyBoxButton.Init lotteryButton;
    readonly LotteryScreen.Init lotteryScreen;
    readonly FKRsGameConfig gameConfig;
    readonly FKRsStateModel gameModel;

    /// <summary>
    /// These properties read through `gameModel` on each access instead of caching.
    /// </summary>
    GameCoinsModel gameCoins {
      get => gameModel.gameCoins;
    }

    GameFreeBoxesModel gameFreeBoxesModel {
      get => gameModel.gameFreeBoxes;
    }

    DailyRewardsModel dailyRewardsModel {
      get => gameModel.dailyRewardsModel;
    }

    public readonly BuyCoinsScreen.Init buyCoinsScreen;
    public readonly BuyBoxScreen.Init buyBoxScreen;
    /// <summary>
    /// Completed only in `init`, so anything waiting on it gets the flag after `init` runs.
    /// </summary>
    readonly Promise<IRxVal<bool>> inBuyScreenPromise;
    readonly ImmutableArray<ScreensEnum> screensToShowBuyBoxButton;
    readonly DailyRewards.Init dailyRewards;

    public ScreensInitPartFKR(
      ScreensInitPartArgs baseArgs, DataForGameTypeFKR gameData, FKRsGameConfig gameConfig,
      FKRsStateModel gameModel, GameCoinsView gameCoinsView, LotteryScreen.Init lotteryScreen,
      BuyCoinsScreen.Init buyCoinsScreen, BuyBoxScreen.Init buyBoxScreen, DailyRewards.Init dailyRewards,
      Promise<IRxVal<bool>> inBuyScreenPromise, Currency.BuyBoxButton.Init buyBoxButton
    ) : base(baseArgs, lotteryScreen, buyCoinsScreen, buyBoxScreen, dailyRewards) {
      this.gameData = gameData;
      this.gameCoinsView = gameCoinsView;
      this.lotteryScreen = lotteryScreen;
      this.buyCoinsScreen = buyCoinsScreen;
      this.buyBoxScreen = buyBoxScreen;
      this.inBuyScreenPromise = inBuyScreenPromise;
      this.gameConfig = gameConfig;
      this.gameModel = gameModel;
      this.dailyRewards = dailyRewards;
      lotteryButton = buyBoxButton;
      screensToShowBuyBoxButton = gameConfig.coins.screensToShowBuyBox;
    }

    public override void init(
      Camera canvasCamera, ControllerMouseCursor.Init controllerMouseCursor, IRxRef<bool> cmcInScreens,
      DataCollectionAllowed dataCollectionAllowed
    ) {
      base.init(canvasCamera, controllerMouseCursor, cmcInScreens, dataCollectionAllowed);
      // The mapped flag follows every later active screen, and is true only on the buy coins
      // screen.
      inBuyScreenPromise.complete(sc.active.map(s => s.screenType == ScreensEnum.BuyCoins));

      // Registration runs each time the console is shown, not once.
      DConsole.instance.onShow += dc => {
        var registrar = dc.registrarFor("DailyRewards");
        dailyRewardsModel.registerDConsole(registrar, dailyRewards, sc);
      };

      lotteryButton.uiClick.subscribe(_ => {
        // Clicks are ignored while the lottery screen is active.
        if (sc.active.value.screenType == ScreensEnum.Lottery) return;

        analytics.report(new AE_UIButtonClick("Lottery button clicked", selectedWorld.value.name));
        // The settings and lottery buttons are hidden before moving to the buy box screen. Its
        // animation starts from the lottery button's transform.
        settingsButton.gameObject.SetActive(false);
        lotteryButton.setActive(false);
        sc.changeScreen(buyBoxScreen);
        buyBoxScreen.showAnimated(lotteryButton.transform, gameFreeBoxesModel.isFreeBoxAvailable);
      });

      // Nothing is subscribed when there is no voice-over data. The box sounds also need the level
      // finished screen to be a `LevelFinishedScreenWithCoins`.
      foreach (var sounds in gameData.voiceOver) {
        foreach (var levelFinishedWithCoins in F.opt(screens.levelFinished.value as LevelFinishedScreenWithCoins.Init)) {
          // One sequence is shared by the box shown and box opened sounds.
          var sequence = new SoundSequence();
          levelFinishedWithCoins.onBoxShown.subscribe(_ => {
            foreach (var s in sounds.boxShownSound)
              sequence.play(s);
          });

          levelFinishedWithCoins.onBoxOpened.subscribe(
            _ => {
              // The first case of the result selects the won-car sound and the second the
              // won-coins sound.
              var soundOption = _.fold(
                _1 => sounds.wonCarSound,
                _1 => sounds.wonCoinsSound
              );
              foreach (var se in soundOption)
                sequence.play(se);
            }
          );
        }

        // Runs alongside the base `levelStart` subscription that loads the level.
        screens.levelSelect.flatMap(_ => _.levelStart).subscribe(_ => stopAndPlaySound(sounds.levelSelectedSound));
      }
    }

    protected override bool handleScreenEvent(ScreenEvent evt) {
      // The base runs first, so change-to-screen events never reach the checks below.
      if (base.handleScreenEvent(evt)) return true;
      if (evt is ScreenEventBuyBoxClicked) {
        // With a box price of 100, 80 coins and no free box, the event is rewritten below and
        // handled as "need more coins".
        if (gameCoins.coins >= gameConfig.coins.lottery.boxPrice || gameFreeBoxesModel.isFreeBoxAvailable) {
          sc.changeScreen(lotteryScreen);
          lotteryScreen.play();
          return true;
        }

        // Reassigning the event makes it fall into the next check.
        evt = ScreenEventNeedMoreCoins.instance;
      }

      if (evt is ScreenEventNeedMoreCoins) {
        // Check IAB billing first to notify the user with slow connection.
        if (iab.billingSupported.value.flatten().isSome) {
          // A true dialog result opens the buy coins screen; without billing, only an info message
          // is shown.
          BuyBoxScreen.notEnoughCoinsDialog(dialogFactory)
            .onComplete(result => { if (result) sc.changeScreen(buyCoinsScreen); });
        }
        else {
          BuyBoxScreen.notEnoughCoinsInfo(dialogFactory);
        }

        return true;
      }

      return false;
    }

    protected override void screenChanged(IUsableScreen screen) {
      base.screenChanged(screen);

      // The coins view is visible only on the listed screen types and hidden on all others.
      gameCoinsView.gameObject.SetActive(
        screen.screenType == ScreensEnum.Lottery || screen.screenType == ScreensEnum.BuyCoins ||
        screen.screenType == ScreensEnum.BuyBox || screen.screenType == ScreensEnum.Level_01 ||
        screen.screenType == ScreensEnum.CarUnlock || screen.screenType == ScreensEnum.CarSelect ||
        screen.screenType == ScreensEnum.WorldUnlock
      );

      foreach (var sounds in gameData.voiceOver) {
        switch (screen.screenType) {
          case ScreensEnum.Start:
            // The start screen sound waits for the configured delay and then loops.
            ASync.WithDelay(
              sounds.startSoundDelay,
              () => stopAndPlaySound(sounds.startScreenSound, true)
            );
            break;
          case ScreensEnum.CarSelect:
            stopAndPlaySound(sounds.carScreenSound);
            break;
          case ScreensEnum.LevelSelect:
            stopAndPlaySound(sounds.levelScreenSound);
            break;
        }
      }

      // The button shows only on the configured screens and only while the selected world has at
      // least one car that is not yet unlocked.
      var hasAvailableCars = selectedWorld.value.carsSkinModels.Any(c => !c.isUnlocked.value);
      var showCoinButton = screen.isScreenNameInList(screensToShowBuyBoxButton) && hasAvailableCars;
      lotteryButton.setActive(showCoinButton);
      backButton.gameObject.SetActive(screen.backButtonEnabled(gameFlavor));
    }

    /// <summary>
    /// Daily rewards are held back during the first session when the first-session experience is
    /// on.
    /// </summary>
    bool disableDailyRewards => useFirstSessionExperience && gamePrefs.firstSession;

    /// <summary>
    /// When a reward is available, the start button routes through the daily rewards screen, which
    /// receives the default target.
    /// </summary>
    protected override IUsableScreen onStartClickChangeScreen => 
      dailyRewardsModel.isDailyRewardAvailable && !disableDailyRewards
        ? dailyRewards.updateForChangeScreen(base.onStartClickChangeScreen)
        : base.onStartClickChangeScreen;

    /// <summary>
    /// Supplying this pair makes the base `init` bind the coins view to the coins model.
    /// </summary>
    protected override Option<Tpl<GameCoinsModel, GameCoinsView>> gameCoinsTpl =>
      F.t(gameCoins, gameCoinsView).some();
  }
}
