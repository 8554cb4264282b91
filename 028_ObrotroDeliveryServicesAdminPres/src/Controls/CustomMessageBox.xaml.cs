using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
	public enum Icon
	{
		OK,
		Warning,
		Error,
		Information,
		Question,
		Stop = Error,
		ExclamationMark = Warning,

		// The names that the feature plug-ins show results and synchronization states with.
		StopError = Error,
		Success = OK,
		SynchronizationOk = OK,
		SynchronizationError = Error,
		SynchronizationInProgress = Information
	}


	/// <summary>
	/// Same members in the same order as Icon, plus Security.
	/// </summary>
	public enum TooltipIcon
	{
		OK,
		Warning,
		Error,
		Information,
		Question,
		Security
	}
}
