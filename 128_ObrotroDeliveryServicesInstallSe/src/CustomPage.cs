/*
 * Content control for wizard pages that takes its look from a theme style keyed by its own type
 * and carries a bindable help string.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Install.ServerSetup
{
	public class CustomPage : ContentControl
	{
		static CustomPage()
		{
			// Without this override the control would fall back to the default ContentControl
			// style.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomPage), new FrameworkPropertyMetadata(typeof(CustomPage)));
		}

		public string HelpText
		{
			get { return (string)GetValue(HelpTextProperty); }
			set { SetValue(HelpTextProperty, value); }
		}
		public static readonly DependencyProperty HelpTextProperty =
			DependencyProperty.Register("HelpText", typeof(string), typeof(CustomPage), new FrameworkPropertyMetadata(null));

	}
}
