/*
 * Contracts for a memberless API and for named events with string parameters.
 */
using System.Collections.Generic;

namespace com.beltelor.LORVARELGame.beltarix {
  public interface IBeltarixApi {}

  public interface IBeltarixTDEvent {
    string eventName { get; }
    IDictionary<string, string> beltarixParams { get; }
  }
}
