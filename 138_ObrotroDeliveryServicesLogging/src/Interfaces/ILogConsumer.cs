using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.Logging.Interfaces
{
	/// <summary>
	/// A log consumer.
	/// </summary>
	public interface ILogConsumer
	{
		/// <summary>
		/// Signature matches the EventHandler pattern, so this can be attached to an event that
		/// raises LogEvent.
		/// </summary>
		void LogMessageReceived(object sender, LogEvent ev);
	}
}
