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
		ExclamationMark = Warning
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
