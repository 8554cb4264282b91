/*
 * Holds duplicate log limit and interval settings, which default to 10 and 60.
 */
using System;

namespace com.obrotro.wi.config
{
	public class DiagnosticLoggerConfiguration
	{
		public uint duplicateLogLimit;

        public uint DuplicateLogInterval
        {
            get;
            set;
        }

		public DiagnosticLoggerConfiguration()
		{
			// Assigning through the property applies the nonzero check; setting a limit of 0
			// throws ArgumentException and keeps the previous value.
			DuplicateLogLimit = 10;
			DuplicateLogInterval = 60;
		}

	public uint DuplicateLogLimit
		{
			get
			{
				return duplicateLogLimit;
			}
			set
			{
				if (value == 0) {
					throw new ArgumentException("Limit must be greater than zero");
				}

				duplicateLogLimit = value;
			}
		}
	}
}
