/*
 * Declares a prompt contract: title and description text, a selected path, a predicate for
 * checking it, an invalid-selection message, and Show returning one of four outcomes.
 */
using System;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.MediaPrompt
{
    public interface IMediaPrompt
    {
        String Title { get; set; }
        String Description { get; set; }
        string SelectedPath { get; set; }
        string InvalidSelectionMessage { get; set; }
        Func<string, bool> ValidatePathFunc { get; set; }

        MediaPromptResult Show();
    }

    public enum MediaPromptResult
    {
        NotSpecified,
        OK,
        InvalidSelection,
        Cancelled
    }
}
