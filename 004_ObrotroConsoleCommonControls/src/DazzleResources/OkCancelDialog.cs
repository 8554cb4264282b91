using System;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.DazzleResources
{
    public class OkCancelDialog : HeaderedContentControl
    {
        /// <summary>
        /// Initializes static members of the <see cref="OkCancelDialog"/> class. 
        /// </summary>
        static OkCancelDialog()
        {
            // Points the default style key at this type, so the style keyed by OkCancelDialog in
            // the theme is applied.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(OkCancelDialog),
                new FrameworkPropertyMetadata(typeof(OkCancelDialog)));
        }

        public IOkCancelDialogViewModel ViewModel
        {
            // This is the DataContext cast to the interface. The getter throws
            // InvalidCastException if DataContext holds some other type.
            get { return (IOkCancelDialogViewModel)DataContext; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Dependency property for Description text
        /// </summary>
        public static readonly DependencyProperty DescriptionTextProperty =
            DependencyProperty.Register("DescriptionText", typeof(string), typeof(OkCancelDialog),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the description text.
        /// </summary>
        /// <value>The description text.</value>
        public string DescriptionText
        {
            get { return (string)GetValue(DescriptionTextProperty); }
            set { SetValue(DescriptionTextProperty, value); }
        }
    }
}
