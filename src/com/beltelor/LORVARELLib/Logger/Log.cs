/*
 * Logging goes through the ILog interface. ConsoleLog writes a level, an optional scope and the
 * message to standard output, and the static Log forwards to one shared ConsoleLog with no scope.
 */
using System;

namespace com.beltelor.LORVARELLib.Logger {
  public interface ILog {
    bool isDebug();
    void debug(string msg);
    void info(string msg);
    void error(string msg);
    ILog withScope(string scope);
  }

  /// <summary>Writes each line to standard output, after its scope.</summary>
  public sealed class ConsoleLog : ILog {
    readonly string scope;
    public ConsoleLog(string scope = "") { this.scope = scope; }

    public bool isDebug() { return true; }
    public void debug(string msg) { write("DEBUG", msg); }
    public void info(string msg) { write("INFO", msg); }
    public void error(string msg) { write("ERROR", msg); }
    /// <summary>
    /// Scopes join with no separator, so scope "net" followed by withScope("io") gives "netio".
    /// </summary>
    public ILog withScope(string s) { return new ConsoleLog(scope + s); }

    /// <summary>
    /// For example, scope "net", level INFO and message "up" print "[INFO] net up"; an empty scope
    /// adds no space.
    /// </summary>
    void write(string level, string msg) { Console.WriteLine("[" + level + "] " + (scope == "" ? "" : scope + " ") + msg); }
  }

  public static class Log {
    public static readonly ILog log = new ConsoleLog();

    public static void info(string msg) { log.info(msg); }
    public static void error(string msg) { log.error(msg); }
    public static void error(Exception e) { log.error(e.ToString()); }
  }
}
