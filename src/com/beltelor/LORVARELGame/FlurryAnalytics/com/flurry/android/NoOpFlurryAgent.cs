/*
 * Flurry agent whose two logEvent overloads do nothing, shared through the single instance made by
 * the private constructor.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELGame.Analytics;

namespace com.beltelor.LORVARELGame.FlurryAnalytics.com.flurry.android {
  public class NoOpFlurryAgent : IFlurryAgent {
    private NoOpFlurryAgent() {}
    public static IFlurryAgent instance = new NoOpFlurryAgent();
    public void logEvent(string eventName) {}
    public void logEvent(string eventName, IEnumerable<KeyValuePair<string, string>> parameters) {}
  }
}
