namespace Obrotro.Windows.Controls.PropertyEditors
{
    #region ButtonId enum

    /// <summary>
    /// Used to indicate to a property editor what a given button's primary purpose is.
    /// </summary>
    public enum PropertyEditorButtonId
    {
        /// <summary>
        /// The button is for navigating to the previous step. Used by <see cref="PropertyEditorWizard"/> only.
        /// </summary>
        Back,
        /// <summary>
        /// The button is for navigating to the next step. Used by <see cref="PropertyEditorWizard"/> only.
        /// </summary>
        Next,
        /// <summary>
        /// The button is for navigating to the final step. Used by <see cref="PropertyEditorWizard"/> only.
        /// </summary>
        Finish,
        /// <summary>
        /// The button is for accepting the changes made in the editor. Used by <see cref="PropertyEditorDialog"/>
        /// only.
        /// </summary>
        Accept,
        /// <summary>
        /// The button is for applying the current changes made in the editor without exiting it. Used by
        /// <see cref="PropertyEditorDialog"/> only.
        /// </summary>
        Apply,
        /// <summary>
        /// The button is for rejecting the current changes made in the editor without applying them.
        /// </summary>
        Cancel,
    }

    #endregion
}
