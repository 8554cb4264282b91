/*
 * Row definition with no members; overriding the default style key lets a style keyed by this type
 * set its height.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace Obrotro.Console.CommonControls.Spacers
{
    public class RadioButtonRowSpacer : RowDefinition
    {
        static RadioButtonRowSpacer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadioButtonRowSpacer), new FrameworkPropertyMetadata(typeof(RadioButtonRowSpacer)));
        }
    }
}
