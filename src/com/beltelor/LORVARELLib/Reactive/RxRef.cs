/*
 * RxRef holds a mutable value, pushes each distinct change through an internal Subject and replays
 * the current value to each new subscriber. RxVal builds derived values by subscribing to sources
 * and writing into a new RxRef.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Reactive {
  /// <summary>A value that changes; a subscriber gets the current value at once and then each change.</summary>
  public interface IRxVal<A> : IObservable<A> {
    A value { get; }
  }

  public interface IRxRef<A> : IRxVal<A> {
    new A value { get; set; }
  }

  public class RxRef<A> : IRxRef<A> {
    readonly Subject<A> changes = new Subject<A>();
    A _value;

    public RxRef(A value) { _value = value; }

    public A value {
      get { return _value; }
      set {
        // Setting a ref that already holds 3 to 3 pushes nothing.
        if (EqualityComparer<A>.Default.Equals(_value, value)) return;
        _value = value;
        changes.push(value);
      }
    }

    public IDisposable Subscribe(IObserver<A> observer) {
      // The current value is replayed before the observer joins the change stream, so it sees a
      // value at once.
      observer.OnNext(_value);
      return changes.Subscribe(observer);
    }

    public override string ToString() { return "RxRef(" + _value + ")"; }
  }

  public static class RxRef {
    public static IRxRef<A> a<A>(A value) { return new RxRef<A>(value); }
  }

  public static class RxVal {
    /// <summary>True while any of the values is true.</summary>
    public static IRxVal<bool> anyOf(IEnumerable<IRxVal<bool>> vals) {
      var list = vals.ToList();
      // Each change recomputes over all sources rather than using the pushed value, so [false,
      // true] starts true and turns false only when the second source does.
      var result = new RxRef<bool>(list.Any(v => v.value));
      foreach (var v in list) v.subscribe(_ => result.value = list.Any(x => x.value));
      return result;
    }

    public static IRxVal<B> map<A, B>(this IRxVal<A> rx, Fn<A, B> f) {
      var result = new RxRef<B>(f(rx.value));
      // The immediate replay calls f again with the current value, and the equal result pushes
      // nothing.
      rx.subscribe(a => result.value = f(a));
      return result;
    }
  }
}
