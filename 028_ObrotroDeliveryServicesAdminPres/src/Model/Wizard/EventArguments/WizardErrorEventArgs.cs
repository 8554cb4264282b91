/*
 * Carries one error message for an event; the message is set only by the constructor.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments {
	public class WizardErrorEventArgs:EventArgs {
		public WizardErrorEventArgs(string message) {
			Message = message;
		}
		public string Message { get; private set; }
	}
}
