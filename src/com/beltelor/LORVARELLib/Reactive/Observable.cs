/*
 * A small reactive toolkit on IObservable. Subject keeps a list of observers and pushes values to
 * them, Subscription runs its removal action once, and the extensions build map, switching flatMap
 * and merged streams through AnonObservable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Reactive {
  public sealed class Subscription : IDisposable {
    Action onUnsubscribe;
    public Subscription(Action onUnsubscribe) { this.onUnsubscribe = onUnsubscribe; }

    public void Dispose() {
      var a = onUnsubscribe;
      // Clearing the action before calling it makes Dispose idempotent: a second Dispose, even one
      // from inside the action, does nothing.
      onUnsubscribe = null;
      if (a != null) a();
    }
  }

  sealed class ActObserver<A> : IObserver<A> {
    readonly Act<A> onNext;
    public ActObserver(Act<A> onNext) { this.onNext = onNext; }
    public void OnNext(A value) { onNext(value); }
    /// <summary>
    /// Errors are rethrown to the caller rather than handled.
    /// </summary>
    public void OnError(Exception error) { throw error; }
    public void OnCompleted() {}
  }

  /// <summary>A stream whose subscribers each get every value pushed after they subscribed.</summary>
  public class Subject<A> : IObservable<A> {
    readonly List<IObserver<A>> observers = new List<IObserver<A>>();

    public IDisposable Subscribe(IObserver<A> observer) {
      observers.Add(observer);
      // Removes only the first matching entry, so an observer subscribed twice needs two
      // disposals.
      return new Subscription(() => observers.Remove(observer));
    }

    public void push(A value) {
      // Loops over a copy, so observers may subscribe or unsubscribe during a push; those added
      // mid-push miss this value.
      foreach (var o in observers.ToList()) o.OnNext(value);
    }
  }

  sealed class AnonObservable<A> : IObservable<A> {
    readonly Func<IObserver<A>, IDisposable> subscribe;
    public AnonObservable(Func<IObserver<A>, IDisposable> subscribe) { this.subscribe = subscribe; }
    public IDisposable Subscribe(IObserver<A> observer) { return subscribe(observer); }
  }

  public static class ObservableExts {
    public static IDisposable subscribe<A>(this IObservable<A> obs, Act<A> onNext) {
      return obs.Subscribe(new ActObserver<A>(onNext));
    }

    public static IObservable<B> map<A, B>(this IObservable<A> obs, Fn<A, B> f) {
      // Each subscriber gets its own upstream subscription, and f runs once per value per
      // subscriber.
      return new AnonObservable<B>(o => obs.subscribe(a => o.OnNext(f(a))));
    }

    /// <summary>Follows the stream of the latest value only.</summary>
    public static IObservable<B> flatMap<A, B>(this IObservable<A> obs, Fn<A, IObservable<B>> f) {
      return new AnonObservable<B>(o => {
        IDisposable inner = null;
        var outer = obs.subscribe(a => {
          // The previous inner stream is disposed first, so only the latest one forwards values;
          // an inner RxRef delivers its current value at once.
          if (inner != null) inner.Dispose();
          inner = f(a).subscribe(o.OnNext);
        });
        return new Subscription(() => {
          outer.Dispose();
          if (inner != null) inner.Dispose();
        });
      });
    }

    /// <summary>Every value of every stream, as one stream.</summary>
    public static IObservable<A> joinAll<A>(this IEnumerable<IObservable<A>> observables) {
      var list = observables.ToList();
      return new AnonObservable<A>(o => {
        // Each subscriber subscribes to every source, and disposing its subscription ends all of
        // them.
        var subs = list.Select(obs => obs.subscribe(o.OnNext)).ToList();
        return new Subscription(() => subs.ForEach(s => s.Dispose()));
      });
    }
  }
}
