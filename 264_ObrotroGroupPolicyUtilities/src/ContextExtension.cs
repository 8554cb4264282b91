namespace Obrotro.GroupPolicy.Utilities
{
    using Microsoft.Practices.Unity;
    using Unity.Extension;

    /// <summary>
    /// An extension to the container that exposes the container's extension context.
    /// </summary>
    public class ContextExtension : UnityContainerExtension
    {
        #region Protected methods

        /// <summary>
        /// Nothing to initialize.
        /// </summary>
        protected override void Initialize()
        {
        }

        #endregion        

        #region Public Properties

        /// <summary>
        /// Gets the content of the extension.
        /// </summary>
        /// <value>The content of the extension.</value>
        public ExtensionContext ExtensionContent
        {
            get
            {
                // Exposes the protected Context, so the static helpers in UnityWeakChildExtension
                // can reach another container's policies, lifetime container and locator.
                return Context;
            }
        }       
        #endregion
    }
}
