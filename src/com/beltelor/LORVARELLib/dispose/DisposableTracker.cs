/*
 * Collects disposables, disposes them in insertion order, then empties the list so a later Dispose
 * does not repeat them.
 */
using System;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.dispose {
  /// <summary>Disposing it ends every subscription tracked so far.</summary>
  public sealed class DisposableTracker : IDisposable {
    readonly List<IDisposable> tracked = new List<IDisposable>();

    public void track(IDisposable s) { tracked.Add(s); }

    public void Dispose() {
      foreach (var s in tracked) s.Dispose();
      tracked.Clear();
    }
  }
}
