/*
 * Describes a message box for a handler to show and carries the chosen button back in Result. It
 * starts with empty texts, an OK box with an information icon, and None for both the default
 * result and the result.
 */
using System;

namespace Obrotro.Velbelia.Common
{
    public class VelbeliaMessageBoxEventArgs : EventArgs
    {
        public VelbeliaMessageBoxEventArgs()
        {
            Title = string.Empty;
            Message = string.Empty;
            MessageType = VelbeliaMessageBoxType.OK;
            Icon = VelbeliaMessageBoxIcon.Information;
            DefaultResult = VelbeliaMessageBoxResult.None;
            Result = VelbeliaMessageBoxResult.None;
        }

        public string Title { get; set; }
        public string Message { get; set; }
        public VelbeliaMessageBoxType MessageType { get; set; }
        public VelbeliaMessageBoxIcon Icon { get; set; }
        public VelbeliaMessageBoxResult DefaultResult { get; set; }
        public VelbeliaMessageBoxResult Result { get; set; }
    }
}
