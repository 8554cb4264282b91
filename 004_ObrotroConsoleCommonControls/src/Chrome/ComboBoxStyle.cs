#region Using directives

using System;

#endregion

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Colors for ObrotroComboBox.
    /// </summary>
    public enum ComboBoxStyle
    {
        /// <summary>
        /// Light Gray normal appearance, dark gray accents on hover/edit.
        /// </summary>
        Light = 0,       

        /// <summary>
        /// Dark appearance.
        /// </summary>
        Dark = 1,
    }
}
