/*
 * Defines a parameterless marker attribute that carries no data.
 */
using System;

namespace Obrotro.DeliveryServices.Logging.Attributes
{
	public class IgnoreLoggingConstantAttribute : Attribute
	{
		public IgnoreLoggingConstantAttribute()
		{
		}
	}
}
