/*
 * Column definition with no members; the default style key override lets a style keyed by this
 * type give its width.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace Obrotro.Console.CommonControls.Spacers
{
    public class StaticTableColumnSpacer : ColumnDefinition
    {
        static StaticTableColumnSpacer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StaticTableColumnSpacer), new FrameworkPropertyMetadata(typeof(StaticTableColumnSpacer)));
        }
    }
}
