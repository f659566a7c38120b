/*
 * Builds the screen flow that every game flavor shares and lets each flavor change it through
 * virtual hooks. The constructor creates the screen controller on the start screen and adds one
 * voice-over audio source to the screens root. `init` then hides every screen but the active one,
 * binds the coins view if a flavor supplies one, and subscribes to the screen events. The default
 * path is start, then world select (or world unlock when the world is locked), car select, level
 * select, level and level finished, then the next level. `SweetPricingInit` chooses between a real
 * pricing agent and a no-op one.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;
using com.beltelor.LORVARELGame.Components;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.LORVARELLib.Components.UI;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using Assets.Code.Cars;
using Assets.Code.Currency;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Sounds;
using Assets.Code.Utils;
using Assets.Code.Configuration;
using Assets.Code.Screens.enums;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using UShort = System.UInt16;
using com.beltelor.LORVARELGame.AdNetworks;

namespace Assets.Code.Init {
    /// <summary>
    /// Pairs a callback for the start of a stage with one for its finish; both fields are public
    /// and can be reassigned.
    /// </summary>
    public struct StageReporting<A> {
        public Act<A> start;
        public Act<A> finish;

        public StageReporting(Act<A> start, Act<A> finish) {
            this.start = start;
            this.finish = finish;
        }
    }

    /// <summary>
    /// Carries the pricing agent together with its variant, wrapped as a lazy value so callers read
    /// it on demand.
    /// </summary>
    public struct SweetPricingInit {
        public readonly ISweetPricing agent;
        public readonly LazyVal<Option<Variant>> variant;

        /// <summary>
        /// Private, so instances come only from `create` or `createNoOp`.
        /// </summary>
        SweetPricingInit(
            ISweetPricing agent,
            LazyVal<Option<Variant>> variant
        ) {
            this.agent = agent;
            this.variant = variant;
        }

        /// <summary>
        /// Checks the app key first and then the store id, and returns the no-op form when either
        /// is missing. Otherwise it builds the agent through the given factory and calls `fetch`
        /// right away; only the result of that call is wrapped as lazy.
        /// </summary>
        public static SweetPricingInit create(
            ILog log,
            Option<AppKey> appKeyOpt,
            Option<StoreId> storeIdOpt,
            Fn<ILog, AppKey, ISweetPricing> createAgent
        ) {
            // The scoped log is the one handed to the factory and to the no-op agent, so all their
            // messages carry the prefix.
            log = log.withScope("SweetPricing>");

            if (appKeyOpt.isNone) {
                if (log.isDebug()) log.debug("App key not set, returning noop.");
                return createNoOp(log);
            }

            var appKey = appKeyOpt.get;

            if (storeIdOpt.isNone) {
                if (log.isDebug()) log.debug("Store id not set, returning noop.");
                return createNoOp(log);
            }

            var storeId = storeIdOpt.get;

            if (log.isDebug()) log.debug($"Creating sweet pricing with {storeId}");
            var agent = createAgent(log, appKey);
            return new SweetPricingInit(agent, agent.fetch(storeId).toLazy());
        }

        /// <summary>
        /// The no-op variant resolves to None, so purchase code sees no pricing variant.
        /// </summary>
        static SweetPricingInit createNoOp(ILog log) =>
            new SweetPricingInit(
                new SweetPricingNoOp(log),
                F.lazy(Option<Variant>.None)
            );
    }

    /// <summary>
    /// The screens' flow that every flavor shares; the flavors override its hooks.
    /// </summary>
    public class ScreensInitPart {
        readonly ScreensInitPartArgs args;
        readonly ImmutableList<IScreen> extraScreens;
        public readonly ScreenController sc;
        readonly AudioSource voiceOver;
        /// <summary>
        /// Stays None until a car is clicked on the car select screen.
        /// </summary>
        Option<CarsSkinModel> selectedCar;
        /// <summary>
        /// Set when a level is started from level select; `nextLevel` advances it.
        /// </summary>
        protected LevelNumber selectedLevelNumber;

        /// <summary>
        /// Each instance adds its own `AudioSource` to the screens root, and `stopAndPlaySound`
        /// plays through it.
        /// </summary>
        public ScreensInitPart(ScreensInitPartArgs args, ImmutableList<IScreen> extraScreens) {
            this.args = args;
            this.extraScreens = extraScreens;
            sc = new ScreenController(args.screens.start, args.eventStream, args.ignoreBackPresses);
            voiceOver = args.screens.root.gameObject.AddComponent<AudioSource>();
        }

        public ScreensInitPart(ScreensInitPartArgs args, params IScreen[] extraScreens)
            : this(args, extraScreens.ToImmutableList()) {}

        protected ScreensBinding screens => args.screens;
        protected ITLPIAB iab => args.iab;
        protected DialogFactory dialogFactory => args.dialogFactory;
        protected LORVARELAnalytics analytics => args.analytics;
        protected AdsInitPart adsPart => args.adsPart;
        protected IRxRef<WorldModel> selectedWorld => args.selectedWorld;
        protected Transform settingsButton => screens.settingsButton;
        protected UIClickForwarder backButton => screens.backButton;
        protected GameFlavor gameFlavor => args.gameFlavor;
        protected bool useFirstSessionExperience => args.useFirstSessionExperience;
        protected GamePrefs gamePrefs => args.gamePrefs;

        public virtual void init(
            Camera canvasCamera, ControllerMouseCursor.Init controllerMouseCursor, IRxRef<bool> cmcInScreens,
            DataCollectionAllowed dataCollectionAllowed
        ) {
            var s = screens;
            // Runs before any subscription, while the active screen is still the start screen, so
            // only the start screen stays visible.
            foreach (var screen in s.all.Concat(extraScreens)) runOnEveryScreen(screen);
            // The base hook returns None, so nothing is bound unless a flavor supplies a model and
            // view pair.
            foreach (var t in gameCoinsTpl) t._2.bind(t._1);
            sc.active.subscribe(screenChanged);
            // Events that no override handles are logged as errors, not thrown.
            sc.eventStream.subscribe(e => { if (!handleScreenEvent(e)) Log.error($"Unhandled screen event {e}"); });
            backButton.onClick.subscribe(_ => sc.userClickedBack());
            s.start.play.subscribe(_ => sc.changeScreen(onStartClickChangeScreen));
            // The promo buttons are created only once the promo config future completes, one
            // button per entry, and each opens the store page for its bundle id.
            args.lorvarelXPromoConfig.future.onComplete(xpromo => {
                foreach (var b in xpromo.buttons) {
                    var id = b.gridButtonSettings.bundleIdentifier;
                    ViewBuilder.button(id, s.start.moreGames).onClick.subscribe(_ => RateUs.openStorePage(id));
                }
            });
            s.worldSelect.worldClicked.subscribe(w => {
                // The world is stored before the screen change, so the next screen reads the
                // clicked world.
                selectedWorld.value = w;
                sc.changeScreen(w.isUnlocked.value ? onWorldSelectClickChangeScreen : s.worldUnlock);
            });
            // With no ads object, or when `showRewarded` yields nothing, an info dialog is shown.
            // Otherwise `watchedIncentivized` is pushed only if the video reports it was watched.
            s.worldUnlock.watchVideo.subscribe(_ =>
                adsPart.ads.value.flatMap(ads => ads.showRewarded("world_unlock")).voidFold(
                    () => dialogFactory.createShortInfo("No videos available.\nTry again later.", "Close"),
                    video => video.videoWatched.onComplete(watched => { if (watched) s.worldUnlock.watchedIncentivized.push(F.unit); })
                )
            );
            s.carSelect.flatMap(_ => _.carClicked).subscribe(car => {
                selectedCar = car.some();
                sc.changeScreen(s.levelSelect.value);
            });
            s.levelSelect.flatMap(_ => _.levelStart).subscribe(level => {
                selectedLevelNumber = level;
                loadSelectedLevel();
            });
            s.level.completed.subscribe(won => onLevelCompleted(new LevelCompletedData(won)));
            s.levelFinished.flatMap(_ => _.next).subscribe(_ => nextLevel());
        }

        /// <summary>Every screen starts hidden but the active one.</summary>
        protected virtual void runOnEveryScreen(IScreen screen) {
            screen.gameObject.SetActive(screen == sc.active.value);
        }

        /// <summary>The level screen gives way to the level finished screen, and it to the next level.</summary>
        protected virtual void onLevelCompleted(LevelCompletedData data) {
            // The finished screen is configured with the result before it replaces the level
            // screen.
            screens.levelFinished.value.show(data.won);
            sc.replaceScreen(screens.levelFinished.value);
        }

        /// <summary>True when the event was handled.</summary>
        protected virtual bool handleScreenEvent(ScreenEvent evt) {
            var change = evt as ScreenEventChangeToScreen;
            // Only change-to-screen events are handled, and their `replace` flag picks between
            // `replaceScreen` and `changeScreen`. Any other event returns false, which lets
            // overrides handle it or lets `init` log it.
            if (change != null && change.replace) sc.replaceScreen(change.screen);
            else if (change != null) sc.changeScreen(change.screen);
            return change != null;
        }

        /// <summary>After the world's last level, back to its level select.</summary>
        protected virtual void nextLevel() {
            // With 10 levels, finishing level 9 loads level 10, and finishing level 10 goes back
            // instead of loading.
            if (selectedLevelNumber.value >= screens.levelSelect.value.levels) { sc.realBack(); return; }
            selectedLevelNumber = selectedLevelNumber.next;
            loadSelectedLevel();
        }

        /// <summary>Loads the level on its screen; true when it was loaded.</summary>
        protected virtual bool loadSelectedLevel() {
            // Ads are told about the load before the level itself loads.
            adsPart.levelLoaded();
            screens.level.load(selectedLevelNumber, selectedWorld.value, selectedCarBinding);
            // Coming from level finished, the level screen replaces it; from anywhere else it is
            // pushed with `changeScreen`. The base version returns true on every path.
            if (sc.active.value == screens.levelFinished.value) sc.replaceScreen(screens.level);
            else sc.changeScreen(screens.level);
            return true;
        }

        protected virtual void screenChanged(IUsableScreen screen) {
            backButton.gameObject.SetActive(screen.backButtonEnabled(gameFlavor));
        }

        protected virtual IUsableScreen onStartClickChangeScreen => screens.worldSelect;
        protected virtual IUsableScreen onWorldSelectClickChangeScreen => screens.carSelect.value;
        /// <summary>
        /// Is None when no car has been chosen; otherwise it is the selected car's `iapData`.
        /// </summary>
        protected virtual Option<CarBinding> selectedCarBinding => selectedCar.map(c => c.iapData);
        protected virtual Option<Tpl<GameCoinsModel, GameCoinsView>> gameCoinsTpl => F.none<Tpl<GameCoinsModel, GameCoinsView>>();

        protected void stopAndPlaySound(AudioClip clip, bool loop = false) {
            // Every sound goes through one shared source, so a new clip cuts off the one that is
            // playing.
            voiceOver.Stop();
            voiceOver.clip = clip;
            voiceOver.loop = loop;
            voiceOver.Play();
        }
    }
}
