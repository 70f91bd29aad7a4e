/*
 * Collects log messages into one process-wide string, one line per message. It drops levels above
 * the filter and remembers whether an error-level message was ever kept.
 */
using System.Windows.Forms;

namespace cybevo.StringLogger
{
 public static class Logger
 {
  private static string log = "";

  public static LogLevelFilter Filter { get; set; }
  public static bool HaveLog => log != "";
  public static string GetString => log;
  public static MessageBoxIcon HighestLevel { get; private set; } = MessageBoxIcon.Information;

  private static void Log(LogLevelFilter level, string format, object[] args)
  {
   // Lower enum values are more severe. A message is kept only when its level is at or below
   // Filter.
   if (level > Filter)
    return;
   log += string.Format(format, args) + "\n";
   // HighestLevel only ever moves from Information to Error and never resets.
   if (level <= LogLevelFilter.ERROR)
    HighestLevel = MessageBoxIcon.Error;
  }

  public static void Fatal(string format, params object[] args) => Log(LogLevelFilter.FATAL, format, args);
  public static void Error(string format, params object[] args) => Log(LogLevelFilter.ERROR, format, args);
  public static void Info(string format, params object[] args) => Log(LogLevelFilter.INFO, format, args);
  public static void Debug(string format, params object[] args) => Log(LogLevelFilter.DEBUG, format, args);
 }
}
