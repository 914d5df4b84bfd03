using Lanlavel.Base.Errors;

namespace Lanlavel.Base.Interfaces {
  /// <summary>
  ///   Type defining the severity of the log entry.
  /// </summary>
  public enum LoggerEntryType {
    Error,
    Warning,
    Info,
    Debug,
    TraceEvent,
    DEBUG_PURPOSE
  };

  /// <summary>
  ///   Simple logger interface to output information at different levels within an
  ///   asynchronous communication framework.
  /// </summary>
  public interface ILogger {
    /// <summary>
    ///   Log an entry at a specific level.
    /// </summary>
    /// <param name="objectID">Object the information belongs to.</param>
    /// <param name="entryType">Type or severity of the log entry.</param>
    /// <param name="format">Format string for the log entry.</param>
    /// <param name="args">Additional arguments to use as part of the format.</param>
    void Log(LoggerEntryType   entryType,
             ObjectID   objectID,
             string     format,
             params object[] args);

    /// <summary>
    ///   Log an entry at a specific level.
    /// </summary>
    /// <param name="objectID">Object the information belongs to.</param>
    /// <param name="format">Format string for the log entry.</param>
    /// <param name="args">Additional arguments to use as part of the format.</param>
    void Error(ObjectID objectID, string format, params object[] args);

    /// <summary>
    ///   Log an entry at a specific level.
    /// </summary>
    /// <param name="objectID">Object the information belongs to.</param>
    /// <param name="format">Format string for the log entry.</param>
    /// <param name="args">Additional arguments to use as part of the format.</param>
    void Warning(ObjectID objectID, string format, params object[] args);

    /// <summary>
    ///   Log an entry at a specific level.
    /// </summary>
    /// <param name="objectID">Object the information belongs to.</param>
    /// <param name="format">Format string for the log entry.</param>
    /// <param name="args">Additional arguments to use as part of the format.</param>
    void Info(ObjectID objectID, string format, params object[] args);

    /// <summary>
    ///   Log an entry at a specific level.
    /// </summary>
    /// <param name="objectID">Object the information belongs to.</param>
    /// <param name="format">Format string for the log entry.</param>
    /// <param name="args">Additional arguments to use as part of the format.</param>
    void Debug(ObjectID objectID, string format, params object[] args);
  }
}
