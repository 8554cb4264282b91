/*
 * Contract that exposes a group of dialogs through one read-only property.
 */
namespace Obrotro.Velbelia.Common
{
    public interface IDialogInfoProvider
    {
        DialogGroup Dialogs { get; }
    }
}
