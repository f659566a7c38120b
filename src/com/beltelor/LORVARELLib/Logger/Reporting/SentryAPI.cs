/*
 * Data types for reporting logged errors. LogEvent carries a message, a level and a backtrace of
 * BacktraceElem frames, and ErrorData reads the message, level and culprit from one LogEvent.
 * SendOnErrorData gathers fixed tags and extras, an optional user and further extra data.
 * ErrorReporter.OnError is the callback shape for receiving LogEvents, and dynamicTags builds tags
 * whose values change per call.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Logger.Reporting {
  public struct BacktraceElem {
    /// <summary>
    /// Kept together so that a frame has both a file and a line, or neither.
    /// </summary>
    public struct FileInfo {
      public readonly string file;
      public readonly int lineNo;
      public FileInfo(string file, int lineNo) { this.file = file; this.lineNo = lineNo; }
    }

    public readonly string method;
    public readonly Option<FileInfo> fileInfo;

    public BacktraceElem(string method, Option<FileInfo> fileInfo) {
      this.method = method;
      this.fileInfo = fileInfo;
    }
  }

  /// <summary>One error as the game logged it.</summary>
  public struct LogEvent {
    public readonly string message;
    public readonly SentryAPI.LogLevel level;
    /// <summary>
    /// The first element is the top frame, which ErrorData.culprit reads.
    /// </summary>
    public readonly ImmutableList<BacktraceElem> backtrace;

    public LogEvent(string message, SentryAPI.LogLevel level, ImmutableList<BacktraceElem> backtrace) {
      this.message = message;
      this.level = level;
      this.backtrace = backtrace;
    }
  }

  public static class ErrorReporter {
    public delegate void OnError(LogEvent data);
  }

  public static class SentryAPI {
    /// <summary>
    /// The underlying values run from 0 for Fatal up to 4 for Debug.
    /// </summary>
    public enum LogLevel { Fatal, Error, Warning, Info, Debug }

    public struct Tag {
      public readonly string s;
      public Tag(string s) { this.s = s; }
    }

    public struct UserId {
      public readonly string value;
      public UserId(string value) { this.value = value; }
    }

    public struct IpAddress {
      public readonly string value;
      public IpAddress(string value) { this.value = value; }
    }

    public sealed class UserInterface {
      public readonly Option<UserId> id;
      public readonly Option<string> username, email;
      public readonly Option<IpAddress> ipAddress;
      public readonly IDictionary<string, string> extras;

      /// <summary>
      /// The parameters put ipAddress before email, unlike the field declarations, so positional
      /// calls must follow this order.
      /// </summary>
      public UserInterface(
        Option<UserId> id, Option<string> username, Option<IpAddress> ipAddress, Option<string> email,
        IDictionary<string, string> extras
      ) {
        this.id = id;
        this.username = username;
        this.ipAddress = ipAddress;
        this.email = email;
        this.extras = extras;
      }
    }

    /// <summary>Tags and extras added to every error when it is sent.</summary>
    public sealed class ExtraData {
      readonly IDictionary<string, Tag> tags;
      readonly IDictionary<string, string> extras;

      public ExtraData(IDictionary<string, Tag> tags, IDictionary<string, string> extras) {
        this.tags = tags;
        this.extras = extras;
      }

      /// <summary>
      /// Copies into d with the indexer, so a key already in d takes this object's value instead of
      /// throwing as Add would.
      /// </summary>
      public void addTagsToDictionary(IDictionary<string, Tag> d) { foreach (var kv in tags) d[kv.Key] = kv.Value; }
      /// <summary>
      /// Extras follow the same overwrite rule.
      /// </summary>
      public void addExtrasToDictionary(IDictionary<string, string> d) { foreach (var kv in extras) d[kv.Key] = kv.Value; }
    }

    public sealed class SendOnErrorData {
      public readonly IDictionary<string, Tag> staticTags;
      public readonly IDictionary<string, string> staticExtras;
      public readonly Option<UserInterface> userOpt;
      public readonly ExtraData addExtraData;

      public SendOnErrorData(
        IDictionary<string, Tag> staticTags, IDictionary<string, string> staticExtras,
        Option<UserInterface> userOpt, ExtraData addExtraData
      ) {
        this.staticTags = staticTags;
        this.staticExtras = staticExtras;
        this.userOpt = userOpt;
        this.addExtraData = addExtraData;
      }
    }

    /// <summary>The culprit is the method of the top frame; None without a backtrace.</summary>
    public struct ErrorData {
      public readonly LogEvent original;
      public ErrorData(LogEvent original) { this.original = original; }

      public string message { get { return original.message; } }
      public LogLevel logLevel { get { return original.level; } }
      public Option<string> culprit {
        // For example, a backtrace whose first frame has the method "Update" gives Some("Update"),
        // and an empty backtrace gives None.
        get { return original.backtrace.IsEmpty ? Option<string>.None : original.backtrace[0].method.some(); }
      }
    }

    /// <summary>Tags that are read anew for each error.</summary>
    public static Dictionary<string, Tag> dynamicTags() {
      // A new dictionary is built on each call, so the frame tag holds Time.frameCount at the time
      // of the call and the caller owns the result.
      return new Dictionary<string, Tag> { { "frame", new Tag(UnityEngine.Time.frameCount.ToString()) } };
    }

    public struct DSN {
      /// <summary>
      /// Holds an already parsed Uri, so malformed text fails when the Uri is built, before this
      /// struct exists.
      /// </summary>
      public readonly Uri reportingUrl;
      public DSN(Uri reportingUrl) { this.reportingUrl = reportingUrl; }
    }
  }
}
