/*
 * Carries an error message to event handlers; the message is set when the object is created.
 */
using System;

namespace Obrotro.Velbelia.Common
{
	public class VelbeliaErrorEventArgs : EventArgs
	{
		public VelbeliaErrorEventArgs(string s)
		{
			Message = s;
		}

        public string Message { get; private set; }
	}
}
