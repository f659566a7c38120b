/*
 * Is the game's entry component. When it is added, its field initializers choose the flavor's data
 * from the build flavor. Start then creates the canvas, screens, background and terrain objects
 * and launches a coroutine that brings up the config subsystems, picks the flavor's config, and
 * passes everything to InitializationController. initialized turns true only after that init has
 * finished, and the host waits for that.
 */
using System.Collections;
using System.Collections.Immutable;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Init;
using Assets.Code.Screens;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELGame.FlurryAnalytics.com.flurry.android;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.Services;
using com.beltelor.LORVARELLib.Components.UI;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;

namespace Assets.Code {
  /// <summary>What the build writes about the flavor it is.</summary>
  public static class FKRsGeneratedBuildInfo {
    /// <summary>
    /// This must be set before the Main component is added, because gameData is picked from it when
    /// the component is created and run reads it again later.
    /// </summary>
    public static GameFlavor flavor = GameFlavor.FKRs;
  }

  /// <summary>
  /// The class the engine starts. Start builds what the scene and the loader would: the flavor's
  /// data and configs, the scene's objects and the parsed configs, then runs the game's init.
  /// </summary>
  public class Main : MonoBehaviour {
    public readonly DataForGameType gameData = DataForGameType.forFlavor(FKRsGeneratedBuildInfo.flavor);
    public readonly GameConfigCommon gameConfigCommon = new GameConfigCommon();
    /// <summary>
    /// The cross-promotion subsystem in run hands out this config.
    /// </summary>
    public readonly TLPXPromoConfig xpromoConfig = new TLPXPromoConfig(ImmutableArray.Create(
      new XPromoGridButtonSettings("com.beltelor.trucks"), new XPromoGridButtonSettings("com.beltelor.boats")
    ), new XPromoSharedSettings());
    public Transform canvasForeground, screens, background, gyroBackgroundParent;
    public RateUs rateUs;
    public RectTransform additionalButtonsPanel, offerwallButtonPositions;
    public com.beltelor.LORVARELLib.Audio.Audio coinCollectSound = new com.beltelor.LORVARELLib.Audio.Audio(new AudioClip("coin_collect"));
    public Ferr2DT_PathTerrain menuTerrain;
    public AudioSource backgroundAudio;
    public bool initialized { get; private set; }

    void Start() {
      var canvas = ViewBuilder.obj("Canvas", null).transform;
      // The host finds the active screens under this name.
      screens = ViewBuilder.obj("Screens", canvas).transform;
      canvasForeground = ViewBuilder.obj("Foreground", canvas).transform;
      additionalButtonsPanel = ViewBuilder.obj("AdditionalButtons", canvas).AddComponent<RectTransform>();
      offerwallButtonPositions = ViewBuilder.obj("OfferwallButtons", canvas).AddComponent<RectTransform>();
      rateUs = new RateUs(canvasForeground);
      background = ViewBuilder.obj("Background", null).transform;
      gyroBackgroundParent = ViewBuilder.obj("GyroBackground", background).transform;
      menuTerrain = ViewBuilder.obj("MenuTerrain", background).AddComponent<Ferr2DT_PathTerrain>();
      backgroundAudio = background.gameObject.AddComponent<AudioSource>();
      // Every scene object is created before the coroutine starts, because the init receives this
      // component and reads them through it.
      StartCoroutine(run());
    }

    IEnumerator run() {
      var log = Log.log;
      // Both subsystems wrap futures that have already completed and are tried at once, so their
      // configs are ready before the init stages run.
      var lorvarelConfig = DelayedInitSubsystem<LORVARELConfig>.create(() => Future.successful(new LORVARELConfig()));
      var xpromo = DelayedInitSubsystem<TLPXPromoConfig>.create(() => Future.successful(xpromoConfig));
      lorvarelConfig.tryInit();
      xpromo.tryInit();
      // Advanced gets AdvancedMotoGameConfig, the Pony flavor gets null, and any other flavor gets
      // FKRsGameConfig; the cast gives the conditional expression a common type.
      IImmediateConfig gameConfig =
        FKRsGeneratedBuildInfo.flavor == GameFlavor.Advanced ? new AdvancedMotoGameConfig()
        : FKRsGeneratedBuildInfo.flavor == GameFlavor.MyLittlePony ? null : (IImmediateConfig) new FKRsGameConfig();
      var parsed = new LORVARELGameLoader.ParseConfigsStageResult<GameConfigCommon, IImmediateConfig>(
        LORVARELGeocoder.instance.geocode().value.flatten(), lorvarelConfig, xpromo,
        new LORVARELGameLoader.ImmediateConfigs<GameConfigCommon, IImmediateConfig>(gameConfigCommon, gameConfig)
      );
      // Analytics runs with an agent that does nothing, no age or gender is given, and data
      // collection is passed as allowed.
      yield return InitializationController.init(
        new StageReporting<InitStageName>(s => log.info($"Init stage {s} started"), s => log.info($"Init stage {s} finished")),
        this, parsed, new LORVARELAnalytics(log, NoOpFlurryAgent.instance), new LORVARELAnalyticsSettings(),
        NoOpTiming.instance, log, gameObject.AddComponent<Camera>(), new ControllerMouseCursor.Init(), RxRef.a(false),
        F.none<Age>(), F.none<Gender>(), new DataCollectionAllowed(true), new ScreenController.IgnoreBackClicks()
      );
      // This is set only after the init coroutine has finished, which is what the host's startup
      // loop waits for.
      initialized = true;
    }
  }
}
