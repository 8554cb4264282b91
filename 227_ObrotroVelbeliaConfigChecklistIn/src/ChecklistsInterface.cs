#region using region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Obrotro.Velbelia.Common;

#endregion

namespace Obrotro.Velbelia.ConfigChecklist.Interfaces
{
    /// <summary>
    /// Event arguments class passed to the ChecklistsChanged event in the ChecklistProvider.
    /// </summary>
    public class ChecklistsChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChecklistsChangedEventArgs"/> class.
        /// </summary>
        public ChecklistsChangedEventArgs()
        {
            // Both lists start empty rather than null, so handlers can enumerate NewChecklists and
            // OldChecklists without null checks even when the raiser fills only one side. The
            // setters are private, but the lists themselves stay mutable and can be filled after
            // construction.
            NewChecklists = new List<IChecklist>();
            // An empty OldChecklists is a valid state, for example when checklists appear for the
            // first time, so handlers should treat empty and unchanged as different cases.
            OldChecklists = new List<IChecklist>();
        }

        /// <summary>
        /// Gets the new checklists.
        /// </summary>
        /// <value>The new checklists.</value>
        public List<IChecklist> NewChecklists { get; private set; }

        /// <summary>
        /// Gets the old checklists.
        /// </summary>
        /// <value>The old checklists.</value>
        public List<IChecklist> OldChecklists { get; private set; }
    }

    /// <summary>
    /// Extension methods of ChecklistProvider for VELBELIA context.
    /// </summary>
    public static class VelbeliaContextChecklistExtensions
    {
        /// <summary>
        /// Gets the checklist provider.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public static IChecklistProvider GetChecklistProvider(this IVelbeliaContext context)
        {
            // Only the first extension in ExtensionList that implements IChecklistProvider is
            // returned, so if several extensions implement it, list order decides which one
            // callers get. Any extension that does not implement the interface is skipped.
            foreach (VelbeliaExtension extension in context.Engine.ExtensionList)
            {
                // The "as" cast yields null for extensions that are not providers instead of
                // throwing, which lets the loop pass over them.
                IChecklistProvider checkProvider = extension as IChecklistProvider;
                if (checkProvider != null)
                {
                    // Returning inside the loop ends the enumeration early, so later extensions
                    // are never inspected.
                    return checkProvider;
                }
            }
            // Returns null when no loaded extension implements IChecklistProvider, including when
            // ExtensionList is empty, so every caller has to check the result before using it.
            return null;
        }
    }

    /// <summary>
    /// Represents the interface which presents a configuration task. 
    /// </summary>
    public interface IChecklist : IChecklistBase
    {
        /// <summary>
        /// Gets the identifier of the configruation task.
        /// It is a string that uniquely identifiies the configuration task even across different technologies.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets the display name of the configuration task.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        string DisplayName { get; }

        /// <summary>
        /// Gets the steps used to perform the configuration task. 
        /// </summary>
        Collection<IChecklistStep> Steps { get; }

        /// <summary>
        /// Occurs when the Steps property is changed.
        /// </summary>
        event EventHandler StepsChanged;
    }

    /// <summary>
    /// Represents the base interface for IChecklist and IChecklistStep.
    /// </summary>
    public interface IChecklistBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets a value indicating whether this <see cref="IChecklistBase" /> is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if visible; otherwise, <c>false</c>.
        /// </value>
        bool Visible { get;  }

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        void Refresh();
    }

    /// <summary>
    ///  Represents a provider which can return a list of IChecklist.
    /// </summary>
    public interface IChecklistProvider
    {
        /// <summary>
        /// Gets a list of IChecklist.
        /// </summary>
        Collection<IChecklist> Checklists { get; }

        /// <summary>
        /// Gets a list of IChecklist which matches the predicate.
        /// </summary>
        /// <param name="matches">The matches.</param>
        /// <returns></returns>
        IEnumerable<IChecklist> GetChecklistsWhere(Predicate<IChecklist> matches);

        /// <summary>
        /// Occurs when the media is missing.
        /// </summary>
        event EventHandler MediaMissing;

        /// <summary>
        /// Occurs when the Checklists property is changed
        /// </summary>
        event EventHandler<ChecklistsChangedEventArgs> ChecklistsChanged;

        /// <summary>
        /// Executes the steps represented by the taskID.
        /// </summary>
        /// <param name="taskId">The task id.</param>
        void Execute(string taskId);

        /// <summary>
        /// Refreshes the status of the list of IChecklist.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Runs the refresh in the background.
        /// </summary>
        void AutoRefresh();

        /// <summary>
        /// Sets the choice to run configuration check list at startup.
        /// </summary>
        /// <param name="runAtStartup">if set to <c>true</c> [run at startup].</param>
        void SetStartupChoice(bool runAtStartup);
    }

    /// <summary>
    ///  Represents the interface which presents the detailed configuration step.
    /// </summary>
    public interface IChecklistStep : IChecklistBase
    {
        /// <summary>
        /// Gets the identifier of a configuration step.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets the state of the configuration step.
        /// </summary>
        IStepState CurrentState { get; }
    }

    /// <summary>
    /// Represents the interface which might return a state of the configuration.
    /// </summary>
    public interface IStepState : IChecklistBase
    {
        /// <summary>
        /// Gets the start option.
        /// </summary>
        /// <value>
        /// The start option.
        /// </value>
        IStepOption StartOption { get; }
      
        /// <summary>
        /// Gets the modify option
        /// </summary>
        /// <value>
        /// The modify option.
        /// </value>
        IStepOption ModifyOption { get; }
    }

    /// <summary>
    /// Represents a button and some text on the interface which can help the user to config the system.
    /// </summary>
    public interface IStepOption
    {
        /// <summary>
        /// Gets a value indicating whether the button is enabled..
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is executable; otherwise, <c>false</c>.
        /// </value>
        bool IsExecutable { get; }

        /// <summary>
        /// Gets the button label.
        /// </summary>
        /// <value>
        /// The display text.
        /// </value>
        string DisplayText { get; }

        /// <summary>
        /// Gets the help text which is accociated with the button.
        /// </summary>
        /// <value>
        /// The help text.
        /// </value>
        string HelpText { get; }

        /// <summary>
        /// Gets the help link .
        /// </summary>
        string HelpLink { get; }

        /// <summary>
        /// Gets the state of the button.
        /// </summary>
        string State { get; }


        /// <summary>
        /// Gets the identifier of the task only when it is excutable.
        /// Or empty if it is not excutable.
        /// </summary>
        /// <value>
        /// The task id.
        /// </value>
        string TaskId { get; }
    }
   
}
