/*
 * Holds the fixed content of each flavor. forFlavor picks a DataForGameType subclass, whose
 * constructor sets its worlds and cars and whose allIAPs adds its own products after the base
 * class's full-game product. Each product is built by writing a JSON string and parsing it with
 * JsonUtility, the way a product would be read from an asset. WorldData passes true for the first
 * car of each world and false for the rest.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Cars;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace Assets.Code.GameType {
  /// <summary>
  /// The host parses member names from its first argument, so these names are the command-line
  /// values.
  /// </summary>
  public enum GameFlavor { FKRs, Advanced, MyLittlePony }

  public sealed class WorldData {
    public readonly string name;
    public readonly bool unlockedByDefault;
    public readonly ImmutableArray<CarBinding> cars;

    public WorldData(string name, bool unlockedByDefault, params string[] cars) {
      this.name = name;
      this.unlockedByDefault = unlockedByDefault;
      // Select's index makes only the car at position 0 get true; City gives Taxi true and Bus and
      // Police false, and an empty car list gives no bindings.
      this.cars = cars.Select((c, i) => new CarBinding(c, i == 0)).ToImmutableArray();
    }
  }

  public sealed class GameIAPs {
    public readonly SweetPricingIAP fullGame = new SweetPricingIAP(DataForGameType.iap<IAP>("full_game", 499, false));
  }

  public sealed class GamePrefabs {
    public readonly string dialogPrefab = "Dialog";
  }

  /// <summary>The data a flavor ships: its worlds and cars, levels, purchases and prefabs.</summary>
  public class DataForGameType {
    public readonly ImmutableArray<WorldData> worlds;
    /// <summary>
    /// Every flavor has 3 levels; the level-select screens get this value through
    /// MainControllerCommon.levels.
    /// </summary>
    public readonly int levels = 3;
    public readonly GameIAPs gameIAPs = new GameIAPs();
    public readonly GamePrefabs gamePrefabs = new GamePrefabs();

    protected DataForGameType(params WorldData[] worlds) { this.worlds = worlds.ToImmutableArray(); }

    /// <summary>
    /// The default branch covers FKRs and also any value not listed, such as an out-of-range cast.
    /// </summary>
    public static DataForGameType forFlavor(GameFlavor flavor) {
      switch (flavor) {
        case GameFlavor.Advanced: return new DataForGameTypeAdvanced();
        case GameFlavor.MyLittlePony: return new DataForGameTypePony();
        default: return new DataForGameTypeFKR();
      }
    }

    /// <summary>A product as the engine would load it from its asset.</summary>
    public static A iap<A>(string sku, int euroCents, bool consumable, string more = "") where A : IAP {
      // For example, iap("full_game", 499, false) yields
      // {"androidSku":"full_game","priceEuroCents":499,"_consumable":false,"defaultLanguageListing":{"title":"full_game"}}.
      // The more string is spliced in after _consumable, so it must begin with a comma.
      return JsonUtility.FromJson<A>(
        $"{{\"androidSku\":\"{sku}\",\"priceEuroCents\":{euroCents},\"_consumable\":{(consumable ? "true" : "false")}{more}," +
        $"\"defaultLanguageListing\":{{\"title\":\"{sku}\"}}}}"
      );
    }

    /// <summary>
    /// Each product's label is its field path; overrides concatenate onto the base sequence, so the
    /// full game always comes first.
    /// </summary>
    public virtual IEnumerable<UnvalidatedIAP> allIAPs() {
      yield return new UnvalidatedIAP("gameIAPs.fullGame", gameIAPs.fullGame);
    }
  }

  public sealed class CurrencyModule {
    /// <summary>
    /// Each pack is a price in cents, an amount and an extra amount; coins_500, for example, costs
    /// 399 cents and gives 500 plus 100 extra.
    /// </summary>
    public readonly ImmutableArray<IAPWithAmountAndExtraAmount> buyCoins = ImmutableArray.Create(
      coins("coins_100", 99, 100, 0), coins("coins_500", 399, 500, 100), coins("coins_1500", 999, 1500, 500)
    );

    static IAPWithAmountAndExtraAmount coins(string sku, int cents, int amount, int extra) {
      return DataForGameType.iap<IAPWithAmountAndExtraAmount>(sku, cents, true, $",\"_amount\":{amount},\"_extraAmount\":{extra}");
    }
  }

  /// <summary>The voice-over's clips; the clips are blank placeholders.</summary>
  public sealed class VoiceOver {
    public readonly Option<AudioClip> boxShownSound = new AudioClip("vo_box_shown").some(),
      wonCarSound = new AudioClip("vo_won_car").some(), wonCoinsSound = new AudioClip("vo_won_coins").some();
    public readonly AudioClip levelSelectedSound = new AudioClip("vo_level_selected"),
      startScreenSound = new AudioClip("vo_start_screen"), carScreenSound = new AudioClip("vo_car_screen"),
      levelScreenSound = new AudioClip("vo_level_screen");
    public readonly float startSoundDelay = 1;
  }

  public sealed class DataForGameTypeFKR : DataForGameType {
    public readonly CurrencyModule currencyModule = new CurrencyModule();
    public readonly Option<VoiceOver> voiceOver = new VoiceOver().some();

    public DataForGameTypeFKR() : base(
      new WorldData("City", true, "Taxi", "Bus", "Police"), new WorldData("Farm", true, "Tractor", "Truck"),
      new WorldData("Space", false, "Rocket", "Rover")
    ) {}

    public override IEnumerable<UnvalidatedIAP> allIAPs() {
      // The labels are indexed from 0, giving currencyModule.buyCoins[0] through [2] for the three
      // packs.
      return base.allIAPs().Concat(currencyModule.buyCoins.Select((c, i) =>
        new UnvalidatedIAP($"currencyModule.buyCoins[{i}]", new SweetPricingIAP(c))));
    }
  }

  public sealed class DataForGameTypeAdvanced : DataForGameType {
    public readonly IAP refillFuel = iap<IAP>("refill_fuel", 99, true);
    public readonly Option<SweetPricingGroup> refillFuelSweetPricing = F.none<SweetPricingGroup>();

    public DataForGameTypeAdvanced() : base(
      new WorldData("Desert", true, "Buggy", "Jeep"), new WorldData("Mountains", false, "Monster truck", "Bike")
    ) {}

    public override IEnumerable<UnvalidatedIAP> allIAPs() {
      // Yield turns the single refill product into a one-item sequence so it can be concatenated.
      return base.allIAPs().Concat(new UnvalidatedIAP("refillFuel", new SweetPricingIAP(refillFuel)).Yield());
    }
  }

  /// <summary>
  /// This class does not override allIAPs, so its only product is the full game.
  /// </summary>
  public sealed class DataForGameTypePony : DataForGameType {
    public DataForGameTypePony() : base(
      new WorldData("Meadow", true, "Sparkle", "Daisy", "Comet"), new WorldData("Castle", false, "Luna", "Star")
    ) {}
  }
}
