#region Using directives

using System;
using System.Linq;

#endregion

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Type of split button, dictates styling only.
    /// </summary>
    public enum SplitButtonType
    {
        /// <summary>
        /// Button can be the target of an action and it also has a drop-down.
        /// The drop-down arrow is separated from the action button.
        /// </summary>
        Default = 0,

        /// <summary>
        /// This button is a drop down. Pressing the button gives a drop-down of
        /// options. This is a combo box.
        /// </summary>
        ComboBox = 1,

        /// <summary>
        /// This button is a drop down. Pressing the button gives a drop-down of
        /// options. This is a combo box. The drop-down arrow is pushed to the 
        /// right of the button.
        /// </summary>
        ComboBoxRight = 2,

        /// <summary>
        /// Button has action combined with drop-down, drop-down arrow is at left
        /// of button in a vertical divider column.
        /// </summary>
        Left = 3,

        /// <summary>
        /// Button has a horizontal divider with a button above and below.
        /// </summary>
        MiddleH = 4,

        /// <summary>
        /// Button has action combined with drop-down, drop-down arrow is at right
        /// of button in a vertical divider column.
        /// </summary>
        Right = 5,
    }
}
