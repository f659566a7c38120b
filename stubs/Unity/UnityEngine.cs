// Stand-in for the Unity engine: objects, components, behaviours and the settings the game reads.
// It renders nothing; PlayerLoop drives it and TextRenderer shows what is active.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public class Object {
    public string name;
    internal bool destroyed;

    public static void Destroy(Object obj, float t = 0f) { PlayerLoop.destroyAfter(obj, t); }

    internal virtual void destroyNow() { destroyed = true; }

    public override string ToString() { return name; }
  }

  public class GameObject : Object {
    internal static readonly List<GameObject> all = new List<GameObject>();
    readonly List<Component> components = new List<Component>();
    bool _activeSelf = true;
    public readonly Transform transform;

    public GameObject(string name = "GameObject") {
      this.name = name;
      transform = new Transform();
      attach(transform);
      all.Add(this);
    }

    public bool activeSelf { get { return _activeSelf; } }
    public bool activeInHierarchy {
      get { return !destroyed && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }

    public void SetActive(bool value) {
      if (value == _activeSelf) return;
      var was = activeInHierarchy;
      _activeSelf = value;
      if (was && !activeInHierarchy) foreach (var b in GetComponentsInChildren<MonoBehaviour>(true)) b.callDisable();
    }

    void attach(Component c) {
      c.gameObject = this;
      components.Add(c);
      var mb = c as MonoBehaviour;
      if (mb != null) PlayerLoop.behaviours.Add(mb);
    }

    public T AddComponent<T>() where T : Component, new() {
      var c = new T();
      attach(c);
      return c;
    }

    public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
    public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

    public T[] GetComponentsInChildren<T>(bool includeInactive) {
      if (!includeInactive && !activeInHierarchy) return new T[0];
      return components.OfType<T>()
        .Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive)))
        .ToArray();
    }

    /// <summary>The active object of that name created last, so the topmost one wins.</summary>
    public static GameObject Find(string name) {
      return all.LastOrDefault(go => go.name == name && go.activeInHierarchy);
    }

    internal override void destroyNow() {
      if (destroyed) return;
      SetActive(false);
      foreach (var c in transform.children.ToList()) c.gameObject.destroyNow();
      transform.SetParent(null);
      foreach (var c in components) c.destroyed = true;
      destroyed = true;
      all.Remove(this);
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform { get { return gameObject.transform; } }
    public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    internal override void destroyNow() { destroyed = true; }
  }

  public class Transform : Component {
    internal readonly List<Transform> children = new List<Transform>();
    public Transform parent { get; private set; }
    public Vector3 position;

    public int childCount { get { return children.Count; } }
    public Transform GetChild(int index) { return children[index]; }

    public void SetParent(Transform p) {
      if (parent != null) parent.children.Remove(this);
      parent = p;
      if (p != null) p.children.Add(this);
    }
  }

  public class RectTransform : Transform {}

  public class Behaviour : Component {
    public bool enabled = true;
  }

  public class MonoBehaviour : Behaviour {
    internal bool started;

    public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.startCoroutine(this, routine); }

    internal void call(string method) {
      var m = GetType().GetMethod(
        method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.FlattenHierarchy
      );
      if (m != null && m.GetParameters().Length == 0) m.Invoke(this, null);
    }

    internal void callDisable() { if (enabled) call("OnDisable"); }
  }

  public sealed class Coroutine {
    internal readonly MonoBehaviour owner;
    internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal float waitUntil;
    internal bool done;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
      this.owner = owner;
      stack.Push(routine);
    }
  }

  public sealed class WaitForSeconds {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }

  public static class Time {
    public static float time { get; internal set; }
    public static int frameCount { get; internal set; }
  }

  public enum RuntimePlatform { LinuxEditor, LinuxPlayer, Android, IPhonePlayer }

  /// <summary>Set by the host or a test before the game starts.</summary>
  public static class Application {
    public static RuntimePlatform platform = RuntimePlatform.LinuxEditor;
    public static bool isEditor = true;

    public static void OpenURL(string url) { Console.WriteLine("[open] " + url); }
  }

  public static class SystemInfo {
    public static string deviceModel = "Stand-in device";
  }

  /// <summary>Player prefs kept in memory for the run.</summary>
  public static class PlayerPrefs {
    internal static readonly Dictionary<string, string> values = new Dictionary<string, string>();
    public static bool HasKey(string key) { return values.ContainsKey(key); }
    public static string GetString(string key, string defaultValue = "") {
      string v;
      return values.TryGetValue(key, out v) ? v : defaultValue;
    }
    public static void SetString(string key, string value) { values[key] = value; }
    public static void Save() {}
  }

  public class Camera : Behaviour {}

  public struct Vector2 {
    public float x, y;
  }

  public struct Vector3 {
    public float x, y, z;
  }

  public class ScriptableObject : Object {
    public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
  }

  public sealed class AudioClip : Object {
    public AudioClip(string name) { this.name = name; }
  }

  /// <summary>Prints the name of each clip it plays.</summary>
  public class AudioSource : Behaviour {
    public AudioClip clip;
    public bool loop;
    public void Play() { if (clip != null) Console.WriteLine("[audio] " + clip.name + (loop ? " (loop)" : "")); }
    public void PlayOneShot(AudioClip c) { Console.WriteLine("[audio] " + c.name); }
    public void Stop() {}
  }

  [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute {}
  [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute {}
  [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenu : Attribute {
    public string menuName { get; set; }
  }
}

namespace UnityEngine.Serialization {
  [AttributeUsage(AttributeTargets.Field)] public sealed class FormerlySerializedAs : Attribute {
    public FormerlySerializedAs(string oldName) {}
  }
}
