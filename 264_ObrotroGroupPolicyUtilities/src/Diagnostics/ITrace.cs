using System.Diagnostics.CodeAnalysis;

namespace Obrotro.GroupPolicy.Utilities.Diagnostics
{
    /// <summary>
    /// Trace output used for diagnostics.
    /// </summary>
    public interface ITrace
    {
        /// <summary>
        /// Trace a message when the condition does not hold.
        /// </summary>
        void Assert(bool condition, string format, params object[] args);

        /// <summary>
        /// Trace an error.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Error", Justification = "Matches keyword on purpose")]
        void Error(string format, params object[] args);

        /// <summary>
        /// Trace an error with the given severity.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Error", Justification = "Matches keyword on purpose")]
        void Error(Severity severity, string format, params object[] args);

        /// <summary>
        /// Trace a warning.
        /// </summary>
        void Warning(string format, params object[] args);

        /// <summary>
        /// Trace a warning with the given severity.
        /// </summary>
        void Warning(Severity severity, string format, params object[] args);

        /// <summary>
        /// Trace an informational message.
        /// </summary>
        void Info(string format, params object[] args);

        /// <summary>
        /// Trace an informational message with the given severity.
        /// </summary>
        void Info(Severity severity, string format, params object[] args);

        /// <summary>
        /// Trace entry into a method.
        /// </summary>
        void Entry(Accessibility type, string className, string methodName);

        /// <summary>
        /// Trace entry into a method with a message.
        /// </summary>
        void Entry(Accessibility type, string className, string methodName, string format, params object[] args);

        /// <summary>
        /// Trace exit from a method.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Exit", Justification = "Matches keyword on purpose")]
        void Exit(Accessibility type, string className, string methodName);

        /// <summary>
        /// Trace exit from a method with a message.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Exit", Justification = "Matches keyword on purpose")]
        void Exit(Accessibility type, string className, string methodName, string format, params object[] args);
    }
}
