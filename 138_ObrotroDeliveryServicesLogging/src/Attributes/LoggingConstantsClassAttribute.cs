/*
 * Defines a parameterless marker attribute that holds no data.
 */
using System;

namespace Obrotro.DeliveryServices.Logging.Attributes
{
	public class LoggingConstantsClassAttribute : Attribute
	{
		public LoggingConstantsClassAttribute()
		{
		}
	}
}
