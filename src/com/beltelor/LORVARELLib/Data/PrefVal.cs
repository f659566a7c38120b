/*
 * Stores typed values in PlayerPrefs as strings. ISerializedRW pairs a writer with a reader that
 * returns None on unreadable text, PrefVal reads and writes one key through it, and PrefValStorage
 * builds PrefVals. A missing key or unreadable stored text yields the default value.
 */
using System;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Data {
  public interface ISerializedRW<A> {
    string serialize(A a);
    Option<A> deserialize(string s);
  }

  sealed class LambdaRW<A> : ISerializedRW<A> {
    readonly Fn<A, string> ser;
    readonly Fn<string, Option<A>> deser;

    public LambdaRW(Fn<A, string> ser, Fn<string, Option<A>> deser) {
      this.ser = ser;
      this.deser = deser;
    }

    public string serialize(A a) { return ser(a); }
    public Option<A> deserialize(string s) { return deser(s); }
  }

  public static class SerializedRW {
    public static readonly ISerializedRW<string> str = new LambdaRW<string>(s => s, s => s.some());
    /// <summary>
    /// Any text that int.TryParse rejects, including numbers outside int's range, reads as None.
    /// </summary>
    public static readonly ISerializedRW<int> integer = new LambdaRW<int>(
      i => i.ToString(), s => { int i; return int.TryParse(s, out i) ? i.some() : F.none<int>(); }
    );
    /// <summary>
    /// Only "1" and "0" read back; any other text, such as "true", is None.
    /// </summary>
    public static readonly ISerializedRW<bool> boolean = new LambdaRW<bool>(
      b => b ? "1" : "0", s => s == "1" ? true.some() : s == "0" ? false.some() : F.none<bool>()
    );
  }

  public static class PrefValRW {
    /// <summary>None is stored as "N", Some(a) as "S" followed by a.</summary>
    public static ISerializedRW<Option<A>> opt<A>(ISerializedRW<A> rw) {
      // Reading "N" succeeds with Some(None), which differs from a failed read (None). With the
      // integer codec, Some(5) is written as "S5" and read back after dropping the S, while both
      // "Sx" and "Q" fail.
      return new LambdaRW<Option<A>>(
        o => o.fold("N", a => "S" + rw.serialize(a)),
        s => s == "N" ? F.some(Option<A>.None)
          : s.StartsWith("S", StringComparison.Ordinal) ? rw.deserialize(s.Substring(1)).map(a => a.some())
          : F.none<Option<A>>()
      );
    }
  }

  /// <summary>A value kept in player prefs under its key.</summary>
  public sealed class PrefVal<A> {
    readonly string key;
    readonly A defaultValue;
    readonly ISerializedRW<A> rw;
    readonly bool save;

    public PrefVal(string key, A defaultValue, ISerializedRW<A> rw, bool save) {
      this.key = key;
      this.defaultValue = defaultValue;
      this.rw = rw;
      this.save = save;
    }

    public A value {
      // Stored text that the codec rejects falls back to defaultValue and is left in place.
      get { return PlayerPrefs.HasKey(key) ? rw.deserialize(PlayerPrefs.GetString(key)).getOrElse(defaultValue) : defaultValue; }
      set {
        PlayerPrefs.SetString(key, rw.serialize(value));
        // With save false, the value is set, but PlayerPrefs.Save is not called here.
        if (save) PlayerPrefs.Save();
      }
    }

    /// <summary>Writes each change of the ref to the pref.</summary>
    public IRxRef<A> toRxRef() {
      var rx = RxRef.a(value);
      // RxRef replays its current value to a new subscriber, so this writes the value back at once
      // and stores the default when the key was missing.
      rx.subscribe(v => value = v);
      return rx;
    }
  }

  public sealed class PrefValStorage {
    public PrefVal<A> create<A>(string key, A defaultValue, ISerializedRW<A> rw, bool save = true, bool isUserSpecific = false) {
      return new PrefVal<A>(key, defaultValue, rw, save);
    }

    public PrefVal<bool> boolean(string key, bool defaultValue, bool save) {
      return create(key, defaultValue, SerializedRW.boolean, save);
    }
  }

  public static class PrefVal {
    public static readonly PrefValStorage player = new PrefValStorage();
  }
}
