/*
 * Replaces car selection with a pony customize screen. Start leads to that screen, its play button
 * leads to world select, and world select goes straight to level select. Levels load with no car
 * binding. The pony screen is passed to the base as an extra screen so it starts hidden.
 */
using System.Collections.Immutable;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELLib.Reactive;
using Assets.Code.Cars;
using Assets.Code.Screens;
using Assets.Code.Screens.Lottery;
using Assets.Code.Configuration;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace Assets.Code.Init {
    public class ScreensInitPartPony : ScreensInitPart {
        public readonly Screens.PonyCustomizeScreen.Init ponyScreen;

        public ScreensInitPartPony(
            ScreensInitPartArgs baseArgs, Screens.PonyCustomizeScreen.Init ponyScreen
        ) : base(baseArgs, ImmutableList.Create<IScreen>(ponyScreen)) {
            this.ponyScreen = ponyScreen;

            // Subscribed in the constructor, before `init` runs.
            ponyScreen.play.onClick.subscribe(_ => sc.changeScreen(screens.worldSelect));
        }

        protected override IUsableScreen onStartClickChangeScreen => ponyScreen;
        protected override IUsableScreen onWorldSelectClickChangeScreen => screens.levelSelect.value;
        protected override Option<CarBinding> selectedCarBinding => F.none<CarBinding>();
    }
}
