/*
 * Lets other code close the main window and learn when closing really proceeds.
 */
using System;

namespace Obrotro.Velbelia.UserInterface.Wpf
{
    public interface IWindow
    {
        event EventHandler ReallyClosing;
        void Close();
    }
}
