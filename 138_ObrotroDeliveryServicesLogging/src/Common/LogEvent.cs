using System;

namespace Obrotro.DeliveryServices.Logging.Common
{
	/// <summary>
	/// Carries one message with its ids for ILogConsumer handlers; all values are fixed once
	/// constructed.
	/// </summary>
	public class LogEvent : EventArgs
	{
		public LogEvent(string message, MessageType type, ushort categoryId, ushort eventId)
		{
			Message = message;
			Type = type;
			Id = eventId;
			Category = categoryId;
		}

		public MessageType Type { get; private set; }
		public string Message { get; private set; }
		public ushort Id { get; private set; }
		public ushort Category { get; private set; }
	}

	/// <summary>
	/// Message type.
	/// </summary>
	public enum MessageType
	{
		SUCCESS,
		INFORMATION,
		WARNING,
		ERROR,

		// The names that the later parts log under; Critical is written as an error.
		Success = SUCCESS,
		Audit = SUCCESS,
		Information = INFORMATION,
		INFO = INFORMATION,
		Informational = INFORMATION,
		Warning = WARNING,
		WARN = WARNING,
		Error = ERROR,
		Critical,
		VeryImportant = Critical,
		// Named only by the web proxy's trace table; nothing logs under it.
		Debug
	}
}
