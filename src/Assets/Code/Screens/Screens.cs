/*
 * Defines the screen identities, the screen events and the screen base class, plus
 * ScreenController, which keeps a stack of screens and shows only the top one. Each ScreenView
 * makes a hidden object under its parent. The controller activates a screen and calls its onEnter
 * when it becomes the top, and calls onExit only when the screen is popped, not when another
 * screen is pushed over it. Screens expose clicks as observables or subjects for the game flow to
 * subscribe to. ScreensBinding builds the screens every flavor shares and holds the flavor's own
 * car select, level select and level finished screens as reactive values.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Cars;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Components.UI;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.dispose;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.enums {
  public enum ScreensEnum {
    Start, WorldSelect, WorldUnlock, CarSelect, CarUnlock, LevelSelect, Level_01, LevelFinished, Lottery, BuyCoins,
    BuyBox, DailyRewards, PonyCustomize
  }
}

namespace Assets.Code.Screens.Events {
  public abstract class ScreenEvent {
    /// <summary>
    /// Events without fields show just their type name when printed.
    /// </summary>
    public override string ToString() { return GetType().Name; }
  }

  public sealed class ScreenEventRefillClicked : ScreenEvent {
    public enum Mode { Free, Buy, WatchAd }
    public readonly Mode mode;
    public readonly string analyticsScreenName;

    public ScreenEventRefillClicked(Mode mode, string analyticsScreenName) {
      this.mode = mode;
      this.analyticsScreenName = analyticsScreenName;
    }

    public override string ToString() { return $"{nameof(ScreenEventRefillClicked)}({mode}, {analyticsScreenName})"; }
  }

  public sealed class ScreenEventBuyBoxClicked : ScreenEvent {}

  public sealed class ScreenEventNeedMoreCoins : ScreenEvent {
    /// <summary>
    /// One shared instance, since the event carries no data.
    /// </summary>
    public static readonly ScreenEventNeedMoreCoins instance = new ScreenEventNeedMoreCoins();
  }

  public sealed class ScreenEventChangeToScreen : ScreenEvent {
    public readonly IUsableScreen screen;
    /// <summary>The new screen takes the place of the active one, with no way back to it.</summary>
    public readonly bool replace;

    public ScreenEventChangeToScreen(IUsableScreen screen, bool replace = false) {
      this.screen = screen;
      this.replace = replace;
    }
  }

  public sealed class AE_UIButtonClick : AnalyticsEvent {
    public AE_UIButtonClick(string button, string world) : base(
      "UI Button Click", new System.Collections.Generic.Dictionary<string, string> { { "button", button }, { "world", world ?? "" } }
    ) {}
  }
}

namespace Assets.Code.Screens {
  public interface IScreen {
    GameObject gameObject { get; }
  }

  public interface IUsableScreen : IScreen {
    ScreensEnum screenType { get; }
  }

  public static class UsableScreenExts {
    public static bool isScreenNameInList(this IUsableScreen s, ImmutableArray<ScreensEnum> list) { return list.Contains(s.screenType); }
    /// <summary>
    /// Every screen but Start has back enabled, whatever the flavor.
    /// </summary>
    public static bool backButtonEnabled(this IUsableScreen s, GameFlavor flavor) { return s.screenType != ScreensEnum.Start; }
  }

  /// <summary>A screen: an object named after its type, hidden until the screen controller shows it.</summary>
  public class ScreenView : IUsableScreen {
    public GameObject gameObject { get; }
    public ScreensEnum screenType { get; }

    public ScreenView(ScreensEnum type, Transform parent) {
      screenType = type;
      // Named after the enum value, e.g. WorldSelect, and hidden until the controller enters it.
      gameObject = ViewBuilder.obj(type.ToString(), parent);
      gameObject.SetActive(false);
    }

    /// <summary>
    /// Shares the other view's object and type without making a new one, for wrappers that give a
    /// screen different onEnter and onExit behavior.
    /// </summary>
    protected ScreenView(ScreenView of) {
      screenType = of.screenType;
      gameObject = of.gameObject;
    }

    protected Transform transform { get { return gameObject.transform; } }
    protected IObservable<Unit> button(string name) { return ViewBuilder.button(name, transform).onClick; }
    protected Text text(string name, string s = "") { return ViewBuilder.text(name, transform, s); }

    /// <summary>A button's label: its name, marked while it is locked.</summary>
    protected static IDisposable lockLabel(Transform button, string name, IRxVal<bool> isUnlocked) {
      var label = ViewBuilder.text("label", button);
      // Returns the subscription, so a screen that rebuilds its buttons can dispose the old
      // labels, as CarSelectScreen does.
      return isUnlocked.subscribe(unlocked => label.text = name + (unlocked ? "" : " (locked)"));
    }

    /// <summary>Called when the screen becomes active, and when it is left for good.</summary>
    public virtual void onEnter() {}
    public virtual void onExit() {}
  }

  /// <summary>A text that shows what f gives, anew each frame.</summary>
  public sealed class LiveText : MonoBehaviour {
    public Fn<string> f;
    Text t;

    void Update() {
      // The Text is added on the first frame, so f has to be set before the object's first update.
      if (t == null) t = gameObject.AddComponent<Text>();
      t.text = f();
    }
  }

  /// <summary>Shows one screen at a time and keeps the way back.</summary>
  public sealed class ScreenController {
    public sealed class IgnoreBackClicks {
      public bool value;
    }

    /// <summary>
    /// The way back: the last entry is the visible screen, and the ones before it are hidden but
    /// kept.
    /// </summary>
    readonly System.Collections.Generic.List<IUsableScreen> stack = new System.Collections.Generic.List<IUsableScreen>();
    readonly IRxRef<IUsableScreen> _active;
    readonly IgnoreBackClicks ignoreBackClicks;
    public readonly Subject<ScreenEvent> eventStream;

    public ScreenController(IUsableScreen first, Subject<ScreenEvent> eventStream, IgnoreBackClicks ignoreBackClicks) {
      this.eventStream = eventStream;
      this.ignoreBackClicks = ignoreBackClicks;
      stack.Add(first);
      _active = RxRef.a(first);
      // The first screen is entered at once, so its onEnter runs during construction.
      enter(first);
    }

    public IRxVal<IUsableScreen> active { get { return _active; } }

    static void enter(IUsableScreen s) {
      s.gameObject.SetActive(true);
      // A screen that is not a ScreenView is only activated, with no onEnter.
      var v = s as ScreenView;
      if (v != null) v.onEnter();
    }

    void show(IUsableScreen s) {
      enter(s);
      // active changes after onEnter, so during onEnter it still reports the previous screen.
      _active.value = s;
    }

    public void changeScreen(IUsableScreen s) {
      // The covered screen is hidden but gets no onExit, since it stays on the stack to be shown
      // again.
      stack.Last().gameObject.SetActive(false);
      stack.Add(s);
      show(s);
    }

    void pop() {
      var top = stack.Last();
      stack.RemoveAt(stack.Count - 1);
      top.gameObject.SetActive(false);
      var v = top as ScreenView;
      // onExit runs only here, for screens that leave the stack.
      if (v != null) v.onExit();
    }

    /// <summary>Back until s is on top; when s is not on the way back, it becomes the only screen.</summary>
    public void backTo(IUsableScreen s) {
      // Checked before popping, because the loop removes the entries it would look in.
      var found = stack.Contains(s);
      while (stack.Count > 0 && stack.Last() != s) pop();
      if (!found) stack.Add(s);
      show(s);
    }

    /// <summary>The top screen gives way to s, with no way back to it.</summary>
    public void replaceScreen(IUsableScreen s) {
      // Only the top screen gets onExit; the screens below it stay as they were.
      pop();
      stack.Add(s);
      show(s);
    }

    public void realBack() {
      // With one screen left there is nothing to go back to.
      if (stack.Count < 2) return;
      pop();
      show(stack.Last());
    }

    public void userClickedBack() {
      // The flag object is shared with whoever built the controller, so they can block back clicks
      // without touching the controller.
      if (!ignoreBackClicks.value) realBack();
    }
  }

  public sealed class StartScreen : ScreenView {
    public readonly IObservable<Unit> play;
    public readonly UIClickForwarder noAds;
    public readonly Transform moreGames;

    public StartScreen(Transform parent) : base(ScreensEnum.Start, parent) {
      play = button("play");
      noAds = ViewBuilder.button("noAds", transform);
      // noAds starts hidden; other code decides when it shows.
      noAds.gameObject.SetActive(false);
      moreGames = ViewBuilder.obj("moreGames", transform).transform;
    }
  }

  public sealed class WorldSelectScreen : ScreenView {
    public readonly Subject<WorldModel> worldClicked = new Subject<WorldModel>();

    public WorldSelectScreen(Transform parent, ImmutableArray<WorldModel> worlds) : base(ScreensEnum.WorldSelect, parent) {
      foreach (var w in worlds) {
        var b = ViewBuilder.button(w.name, transform);
        lockLabel(b.transform, w.name, w.isUnlocked);
        // Locked worlds are pushed too, so the subscriber has to check isUnlocked.
        b.onClick.subscribe(_ => worldClicked.push(w));
      }
    }
  }

  public sealed class WorldUnlockScreen : ScreenView {
    public readonly IObservable<Unit> watchVideo;
    public readonly Subject<Unit> watchedIncentivized = new Subject<Unit>();
    public readonly UIClickForwarder buyWithCoins;
    public readonly Text coinPrice;

    public WorldUnlockScreen(Transform parent) : base(ScreensEnum.WorldUnlock, parent) {
      text("title", "This world is locked");
      watchVideo = button("watchVideo");
      buyWithCoins = ViewBuilder.button("buyWithCoins", transform);
      coinPrice = ViewBuilder.text("coinPrice", buyWithCoins.transform);
      // Hidden at start, along with its price label.
      buyWithCoins.gameObject.SetActive(false);
    }
  }

  public static class CarSelectScreen {
    /// <summary>The car unlock timer's controls; only where cars unlock over time.</summary>
    public sealed class CarUnlocksData {
      public readonly IObservable<Unit> unlockAllContent, unlockCarWithCoins;
      public readonly CarUnlocksController controller;

      public CarUnlocksData(IObservable<Unit> unlockAllContent, IObservable<Unit> unlockCarWithCoins, CarUnlocksController controller) {
        this.unlockAllContent = unlockAllContent;
        this.unlockCarWithCoins = unlockCarWithCoins;
        this.controller = controller;
      }

      public Option<CarsSkinModel> currentUnlockableCar { get { return controller.current; } }
    }

    /// <summary>Lists the selected world's cars; an unlocked one is picked.</summary>
    public sealed class Init : ScreenView {
      readonly IRxVal<WorldModel> world;
      readonly Transform cars;
      readonly DisposableTracker labels = new DisposableTracker();
      public readonly Subject<CarsSkinModel> carClicked = new Subject<CarsSkinModel>();
      public readonly CarUnlocksData carUnlocksData;

      public Init(Transform parent, IRxVal<WorldModel> world, Option<CarUnlocksController> unlocks) : base(ScreensEnum.CarSelect, parent) {
        this.world = world;
        cars = ViewBuilder.obj("cars", transform).transform;
        // Runs at most once. With no controller, carUnlocksData stays null and no timer or unlock
        // buttons are made.
        foreach (var c in unlocks) {
          var timer = ViewBuilder.obj("unlockTimer", transform).AddComponent<LiveText>();
          // Redrawn every frame: the first locked car with its seconds left, or All cars unlocked.
          timer.f = () => c.current.fold("All cars unlocked", car => $"{car.iapData.name} unlocks in {c.remainingUnlockTime.seconds:0}s");
          carUnlocksData = new CarUnlocksData(button("unlockAll"), button("unlockCar"), c);
        }
      }

      public override void onEnter() {
        // Clears the buttons and label subscriptions from the previous visit so the list matches
        // the world selected now.
        for (var i = cars.childCount - 1; i >= 0; i--) UnityEngine.Object.Destroy(cars.GetChild(i).gameObject);
        labels.Dispose();
        foreach (var car in world.value.carsSkinModels) {
          var b = ViewBuilder.button(car.iapData.name, cars);
          labels.track(lockLabel(b.transform, car.iapData.name, car.isUnlocked));
          // Clicks on locked cars are ignored here.
          b.onClick.subscribe(_ => { if (car.isUnlocked.value) carClicked.push(car); });
        }
      }
    }
  }

  public static class LevelSelectScreen {
    public class Init : ScreenView {
      public readonly Subject<LevelNumber> levelStart = new Subject<LevelNumber>();
      public readonly int levels;

      public Init(Transform parent, int levels) : base(ScreensEnum.LevelSelect, parent) {
        this.levels = levels;
        for (var i = 1; i <= levels; i++) {
          // A fresh LevelNumber on each pass, so each click pushes its own level rather than the
          // last value of i.
          var n = new LevelNumber(i);
          button("level " + i).subscribe(_ => levelStart.push(n));
        }
      }
    }
  }

  /// <summary>The level being played; win and lose finish it.</summary>
  public sealed class LevelScreen : ScreenView {
    readonly Text info;
    public readonly IObservable<bool> completed;

    public LevelScreen(Transform parent) : base(ScreensEnum.Level_01, parent) {
      info = text("info");
      // Win maps to true and lose to false on one stream.
      completed = new[] { button("win").map(_ => true), button("lose").map(_ => false) }.joinAll();
    }

    public void load(LevelNumber level, WorldModel world, Option<CarBinding> car) {
      // car.fold adds the car's name only when a car is given.
      info.text = $"{world.name}, level {level.value}" + car.fold("", c => ", car " + c.name);
    }
  }

  public static class LevelFinishedScreen {
    public class Init : ScreenView {
      readonly Text result;
      public readonly IObservable<Unit> next;

      public Init(Transform parent) : base(ScreensEnum.LevelFinished, parent) {
        result = text("result");
        next = button("next");
      }

      /// <summary>
      /// Subclasses call this first and then add their own parts, as LevelFinishedScreenWithCoins
      /// does with its box.
      /// </summary>
      public virtual void show(bool won) { result.text = won ? "You won!" : "Try again!"; }
    }
  }

  /// <summary>The screens every flavor has; the flavor gives its car select, level select and level finished.</summary>
  public sealed class ScreensBinding {
    public readonly Transform root;
    public readonly StartScreen start;
    public readonly WorldSelectScreen worldSelect;
    public readonly WorldUnlockScreen worldUnlock;
    public readonly LevelScreen level;
    public readonly IRxVal<CarSelectScreen.Init> carSelect;
    public readonly IRxVal<LevelSelectScreen.Init> levelSelect;
    public readonly IRxVal<LevelFinishedScreen.Init> levelFinished;
    public readonly Transform settingsButton;
    public readonly UIClickForwarder backButton;

    public ScreensBinding(
      Transform root, ImmutableArray<WorldModel> worlds, CarSelectScreen.Init carSelect,
      LevelSelectScreen.Init levelSelect, LevelFinishedScreen.Init levelFinished
    ) {
      this.root = root;
      start = new StartScreen(root);
      worldSelect = new WorldSelectScreen(root, worlds);
      worldUnlock = new WorldUnlockScreen(root);
      level = new LevelScreen(root);
      // The flavor screens are held as reactive values and read through value, as all does.
      this.carSelect = RxRef.a(carSelect);
      this.levelSelect = RxRef.a(levelSelect);
      this.levelFinished = RxRef.a(levelFinished);
      settingsButton = ViewBuilder.obj("settings", root).transform;
      backButton = ViewBuilder.button("back", root);
    }

    public IScreen[] all {
      // Reads the current flavor screens on each call.
      get { return new IScreen[] { start, worldSelect, worldUnlock, level, carSelect.value, levelSelect.value, levelFinished.value }; }
    }
  }

  /// <summary>The rate-us popup: rating opens the game's store page.</summary>
  public sealed class RateUs {
    readonly GameObject popup;

    public RateUs(Transform parent) {
      popup = ViewBuilder.obj(nameof(RateUs), parent);
      ViewBuilder.text("text", popup.transform, "Do you like the game? Rate us!");
      ViewBuilder.button("rate", popup.transform).onClick.subscribe(_ => {
        popup.SetActive(false);
        // The popup hides before the store page opens.
        openStorePage(GeneratedBuildInfo.bundleIdentifier);
      });
      ViewBuilder.button("later", popup.transform).onClick.subscribe(_ => popup.SetActive(false));
      popup.SetActive(false);
    }

    public void show() { popup.SetActive(true); }

    /// <summary>
    /// Builds the store page address from the bundle identifier and opens it with
    /// Application.OpenURL.
    /// </summary>
    public static void openStorePage(string bundleIdentifier) { Application.OpenURL("market://details?id=" + bundleIdentifier); }
  }
}
