/*
 * Flavor-specific screens and views built on ScreenView. They include a coin shop with a timed
 * coin effect, a box shop, a prize box shown after a win, a lottery that opens a box, the coin
 * counter, a daily coin reward, a pony list, a fuel display, and a level select with refill and
 * level info panels. Most classes only build views and turn clicks into observables or ScreenEvent
 * pushes on a shared subject. Coins, boxes and unlocks are decided by the models they are given,
 * such as FKRsStateModel.openBox and DailyRewardsModel.claim. ScreenController makes a screen
 * visible and calls its onEnter, which is where these screens refresh their text.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Components.UI;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Coins {
  public static class BuyCoinsScreen {
    public sealed class Btn {
      public readonly UIClickForwarder button;
      public readonly Text price, amount, freeAmount;

      public Btn(UIClickForwarder button) {
        this.button = button;
        price = ViewBuilder.text("price", button.transform);
        amount = ViewBuilder.text("amount", button.transform);
        freeAmount = ViewBuilder.text("freeAmount", button.transform);
      }
    }

    /// <summary>The coin shop: a button for each coin pack.</summary>
    public sealed class Init : ScreenView {
      public readonly ImmutableArray<Btn> buttons;
      readonly Subject<Unit> becameActive = new Subject<Unit>();
      readonly com.beltelor.LORVARELLib.Audio.Audio coinCollectSound;
      readonly AudioSource source;
      readonly Text effect;

      public Init(Transform parent, int packs, com.beltelor.LORVARELLib.Audio.Audio coinCollectSound) : base(ScreensEnum.BuyCoins, parent) {
        // Packs are numbered from 1: packs = 3 gives buttons pack 1, pack 2 and pack 3, and a
        // count of zero gives none.
        buttons = Enumerable.Range(1, packs).Select(i => new Btn(ViewBuilder.button("pack " + i, transform))).ToImmutableArray();
        this.coinCollectSound = coinCollectSound;
        source = gameObject.AddComponent<AudioSource>();
        effect = text("effect");
      }

      public IObservable<Unit> onBecomeActiveObs { get { return becameActive; } }
      /// <summary>
      /// Each entry into the screen pushes one unit to onBecomeActiveObs.
      /// </summary>
      public override void onEnter() { becameActive.push(F.unit); }

      /// <summary>The coin pickup effect: completes as it starts with a future of its end.</summary>
      public Future<Future<Unit>> coinsAcquired(int amount, Vector3 iconPosition) {
        // The outer future completes 0.2 s after the call, when the text and sound start. It holds
        // an inner future that completes 1 s later, when the text clears, so a caller can act at
        // the start and again at the end, 1.2 s after the call.
        return Future<Future<Unit>>.async(started => ASync.WithDelay(0.2f, () => {
          effect.text = $"+{amount} coins";
          coinCollectSound.play(source);
          started.complete(Future<Unit>.async(ended => ASync.WithDelay(1, () => {
            effect.text = "";
            ended.complete(F.unit);
          })));
        }));
      }
    }

    /// <summary>The coin shop for one visit; leaving it runs onExit.</summary>
    public sealed class InitEphemeral : ScreenView {
      readonly Init init;
      readonly Action exit;

      /// <summary>
      /// base(init) shares init's game object and screen type, so this is the same screen shown
      /// with an exit action for this one visit.
      /// </summary>
      public InitEphemeral(Init init, Action onExit) : base(init) {
        this.init = init;
        exit = onExit;
      }

      public override void onEnter() { init.onEnter(); }
      /// <summary>
      /// Runs when ScreenController pops this screen off its stack; init's own onExit is not
      /// called.
      /// </summary>
      public override void onExit() { exit(); }
    }
  }

  public static class BuyBoxScreen {
    public sealed class Init : ScreenView {
      readonly Text info;
      readonly int price;
      readonly GameFreeBoxesModel freeBoxes;

      public Init(Transform parent, Subject<ScreenEvent> events, int price, GameFreeBoxesModel freeBoxes) : base(ScreensEnum.BuyBox, parent) {
        this.price = price;
        this.freeBoxes = freeBoxes;
        info = text("info");
        button("buy").subscribe(_ => events.push(new ScreenEventBuyBoxClicked()));
      }

      /// <summary>
      /// Refreshed on every entry, so the text tracks whether the day's free box has already been
      /// taken.
      /// </summary>
      public override void onEnter() { showAnimated(transform, freeBoxes.isFreeBoxAvailable); }

      public void showAnimated(Transform from, bool freeBox) {
        info.text = freeBox ? "A free box is waiting!" : $"Open a box for {price} coins";
      }
    }

    /// <summary>Completes true when the player wants more coins.</summary>
    public static Future<bool> notEnoughCoinsDialog(DialogFactory dialogFactory) {
      return ModalDialog.ask("Not enough coins.\nGet more?", "Yes", "No", dialogFactory.pool);
    }

    public static void notEnoughCoinsInfo(DialogFactory dialogFactory) { dialogFactory.createShortInfo("Not enough coins."); }
  }

  public static class LevelFinishedScreenWithCoins {
    /// <summary>After a win a prize box shows; opening it gives a locked car (Left) or coins (Right).</summary>
    public sealed class Init : LevelFinishedScreen.Init {
      readonly GameObject box;
      readonly Subject<Unit> boxShown = new Subject<Unit>();
      readonly Subject<Either<CarsSkinModel, int>> boxOpened = new Subject<Either<CarsSkinModel, int>>();

      public Init(Transform parent, FKRsStateModel state, IRxVal<WorldModel> world, int coins) : base(parent) {
        var b = ViewBuilder.button("box", transform);
        box = b.gameObject;
        b.onClick.subscribe(_ => {
          // Hiding the box first lets it be opened only once per show; show(true) makes it visible
          // again.
          box.SetActive(false);
          // The world is read at click time, so the box draws from whatever world is selected
          // then.
          boxOpened.push(state.openBox(world.value, coins));
        });
      }

      public IObservable<Unit> onBoxShown { get { return boxShown; } }
      public IObservable<Either<CarsSkinModel, int>> onBoxOpened { get { return boxOpened; } }

      public override void show(bool won) {
        base.show(won);
        // After a loss the box stays hidden and nothing is pushed to onBoxShown.
        box.SetActive(won);
        if (won) boxShown.push(F.unit);
      }
    }
  }
}

namespace Assets.Code.Screens.Lottery {
  public static class LotteryScreen {
    /// <summary>Opens a box: the free one if there is one, else one bought with coins.</summary>
    public sealed class Init : ScreenView {
      readonly FKRsStateModel state;
      readonly IRxVal<WorldModel> world;
      readonly FKRsGameConfig.Lottery config;
      readonly Text prize;

      public Init(Transform parent, FKRsStateModel state, IRxVal<WorldModel> world, FKRsGameConfig.Lottery config) : base(ScreensEnum.Lottery, parent) {
        this.state = state;
        this.world = world;
        this.config = config;
        prize = text("prize");
      }

      public void play() {
        // The free box is used first when available; otherwise boxPrice is taken through the coins
        // setter, which updates both the saved and the shown counts.
        if (state.gameFreeBoxes.isFreeBoxAvailable) state.gameFreeBoxes.take();
        else state.gameCoins.coins -= config.boxPrice;
        // fold gives the car text for a Left and the coin text for a Right.
        prize.text = state.openBox(world.value, config.prizeCoins).fold(car => $"You won the {car.iapData.name}!", coins => $"You won {coins} coins!");
      }
    }
  }
}

namespace Assets.Code.Currency {
  /// <summary>The coin counter, with its button to the coin shop.</summary>
  public sealed class GameCoinsView : MonoBehaviour {
    Text count;
    public UIClickForwarder buyButton { get; private set; }

    public static GameCoinsView create(Transform parent) {
      var view = ViewBuilder.obj("coins", parent).AddComponent<GameCoinsView>();
      view.count = view.gameObject.AddComponent<Text>();
      view.buyButton = ViewBuilder.button("buyCoins", view.transform);
      // The counter starts hidden, so whoever uses it has to activate it.
      view.gameObject.SetActive(false);
      return view;
    }

    public IObservable<Unit> onBuyCoinsClicked { get { return buyButton.onClick; } }
    public Vector3 iconPosition { get { return transform.position; } }

    /// <summary>
    /// Follows viewCoinsRx, not the saved coins, so the label can lag behind a change until
    /// viewCoins is set.
    /// </summary>
    public void bind(GameCoinsModel model) { model.viewCoinsRx.subscribe(c => count.text = "Coins: " + c); }
  }

  public static class BuyBoxButton {
    public sealed class Init {
      readonly UIClickForwarder button;
      public Init(Transform parent) { button = ViewBuilder.button("lottery", parent); }

      public IObservable<Unit> uiClick { get { return button.onClick; } }
      public Transform transform { get { return button.transform; } }
      public void setActive(bool active) { button.gameObject.SetActive(active); }
    }
  }
}

namespace Assets.Code.Daily {
  /// <summary>Coins once a day.</summary>
  public sealed class DailyRewardsModel {
    readonly GameCoinsModel coins;
    readonly int reward;
    readonly OncePerDay claimed = new OncePerDay("daily-reward-claimed-on");

    public DailyRewardsModel(GameCoinsModel coins, int reward) {
      this.coins = coins;
      this.reward = reward;
    }

    public bool isDailyRewardAvailable { get { return claimed.available; } }
    public string rewardText { get { return isDailyRewardAvailable ? $"Your daily reward: {reward} coins" : "Come back tomorrow!"; } }

    public void claim() {
      // Returns early once today's reward has been claimed, so repeated claims pay the reward only
      // once a day.
      if (!isDailyRewardAvailable) return;
      claimed.take();
      coins.coins += reward;
    }

    public void registerDConsole(DConsoleRegistrar r, DailyRewards.Init screen, ScreenController sc) {
      r.register("available", () => isDailyRewardAvailable);
      r.register("reset", claimed.reset);
      // Passes the screen active at that moment as next, so claiming from this entry returns to
      // that screen.
      r.register("show", () => sc.changeScreen(screen.updateForChangeScreen(sc.active.value)));
    }
  }

  public static class DailyRewards {
    /// <summary>Shows the day's reward; claiming it goes on to the next screen.</summary>
    public sealed class Init : ScreenView {
      readonly DailyRewardsModel model;
      readonly Text info;
      /// <summary>
      /// Set by updateForChangeScreen, which has to run before the claim button is clicked, or the
      /// change-screen event carries null.
      /// </summary>
      IUsableScreen next;

      public Init(Transform parent, DailyRewardsModel model, Subject<ScreenEvent> events) : base(ScreensEnum.DailyRewards, parent) {
        this.model = model;
        info = text("info");
        button("claim").subscribe(_ => {
          model.claim();
          // replace: true takes the reward screen off the stack, so back does not return to it.
          events.push(new ScreenEventChangeToScreen(next, replace: true));
        });
      }

      public IUsableScreen updateForChangeScreen(IUsableScreen next) {
        this.next = next;
        return this;
      }

      public override void onEnter() { info.text = model.rewardText; }
    }
  }
}

namespace Assets.Code.Sounds {
  /// <summary>Plays its sounds one after another on one source.</summary>
  public sealed class SoundSequence {
    /// <summary>
    /// Each instance makes its own GameObject to hold the AudioSource.
    /// </summary>
    readonly AudioSource source = new GameObject(nameof(SoundSequence)).AddComponent<AudioSource>();
    public void play(AudioClip clip) { source.PlayOneShot(clip); }
  }
}

namespace Assets.Code.Screens {
  public static class PonyCustomizeScreen {
    /// <summary>The ponies: an unlocked one is picked, a locked one reported.</summary>
    public sealed class Init : ScreenView {
      public readonly UIClickForwarder play, buyAll;
      readonly Subject<CarsSkinModel> lockedItemClick = new Subject<CarsSkinModel>();

      public Init(Transform parent, ImmutableArray<CarsSkinModel> items) : base(ScreensEnum.PonyCustomize, parent) {
        var selected = text("selected");
        foreach (var item in items) {
          var b = ViewBuilder.button(item.iapData.name, transform);
          // The label follows isUnlocked, so a later unlock updates the button's text.
          lockLabel(b.transform, item.iapData.name, item.isUnlocked);
          b.onClick.subscribe(_ => {
            // An unlocked pony updates the selected label here; a locked one goes out on
            // onLockedItemClick for the caller to handle.
            if (item.isUnlocked.value) selected.text = "Selected: " + item.iapData.name;
            else lockedItemClick.push(item);
          });
        }
        play = ViewBuilder.button("play", transform);
        buyAll = ViewBuilder.button("buyAll", transform);
      }

      public IObservable<CarsSkinModel> onLockedItemClick { get { return lockedItemClick; } }
    }
  }

  public interface IAdvancedScreenElement {
    void initAdvanced(AdvancedGameModel model);
  }

  public sealed class FuelView : MonoBehaviour, IAdvancedScreenElement {
    public void initAdvanced(AdvancedGameModel model) {
      var t = gameObject.AddComponent<Text>();
      // The text follows currentFuel, so each use, gain or refill shows up in it.
      model.currentFuel.subscribe(f => t.text = "Fuel: " + f);
    }
  }

  public static class LevelSelectScreenAdvanced {
    /// <summary>Level select with the fuel, the refill panel and a level's info panel.</summary>
    public sealed class Init : LevelSelectScreen.Init {
      readonly GameObject refillPanel, levelInfo;
      readonly Text levelInfoText;
      LevelNumber infoLevel;

      public Init(Transform parent, int levels, Subject<ScreenEvent> events) : base(parent, levels) {
        ViewBuilder.obj("fuel", transform).AddComponent<FuelView>();
        refillPanel = ViewBuilder.obj("refillPanel", transform);
        // Makes one button per Mode value, named refill plus the mode, e.g. refillWatchAd. Each
        // click pushes its own mode with the level_select screen name.
        foreach (ScreenEventRefillClicked.Mode mode in Enum.GetValues(typeof(ScreenEventRefillClicked.Mode)))
          ViewBuilder.button("refill" + mode, refillPanel.transform).onClick
            .subscribe(_ => events.push(new ScreenEventRefillClicked(mode, "level_select")));
        refillPanel.SetActive(false);
        levelInfo = ViewBuilder.obj("levelInfo", transform);
        levelInfoText = ViewBuilder.text("text", levelInfo.transform);
        ViewBuilder.button("start", levelInfo.transform).onClick.subscribe(_ => {
          levelInfo.SetActive(false);
          // Starts the level whose panel was last shown, through the same levelStart subject the
          // plain level buttons use.
          levelStart.push(infoLevel);
        });
        levelInfo.SetActive(false);
      }

      public void showRefillPanel() { refillPanel.SetActive(true); }
      public void hideRefillPanel() { refillPanel.SetActive(false); }

      /// <summary>
      /// Hides a panel left open on an earlier visit.
      /// </summary>
      public override void onEnter() { levelInfo.SetActive(false); }

      /// <summary>Past the world's last level there is no panel to show.</summary>
      public void showLevelInfoPanel(LevelNumber level) {
        // Levels count from 1, so with 10 levels, level 11 returns without a panel and infoLevel
        // keeps its old value.
        if (level.value > levels) return;
        infoLevel = level;
        levelInfoText.text = level.ToString();
        levelInfo.SetActive(true);
      }
    }
  }
}
