/*
 * Writes each entry to standard error on one line: local time as HH:mm:ss, the level and the
 * message; the exception overloads append the exception's type name and message, but no stack
 * trace.
 */
using System;

namespace Mobile.Util.Common.Logging
{
    /// <summary>
    /// The app's log: a line per entry on standard error.
    /// </summary>
    public class Logger
    {
        public static Logger Instance { get; } = new Logger();

        public void Debug(string message) => Write("DEBUG", message);
        public void Debug(string message, Exception ex) => Write("DEBUG", $"{message}: {ex.GetType().Name}: {ex.Message}");
        public void Info(string message) => Write("INFO", message);
        public void Error(Exception ex, string message) => Write("ERROR", $"{message}: {ex.GetType().Name}: {ex.Message}");

        static void Write(string level, string message) => Console.Error.WriteLine($"{DateTime.Now:HH:mm:ss} {level} {message}");
    }
}
