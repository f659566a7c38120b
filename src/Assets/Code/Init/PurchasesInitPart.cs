/*
 * Runs the purchase flow that every flavor shares. init waits until billing is known to be
 * supported, then shows the start screen's no-ads button and makes it buy the full game. A
 * purchase first passes an optional parental gate, then calls billing, and each outcome is
 * reported to analytics. Subclasses can override init and onBillingSupported, and they report
 * store views with trackStore.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.LORVARELGame.TLPIAB;
using com.beltelor.LORVARELLib.Components.UI;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Init {
  public sealed class PurchasesInitPartArgs {
    public readonly ScreensInitPartArgs screensArgs;
    public readonly ScreenController sc;
    public readonly SweetPricingInit sweetPricing;
    public readonly ImmutableArray<CarsSkinModel> cModels;

    public PurchasesInitPartArgs(
      ScreensInitPartArgs screensArgs, ScreenController sc, SweetPricingInit sweetPricing, ImmutableArray<CarsSkinModel> cModels
    ) {
      this.screensArgs = screensArgs;
      this.sc = sc;
      this.sweetPricing = sweetPricing;
      this.cModels = cModels;
    }
  }

  /// <summary>The purchases every flavor has: buying the full game, which unlocks everything.</summary>
  public class PurchasesInitPart {
    /// <summary>
    /// One generator is shared by all instances and is used for the gate questions.
    /// </summary>
    static readonly System.Random random = new System.Random();
    protected readonly PurchasesInitPartArgs args;

    public PurchasesInitPart(PurchasesInitPartArgs args) { this.args = args; }

    protected ScreensBinding screens => args.screensArgs.screens;
    protected LORVARELAnalytics analytics => args.screensArgs.analytics;
    protected IRxRef<WorldModel> selectedWorld => args.screensArgs.selectedWorld;
    protected ScreenController sc => args.sc;
    protected DialogFactory dialogFactory => args.screensArgs.dialogFactory;
    protected ITLPIAB lorvarelIab => args.screensArgs.iab;
    protected bool useParentalGate => args.screensArgs.useParentalGate;

    /// <summary>Billing is left off in the editor.</summary>
    public static Option<IabInitData> iabOptions() { return (!Application.isEditor).opt(new IabInitData()); }

    public virtual void init() {
      // The body runs only when the Option holds a supported billing object; without one, nothing
      // is wired here.
      lorvarelIab.billingSupported.onComplete(opt => {
        foreach (var iab in opt) onBillingSupported(iab, args.cModels, args.screensArgs.wModels, screens.start.noAds);
      });
    }

    protected virtual void onBillingSupported(
      ITLPSupportedIAB iab, ImmutableArray<CarsSkinModel> cModels, ImmutableArray<WorldModel> wModels, UIClickForwarder noAds
    ) {
      noAds.gameObject.SetActive(true);
      noAds.onClick.subscribe(_ => buyAllClicked(iab));
    }

    protected void trackStore(IEnumerable<SweetPricingIAP> iaps) {
      analytics.report(new AnalyticsEvent("Store View", new Dictionary<string, string> {
        { "skus", string.Join(",", iaps.Select(i => i.iap.analyticsId)) }
      }));
    }

    protected void buyAllClicked(ITLPSupportedIAB iab) {
      // The full game's order for the current platform is built with the sweet-pricing variant
      // current at click time.
      var order = args.screensArgs.gameData.gameIAPs.fullGame.toCurrentPlatformPurchaseOrder(args.sweetPricing.variant.get);
      purchaseItem(sc, useParentalGate, args.sweetPricing.agent, analytics, iab, order, screens, dialogFactory);
    }

    /// <summary>
    /// Asks a parent first when useParentalGate is set, then billing; completes true only when paid.
    /// </summary>
    public static Future<bool> purchaseItem(
      ScreenController sc, bool useParentalGate, ISweetPricing sweetPricing, LORVARELAnalytics analytics,
      ITLPSupportedIAB iab, PurchaseOrder order, ScreensBinding screens, DialogFactory dialogFactory
    ) {
      var gate = useParentalGate ? parentalGate(dialogFactory) : Future.successful(true);
      // A failed gate maps to false without calling billing; the Purchase event is reported for
      // every outcome, so a failed gate is also sent with paid "False".
      return gate.flatMap(passed => passed ? iab.purchase(order) : Future.successful(false)).map(paid => {
        analytics.report(new AnalyticsEvent("Purchase", new Dictionary<string, string> {
          { "sku", order.analyticsId }, { "paid", paid.ToString() }
        }));
        return paid;
      });
    }

    /// <summary>Passed only with the right answer to a sum; anything else cancels.</summary>
    static Future<bool> parentalGate(DialogFactory dialogFactory) {
      // Next(2, 10) returns 2 through 9, so the answer ranges from 4 to 81; for example, 7 x 8
      // expects "56".
      int a = random.Next(2, 10), b = random.Next(2, 10);
      return Future<bool>.async(p => ModalInputDialog.runInput(
        "Ask your parents", $"What is {a} x {b}?",
        F.these(
          new ModalInputDialog.ButtonData("Cancel", ModalDialog.ButtonColor.ORANGE, _ => new ModalDialog.BA_Code(() => p.complete(false))),
          new ModalInputDialog.ButtonData("OK", ModalDialog.ButtonColor.GREEN, input => new ModalDialog.BA_Code(() => p.complete(input.Trim() == (a * b).ToString())))
        ),
        dialogFactory.pool, new ModalDialog.BA_Code(() => p.complete(false))
      ));
    }
  }
}
