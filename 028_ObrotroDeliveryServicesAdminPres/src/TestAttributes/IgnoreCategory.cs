namespace Obrotro.DeliveryServices.Admin.Presentation.TestAttributes
{
    /// <summary>
    /// What the UI tests skip on a class marked with UITestsIgnoreClassAttribute.
    /// </summary>
    public enum IgnoreCategory
    {
        /// <summary>
        /// The accept button check.
        /// </summary>
        AcceptButton,

        /// <summary>
        /// The close button check.
        /// </summary>
        CloseButton
    }
}
