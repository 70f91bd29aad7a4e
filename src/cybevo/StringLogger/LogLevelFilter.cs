/*
 * Log levels with gapped numeric values, FATAL 0 through OFF 200.
 */
namespace cybevo.StringLogger
{
 public enum LogLevelFilter
 {
   FATAL = 0,
   ERROR = 25,
   WARNING = 50,
   INFO = 75,
   DEBUG = 100,
   OFF = 200,
 }
}
