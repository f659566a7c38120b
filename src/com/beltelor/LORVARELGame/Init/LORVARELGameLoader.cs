/*
 * Holds the loader's delayed start-up pieces. DelayedInitSubsystem pairs a future with a start
 * action that runs its init at most once. map derives new subsystems that share that same start
 * action, so starting any one of them starts the root. ParseConfigsStageResult bundles the parsed
 * configs, the config subsystems and the device's geocoding, and it builds the ads subsystem on
 * request; none of it starts until a caller invokes tryInit.
 */
using System;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Utilities;

namespace com.beltelor.LORVARELGame.Init {
  /// <summary>A part that starts on tryInit; its future completes once it is up.</summary>
  public interface IDelayedInitSubsystem<A> {
    Future<A> future { get; }
    void tryInit();
    /// <summary>Up when this one is and f gives a value; never when f gives None.</summary>
    IDelayedInitSubsystem<B> map<B>(string name, Fn<A, Option<B>> f);
  }

  /// <summary>
  /// start and future are fixed at construction, and the private constructor leaves create and map
  /// as the ways to build one.
  /// </summary>
  public sealed class DelayedInitSubsystem<A> : IDelayedInitSubsystem<A> {
    readonly Action start;
    public Future<A> future { get; }

    DelayedInitSubsystem(Future<A> future, Action start) {
      this.future = future;
      this.start = start;
    }

    /// <summary>init runs on the first tryInit only.</summary>
    public static IDelayedInitSubsystem<A> create(Fn<Future<A>> init) {
      // The promise escapes the async callback into this local so the start action can complete
      // the future later; started, shared by that closure, makes a second tryInit return early, so
      // init runs at most once.
      Promise<A> promise = null;
      var started = false;
      return new DelayedInitSubsystem<A>(Future<A>.async(p => promise = p), () => {
        if (started) return;
        started = true;
        // The future completes with whatever init's future completes with; if that never
        // completes, neither does this one.
        init().onComplete(a => promise.complete(a));
      });
    }

    public void tryInit() { start(); }

    public IDelayedInitSubsystem<B> map<B>(string name, Fn<A, Option<B>> f) {
      // The derived future waits for this one. For Some(b) it completes with b; for None it logs
      // "name: no value" and stays unfulfilled forever, so map("xpromo", f) with f giving None
      // logs "xpromo: no value". Passing the same start means tryInit on the result runs the
      // parent's init.
      return new DelayedInitSubsystem<B>(future.flatMap(a => f(a).fold(() => {
        Log.error(name + ": no value");
        return Future<B>.unfulfilled;
      }, Future.successful)), start);
    }
  }

  public static class LORVARELGameLoader {
    public struct ImmediateConfigs<C, I> {
      public readonly C gameCommon;
      public readonly I game;

      public ImmediateConfigs(C gameCommon, I game) {
        this.gameCommon = gameCommon;
        this.game = game;
      }
    }

    /// <summary>What the loader has once the configs are parsed.</summary>
    public interface IParseConfigsStageResult<C, I> {
      Option<GeocodeResult> deviceGeocoding { get; }
      IDelayedInitSubsystem<LORVARELConfig> lorvarelCfgSubsystem { get; }
      IDelayedInitSubsystem<TLPXPromoConfig> lorvarelXPromoCfgSubsystem { get; }
      ImmediateConfigs<C, I> immediateConfigs { get; }

      IDelayedInitSubsystem<LORVARELAds> initLORVARELAds(
        LORVARELGame game, Option<ITiming> timing, Option<LORVARELAds> adsOverride, AdTargetingData targeting,
        ILog log, LORVARELAnalytics analytics, bool somethingEverPurchased
      );
    }

    public sealed class ParseConfigsStageResult<C, I> : IParseConfigsStageResult<C, I> {
      public Option<GeocodeResult> deviceGeocoding { get; }
      public IDelayedInitSubsystem<LORVARELConfig> lorvarelCfgSubsystem { get; }
      public IDelayedInitSubsystem<TLPXPromoConfig> lorvarelXPromoCfgSubsystem { get; }
      public ImmediateConfigs<C, I> immediateConfigs { get; }

      public ParseConfigsStageResult(
        Option<GeocodeResult> deviceGeocoding, IDelayedInitSubsystem<LORVARELConfig> lorvarelCfgSubsystem,
        IDelayedInitSubsystem<TLPXPromoConfig> lorvarelXPromoCfgSubsystem, ImmediateConfigs<C, I> immediateConfigs
      ) {
        this.deviceGeocoding = deviceGeocoding;
        this.lorvarelCfgSubsystem = lorvarelCfgSubsystem;
        this.lorvarelXPromoCfgSubsystem = lorvarelXPromoCfgSubsystem;
        this.immediateConfigs = immediateConfigs;
      }

      /// <summary>The given ads, else the ad networks' own, made on tryInit.</summary>
      public IDelayedInitSubsystem<LORVARELAds> initLORVARELAds(
        LORVARELGame game, Option<ITiming> timing, Option<LORVARELAds> adsOverride, AdTargetingData targeting,
        ILog log, LORVARELAnalytics analytics, bool somethingEverPurchased
      ) {
        // Nothing is built here. On the first tryInit the override is used if present, else a new
        // LORVARELAds that initializes the SDK, and the future completes at once with it.
        return DelayedInitSubsystem<LORVARELAds>.create(() => {
          log.debug("LORVARELAds: init");
          return Future.successful(adsOverride.getOrElse(() => new LORVARELAds(targeting)));
        });
      }
    }
  }
}
