/*
 * Lists the icons the models pick by install state; each member's EmbeddedResource attribute names
 * the icon file it stands for.
 */
using Obrotro.IconConverter;

namespace Obrotro.Velbelia.UserInterface.Wpf.Resources
{
    public enum ImageId
    {
        [EmbeddedResource("000_Alert2_Combo_all.ico")] Alert,
        [EmbeddedResource("000_warning_all.ico")] Warning,
        [EmbeddedResource("000_Error_Combo_all.ico")] Error,
        [EmbeddedResource("000_Info_Combo_all.ico")] Info,
        [EmbeddedResource("000_Info2_Combo_all.ico")] Info2,
        [EmbeddedResource("000_Initialized_Combo_all.ico")] Refresh,
        [EmbeddedResource("000_ok_Combo_all.ico")] OK,
        [EmbeddedResource("000_Play_Combo_all.ico")] Play
    }
}
