using System;

namespace com.obrotro.wing.types
{
    /// <summary>
    /// Enumeration of error types that can be used across sessions when converting launch information.
    /// </summary>
    public class LaunchConversionErrorType
    {
        /// <summary>
        /// Instances are only these constants; with no Equals override, comparison is by reference.
        /// </summary>
        public static readonly LaunchConversionErrorType UNSUPPORTED_ACCESS_TOKEN = new LaunchConversionErrorType("unsupported_access_token");
        public static readonly LaunchConversionErrorType UNSUPPORTED_CONNECTION_ROUTE = new LaunchConversionErrorType("unsupported_connection_route");

        private readonly String error;

        private LaunchConversionErrorType(String error)
        {
            this.error = error;
        }

		/// <inheritdoc />
		public override string ToString()
        {
            return error;
        }
    }
}
