/*
 * Reaches a Sentry bridge class on the Java side of an Android build and exposes it as IBridge.
 * instance holds the bridge only when the platform is Android and is None elsewhere. createOnError
 * first pushes the static tags, the static extras and the optional user to Java. It then returns a
 * handler that, for each log event, collects dynamic tags and extra data and sends the message,
 * level, culprit and stack trace in one report call. EventLevel maps the logger's levels onto the
 * Java enum values.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Android.Bindings;
using com.beltelor.LORVARELLib.Android.Bindings.com.beltelor.tlplib.util;
using com.beltelor.LORVARELLib.Android.Bindings.java.lang;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Logger.Reporting;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Vendor.SentryAndroid {
  public static class SentryAndroidAPI {
    public static readonly Option<IBridge> instance =
      Application.platform == RuntimePlatform.Android ? Bridge.instance.some() : Option<IBridge>.None;

    #region Bridge
    class Bridge : IBridge {
      public static readonly IBridge instance = new Bridge();
      readonly AndroidJavaClass klass;

      public string dsn { get; }

      /// <summary>
      /// Loads the Java class and reads the dsn once, so the value stays fixed for the bridge's
      /// lifetime.
      /// </summary>
      Bridge() {
        klass = new AndroidJavaClass("com.beltelor.sentry_android.SentryAndroidBridge");
        dsn = klass.CallStatic<string>("getDSN");
      }

      /// <summary>
      /// Each tag is reduced to its s string before the dictionary is copied into a Java map.
      /// </summary>
      void setStaticTags(IDictionary<string, SentryAPI.Tag> tags) =>
        klass.CallStatic("setStaticTags", GCFreeHashMap.a(tags, _ => _.s).map.java);

      void setStaticExtras(IDictionary<string, string> extras) =>
        klass.CallStatic("setStaticExtras", GCFreeHashMap.a(extras).map.java);

      void setUser(SentryAPI.UserInterface user) {
        // Absent user fields are passed as Java nulls, and an empty extras dictionary is sent as
        // null instead of an empty map.
        klass.CallStatic(
          "setUser",
          user.id.map(_ => _.value).getOrNull(),
          user.username.getOrNull(),
          user.ipAddress.map(_ => _.value).getOrNull(),
          user.email.getOrNull(),
          user.extras.isEmpty() ? null : GCFreeHashMap.a(user.extras).map.java
        );
      }

      void report(ICollection<BacktraceElem> stackTrace, string msg,
        IDictionary<string, SentryAPI.Tag> tags, IDictionary<string, string> extras,
        SentryAPI.LogLevel level, string culprit
      ) {
        klass.CallStatic("report",
          createLorvarelSentryStackTrace(stackTrace),
          msg,
          EventLevel.fromLogLevel(level).java,
          culprit,
          GCFreeHashMap.a(tags, _ => _.s).map.java,
          GCFreeHashMap.a(extras).map.java
        );
      }

      /// <summary>
      /// Splits the backtrace into three parallel arrays of equal length, so index i describes the
      /// same frame in each. A frame without file info gets a null file and line number -1.
      /// </summary>
      AndroidJavaObject createLorvarelSentryStackTrace(ICollection<BacktraceElem> backTrace) {
        var methods = backTrace.ToArray(_ => _.method);
        var files = backTrace.ToArray(_ => _.fileInfo.fold((string) null, fi => fi.file));
        var lineNos = backTrace.ToArray(_ => _.fileInfo.fold(-1, fi => fi.lineNo));
        return klass.csjo("getSentryStackTraceElems", methods, files, lineNos);
      }

      public ErrorReporter.OnError createOnError(SentryAPI.SendOnErrorData sendData) {
        setStaticTags(sendData.staticTags);
        setStaticExtras(sendData.staticExtras);
        foreach (var user in sendData.userOpt) setUser(user);
        return logEvent => {
          var data = new SentryAPI.ErrorData(logEvent);
          // Tags and extras are rebuilt for every event, so what addExtraData adds reflects the
          // moment of the error. A missing culprit is sent as "unknown".
          var tags = SentryAPI.dynamicTags();
          sendData.addExtraData.addTagsToDictionary(tags);
          var extras = new Dictionary<string, string>();
          sendData.addExtraData.addExtrasToDictionary(extras);
          report(data.original.backtrace, data.message, tags, extras, data.logLevel, data.culprit.getOrElse("unknown"));
        };
      }
    }
    #endregion

    #region Support
    public sealed class EventLevel : com.beltelor.LORVARELLib.Android.Bindings.java.lang.Enum {
      static readonly EnumBuilder<EventLevel> builder =
        EnumBuilder.a("io.sentry.event.Event$Level", jo => new EventLevel(jo));
      public static readonly EventLevel
        FATAL = builder.a("FATAL"), 
        ERROR = builder.a("ERROR"),
        WARNING = builder.a("WARNING"),
        INFO = builder.a("INFO"),
        DEBUG = builder.a("DEBUG");

      EventLevel(AndroidJavaObject java) : base(java) { }

      /// <summary>
      /// Any level outside the five known ones throws ArgumentOutOfRangeException instead of
      /// falling back to a default.
      /// </summary>
      public static EventLevel fromLogLevel(SentryAPI.LogLevel level) {
        switch (level) {
          case SentryAPI.LogLevel.Fatal: return FATAL;
          case SentryAPI.LogLevel.Error: return ERROR;
          case SentryAPI.LogLevel.Warning: return WARNING;
          case SentryAPI.LogLevel.Info: return INFO;
          case SentryAPI.LogLevel.Debug: return DEBUG;
          default:
            throw new ArgumentOutOfRangeException("level", level, null);
        }
      }
    }
    #endregion

    #region Bridge interface
    public interface IBridge {
      string dsn { get; }
      ErrorReporter.OnError createOnError(SentryAPI.SendOnErrorData sendData);
    }
    #endregion
  }
}
