/*
 * Holds the game's saved state and the rules that change it. Cars and worlds have unlock flags
 * kept as player prefs. Coins have a saved count and a separately shown count. There are
 * once-a-day items, fuel, and a timer that unlocks cars in turn. Each unlock combines a shared
 * unlock-all value with the item's own stored flag, so views subscribe to isUnlocked rather than
 * to the stored flag. FKRsStateModel ties the coin, free box and daily reward models together and
 * decides what a box gives, while CarUnlocksController unlocks the first locked car of its list
 * each time its timer fires.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Cars;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Cars {
  /// <summary>A car (or pony) of a world.</summary>
  public sealed class CarBinding {
    public readonly string name, analyticsId;
    public readonly bool unlockedByDefault;

    public CarBinding(string name, bool unlockedByDefault) {
      this.name = name;
      // The lowercased id also names the car's unlock pref in CarsSkinModel, so renaming a car
      // changes that key and its saved unlock is no longer read back.
      analyticsId = "car_" + name.ToLowerInvariant();
      this.unlockedByDefault = unlockedByDefault;
    }
  }
}

namespace Assets.Code.Models {
  public struct LevelNumber {
    public readonly int value;
    public LevelNumber(int value) { this.value = value; }
    public LevelNumber next { get { return new LevelNumber(value + 1); } }
    public override string ToString() { return "Level " + value; }
  }

  public struct LevelCompletedData {
    public readonly bool won;
    public LevelCompletedData(bool won) { this.won = won; }
  }

  public sealed class GamePrefs {
    /// <summary>True until the game has been started once before.</summary>
    public readonly bool firstSession;

    public GamePrefs() {
      // The flag is read and then set at once, so only the first GamePrefs built while it is unset
      // sees firstSession true; a second instance in the same run sees false.
      var launched = PrefVal.player.boolean("launched", defaultValue: false, save: true);
      firstSession = !launched.value;
      launched.value = true;
    }
  }

  /// <summary>Unlocked by default, by unlock-all, or once unlocked for good.</summary>
  public sealed class CarsSkinModel {
    public readonly CarBinding iapData;
    readonly IRxRef<bool> unlockedRx;
    public readonly IRxVal<bool> isUnlocked;

    public CarsSkinModel(CarBinding car, IRxVal<bool> unlockedAll) {
      iapData = car;
      unlockedRx = PrefVal.player.boolean("car-unlocked-" + car.analyticsId, defaultValue: car.unlockedByDefault, save: true).toRxRef();
      // True when either unlock-all or this car's own stored flag is true.
      isUnlocked = RxVal.anyOf(SList4.create(unlockedAll, (IRxVal<bool>) unlockedRx));
    }

    public void unlock() { unlockedRx.value = true; }
  }

  /// <summary>Unlocked by default, by unlock-all, for good, or for a while.</summary>
  public sealed class WorldModel {
    public readonly string name;
    public readonly ImmutableArray<CarsSkinModel> carsSkinModels;
    readonly IRxRef<bool> permanent, timed = RxRef.a(false);
    float timedUntil;
    public readonly IRxVal<bool> isUnlocked;

    public WorldModel(WorldData data, IRxVal<bool> unlockedAll) {
      name = data.name;
      carsSkinModels = data.cars.Select(c => new CarsSkinModel(c, unlockedAll)).ToImmutableArray();
      // Keyed by the world's name, so renaming a world loses its saved permanent unlock.
      permanent = PrefVal.player.boolean("world-unlocked-" + name, defaultValue: data.unlockedByDefault, save: true).toRxRef();
      isUnlocked = RxVal.anyOf(new[] { unlockedAll, permanent, timed });
    }

    public void unlockTimed(float seconds) {
      timedUntil = Time.time + seconds;
      timed.value = true;
      // Every call schedules its own check, and later calls move timedUntil forward, so a check
      // keeps timed true while a later unlock is still running. E.g. unlockTimed(60) at t=0 and
      // again at t=30 set timedUntil to 90; the check near t=60 leaves timed true, and the one
      // near t=90 sets it false. The 0.001 margin lets the latest call's own check read false when
      // it fires right at timedUntil.
      ASync.WithDelay(seconds, () => timed.value = Time.time < timedUntil - 0.001f);
    }

    public void unlockPermanently() { permanent.value = true; }
  }

  /// <summary>The coins saved, and the coins shown, which may lag behind an effect.</summary>
  public sealed class GameCoinsModel {
    readonly PrefVal<int> saved = PrefVal.player.create("coins", 0, SerializedRW.integer);
    public readonly IRxRef<int> viewCoinsRx;

    public GameCoinsModel() { viewCoinsRx = RxRef.a(saved.value); }

    public int savedCoins { get { return saved.value; } set { saved.value = value; } }
    public int viewCoins { set { viewCoinsRx.value = value; } }

    public int coins {
      get { return savedCoins; }
      // Writes both counts, so the shown coins jump to the saved value with no effect in between.
      set { savedCoins = viewCoins = value; }
    }
  }

  /// <summary>Something had once a day, kept as the day it was last had.</summary>
  public sealed class OncePerDay {
    readonly PrefVal<string> takenOn;
    public OncePerDay(string key) { takenOn = PrefVal.player.create(key, "", SerializedRW.str); }

    static string today { get { return DateTime.Today.ToString("yyyy-MM-dd"); } }
    /// <summary>
    /// Compares local dates as text, so an item becomes available again after midnight or after
    /// reset().
    /// </summary>
    public bool available { get { return takenOn.value != today; } }
    public void take() { takenOn.value = today; }
    public void reset() { takenOn.value = ""; }
  }

  /// <summary>One free box a day.</summary>
  public sealed class GameFreeBoxesModel {
    readonly OncePerDay box = new OncePerDay("free-box-taken-on");

    public bool isFreeBoxAvailable { get { return box.available; } }
    public void take() { box.take(); }
  }

  public sealed class FKRsStateModel {
    static readonly System.Random random = new System.Random();
    public readonly GameCoinsModel gameCoins;
    public readonly GameFreeBoxesModel gameFreeBoxes;
    public readonly Daily.DailyRewardsModel dailyRewardsModel;

    public FKRsStateModel(GameCoinsModel gameCoins, GameFreeBoxesModel gameFreeBoxes, Daily.DailyRewardsModel dailyRewardsModel) {
      this.gameCoins = gameCoins;
      this.gameFreeBoxes = gameFreeBoxes;
      this.dailyRewardsModel = dailyRewardsModel;
    }

    /// <summary>A box's prize: one of the world's locked cars, or coins when a coin is tossed or none is locked.</summary>
    public Either<CarsSkinModel, int> openBox(WorldModel world, int coins) {
      var locked = world.carsSkinModels.Where(c => !c.isUnlocked.value).ToList();
      // A car is chosen half the time when at least one is locked; a world with every car unlocked
      // always pays coins.
      if (locked.Count > 0 && random.Next(2) == 0) {
        var car = locked[random.Next(locked.Count)];
        car.unlock();
        return Either<CarsSkinModel, int>.Left(car);
      }
      // Goes through the coins setter, so both the saved and the shown counts rise.
      gameCoins.coins += coins;
      return Either<CarsSkinModel, int>.Right(coins);
    }
  }

  /// <summary>Unlocks the next locked car each time its timer runs out; coins skip the wait.</summary>
  public sealed class CarUnlocksController {
    readonly ImmutableArray<CarsSkinModel> cars;
    readonly FKRsGameConfig config;
    float unlockAt;
    int generation;

    public CarUnlocksController(ImmutableArray<CarsSkinModel> cars, FKRsGameConfig config) {
      this.cars = cars;
      this.config = config;
      restart();
    }

    /// <summary>
    /// The first locked car in array order, or none once every car is unlocked.
    /// </summary>
    public Option<CarsSkinModel> current { get { return F.opt(cars.FirstOrDefault(c => !c.isUnlocked.value)); } }

    public Duration remainingUnlockTime {
      // Milliseconds left, floored at zero: unlockAt 100 with Time.time 40 gives 60000.
      get { return new Duration((int) (Math.Max(0, unlockAt - Time.time) * 1000)); }
    }

    /// <summary>The coins for each minute, or part of one, still to wait.</summary>
    public int currentPrice {
      get { return (int) Math.Ceiling(remainingUnlockTime.seconds / 60) * config.coins.carUnlockCoinsPerMinute; }
    }

    void restart() {
      unlockAt = Time.time + config.generalKids.carUnlockSeconds;
      // Bumping generation makes every earlier scheduled callback see a mismatch and do nothing,
      // so only the latest restart can unlock a car.
      var g = ++generation;
      ASync.WithDelay(config.generalKids.carUnlockSeconds, () => { if (g == generation) setTimerToZero(); });
    }

    public void setTimerToZero() {
      // Unlocks the current car if there is one, then starts a fresh full-length wait for the
      // next.
      foreach (var car in current) car.unlock();
      restart();
    }
  }

  /// <summary>Fuel: a level takes one, a win may give one, a refill fills it.</summary>
  public sealed class AdvancedGameModel {
    readonly AdvancedSettings settings;
    readonly IRxRef<int> fuel;

    public AdvancedGameModel(AdvancedSettings settings, DataForGameTypeAdvanced data) {
      this.settings = settings;
      fuel = PrefVal.player.create("fuel", settings.maxFuel, SerializedRW.integer).toRxRef();
    }

    public bool rewardFuelOnWin { get { return settings.rewardFuelOnWin; } }
    public IRxVal<int> currentFuel { get { return fuel; } }

    /// <summary>
    /// Each change to fuel is clamped to the range 0 to maxFuel.
    /// </summary>
    public void gotFuel() { fuel.value = Math.Min(settings.maxFuel, fuel.value + 1); }
    public void fullRefill() { fuel.value = settings.maxFuel; }
    public void useFuel() { fuel.value = Math.Max(0, fuel.value - 1); }
  }
}
