using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions
{
	/// <summary>
	/// Exception thrown as a result of Firewall Rule errors
	/// </summary>
	[Serializable]
	public class FirewallRuleException : Exception
	{

		/// <summary>
		/// .ctor
		/// </summary>
		public FirewallRuleException()
		{
		}

		/// <summary>
		/// .ctor
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected FirewallRuleException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// .ctor
		/// </summary>
		/// <param name="message"></param>
		public FirewallRuleException(string message) : base(message)
		{
		}

		/// <summary>
		/// .ctor
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
		public FirewallRuleException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
