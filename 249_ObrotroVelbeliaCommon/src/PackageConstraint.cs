namespace Obrotro.Velbelia.Common
{
    /// <summary>
    /// Plain data holder. Nothing here validates or evaluates Expression.
    /// </summary>
    public class PackageConstraint
    {
        /// <summary>
        /// Gets or sets the expression string to be evaluated.
        /// </summary>
        public string Expression { get; set; }

        /// <summary>
        /// Gets or sets the reason why the expression is good or not.
        /// </summary>
        public string Reason { get; set; }
    }
}
