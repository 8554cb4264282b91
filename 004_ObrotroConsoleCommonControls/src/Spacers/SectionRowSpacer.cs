/*
 * Row definition with no members whose only behavior is looking up its default style by this type,
 * not RowDefinition.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace Obrotro.Console.CommonControls.Spacers
{
    public class SectionRowSpacer : RowDefinition
    {
        static SectionRowSpacer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SectionRowSpacer), new FrameworkPropertyMetadata(typeof(SectionRowSpacer)));
        }
    }
}
