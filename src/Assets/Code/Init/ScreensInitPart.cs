using System;
using System.Runtime.CompilerServices;
using TypeSafe;
using com.beltelor.LORVARELGame.Components;
using com.beltelor.LORVARELGame.Components.Color;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELGame.Components.Scenes;
using com.beltelor.LORVARELGame.Components.Screens;
using com.beltelor.LORVARELGame.Logic.Rest;
using com.beltelor.LORVARELGame.Logic.Rest.Enums;
using com.beltelor.LORVARELGame.Logic.SimpleApiResponse;
using com.beltelor.LORVARELGame.Logic.Tutorial.Model;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.Sound;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using Assets.Code.Cars;
using Assets.Code.Currency.BuyMoreCoinsButton;
using Assets.Code.Graphics;
using Assets.Code.GameType;
using Assets.Code.InApp;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Base;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.GameLevel;
using Assets.Code.Screens.Lottery_15_07. Door;
using Assets.Code.Screens.Lottery.Elements.Outcome;
using Assets.Code.Sounds;
using Assets.Code.Utils;
using Assets.Code.Configuration;
using Assets.Code.Configuration.Parts;
using Assets.Code.Models.ServerEvents;
using Assets.Code.Screens.enums;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using static com.beltelor.LORVARELGame.tut.TutorialStepStatuses;
using UShort = System.UInt16;
using com.beltelor.LORVARELGame.AdNetworks;

namespace Assets.Code.Init {
    /// <summary>
    /// Pair of callbacks called at the start and finish of a stage.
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
    /// Pricing agent plus a lazily fetched price variant for purchase orders.
    /// </summary>
    public struct SweetPricingInit {
        public readonly com.beltelor.LORVARELGame.sweet_pricing.ISweetPricing agent;
        public readonly LazyVal<Option<com.beltelor.LORVARELGame.sweet_pricing.Variant>> variant;

        SweetPricingInit(
            com.beltelor.LORVARELGame.sweet_pricing.ISweetPricing agent,
            LazyVal<Option<com.beltelor.LORVARELGame.sweet_pricing.Variant>> variant
        ) {
            this.agent = agent;
            this.variant = variant;
        }

        /// <summary>
        /// Without an app key or a store id this returns a no-op agent with no variant, so
        /// purchases fall back to default prices.
        /// </summary>
        public static SweetPricingInit create(
            ILog log,
            Option<com.beltelor.LORVARELGame.sweet_pricing.AppKey> appKeyOpt,
            Option<com.beltelor.LORVARELGame.sweet_pricing.StoreId> storeIdOpt,
            Fn<ILog, com.beltelor.LORVARELGame.sweet_pricing.AppKey, com.beltelor.LORVARELGame.sweet_pricing.ISweetPricing> createAgent
        ) {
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
            // The fetch runs when this line runs; toLazy only defers reading its result.
            return new SweetPricingInit(agent, agent.fetch(storeId).toLazy());
        }

        static SweetPricingInit createNoOp(ILog log) =>
            new SweetPricingInit(
                new com.beltelor.LORVARELGame.sweet_pricing.SweetPricingNoOp(log),
                F.lazy(Option<com.beltelor.LORVARELGame.sweet_pricing.Variant>.None)
            );
    }
}
