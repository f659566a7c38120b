using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELLib.dispose {
  /// <summary>Disposing it ends every subscription tracked so far.</summary>
  public sealed class DisposableTracker : IDisposable {
    readonly List<ISubscription> tracked = new List<ISubscription>();

    public void track(ISubscription s) { tracked.Add(s); }

    public void Dispose() {
      foreach (var s in tracked) s.Dispose();
      tracked.Clear();
    }
  }
}
