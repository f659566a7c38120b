/*
 * Holds configuration with default values: settings shared by all flavors, plus classes that are
 * marked IGameSpecificConfig and carry one flavor's own settings. Main creates GameConfigCommon
 * and, for FKRs or Advanced, the matching flavor class; the main controllers then pass their
 * values to the screens, the ads part and the models.
 */
using System.Collections.Immutable;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELGame.Configuration;

namespace Assets.Code.Configuration {
  /// <summary>Settings every flavor shares; the values are the ones the game ships.</summary>
  public sealed class GameConfigCommon {
    public sealed class Init {
      /// <summary>0 starts the ads at load, N at the N-th level load.</summary>
      public int initLORVARELAdsAtNthLevelLoad = 0;
    }

    public readonly Init init = new Init();
    /// <summary>
    /// Both flags go into the screens args; when useParentalGate is set, a purchase first asks a
    /// multiplication question.
    /// </summary>
    public bool useParentalGate = false, useFirstSessionExperience = false;
  }

  public interface IGameSpecificConfig {}

  public sealed class AdvancedSettings {
    public int maxFuel = 3;
    public bool rewardFuelOnWin = true;
  }

  public sealed class AdvancedMotoGameConfig : IImmediateConfig, IGameSpecificConfig {
    public readonly AdvancedSettings advancedSettings = new AdvancedSettings();
  }

  public sealed class FKRsGameConfig : IImmediateConfig, IGameSpecificConfig {
    public sealed class Lottery {
      /// <summary>
      /// boxPrice goes to the buy-box screen, and the whole Lottery object goes to the lottery
      /// screen.
      /// </summary>
      public int boxPrice = 50, prizeCoins = 30;
    }

    public sealed class Coins {
      public ImmutableArray<ScreensEnum> screensToShowBuyBox = ImmutableArray.Create(ScreensEnum.WorldSelect, ScreensEnum.CarSelect);
      public readonly Lottery lottery = new Lottery();
      /// <summary>
      /// levelBoxCoins goes to the level-finished screen and dailyRewardCoins goes to
      /// DailyRewardsModel.
      /// </summary>
      public int worldCoinPrice = 200, carUnlockCoinsPerMinute = 10, levelBoxCoins = 10, dailyRewardCoins = 50;
    }

    public sealed class GeneralKids {
      public float worldUnlockDuration = 300, carUnlockSeconds = 180;
    }

    public readonly Coins coins = new Coins();
    public readonly GeneralKids generalKids = new GeneralKids();
  }

  /// <summary>Whether the player allowed collecting data.</summary>
  public struct DataCollectionAllowed {
    public readonly bool allowed;
    /// <summary>
    /// Main always builds this with true.
    /// </summary>
    public DataCollectionAllowed(bool allowed) { this.allowed = allowed; }
  }
}
