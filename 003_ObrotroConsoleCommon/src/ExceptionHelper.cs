using System;
using Obrotro.Console.Common.Properties;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// Turns exceptions into the text that the console shows.
    /// </summary>
    public static class ExceptionHelper
    {
        /// <summary>
        /// The exception's message, followed by the messages of its inner exceptions unless the
        /// exception asks to hide its details.
        /// </summary>
        public static string GetFriendlyExceptionMessage(Exception exception)
        {
            var message = exception.Message;
            var hider = exception as IHideErrorDetails;
            if (hider != null && hider.HideErrorDetails)
            {
                return message;
            }

            for (var inner = exception.InnerException; inner != null; inner = inner.InnerException)
            {
                message += string.Format(Resources.ExceptionHelper_InnerException, message, inner.Message);
            }

            return message;
        }
    }
}
