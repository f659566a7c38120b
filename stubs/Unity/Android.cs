// Stand-in for the Android device behind AndroidJavaObject: each call is recorded with its class,
// method and arguments, and answers what the host or a test set for that class and method, else the
// type's default. An answer that is an Exception is thrown.
using System.Collections.Generic;

namespace UnityEngine {
  public struct AndroidCall {
    public readonly string className, method;
    public readonly object[] args;

    public AndroidCall(string className, string method, object[] args) {
      this.className = className;
      this.method = method;
      this.args = args;
    }
  }

  public class AndroidJavaObject {
    public static readonly List<AndroidCall> calls = new List<AndroidCall>();
    static readonly Dictionary<string, object> answers = new Dictionary<string, object>();

    public readonly string className;

    public AndroidJavaObject(string className, params object[] args) {
      this.className = className;
      if (!(this is AndroidJavaClass)) record<object>("<init>", args);
    }

    public static void setAnswer(string className, string method, object value) {
      answers[className + "#" + method] = value;
    }

    internal static void reset() {
      calls.Clear();
      answers.Clear();
    }

    R record<R>(string method, object[] args) {
      calls.Add(new AndroidCall(className, method, args));
      object answer;
      if (!answers.TryGetValue(className + "#" + method, out answer)) return default(R);
      var e = answer as System.Exception;
      if (e != null) throw e;
      return (R) answer;
    }

    public R Call<R>(string method, params object[] args) { return record<R>(method, args); }
    public void Call(string method, params object[] args) { record<object>(method, args); }
    public R CallStatic<R>(string method, params object[] args) { return record<R>(method, args); }
    public void CallStatic(string method, params object[] args) { record<object>(method, args); }
    public R GetStatic<R>(string field) { return record<R>(field, new object[0]); }
  }

  public class AndroidJavaClass : AndroidJavaObject {
    public AndroidJavaClass(string className) : base(className) {}
  }
}
