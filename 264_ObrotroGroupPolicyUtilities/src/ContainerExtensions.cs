namespace Obrotro.GroupPolicy.Utilities
{
    using System;
    using Microsoft.Practices.Unity;

    public static class ContainerExtensions
    {
        /// <summary>
        /// Create a child container. The child container has all the registrations of the parent container, plus its own. Any registrations added by the child container do not affect the parent container.
        /// </summary>
        /// <returns> The new child container.</returns>
        public static IUnityContainer CreateChildContainer2(this IUnityContainer parent)
        {
            // A fresh root container rather than parent.CreateChildContainer, so Unity's own
            // Parent stays null; parent lookups come only from the extension.
            IUnityContainer container = new UnityContainer();

            // Add the weak child extension
            container.AddExtension(new UnityWeakChildExtension(parent));

            // Register the new container in the parent under a unique name, held only weakly
            parent.RegisterInstance<IUnityContainer>(
                System.Guid.NewGuid().ToString(),  // All we need is a unique name
                container, 
                new WeakLifetimeManager());  // This is what keeps us weak.  Child containers are removed once GC'ed.
            
            return container;
        }

        /// <summary>
        /// Holds only a WeakReference, so GetValue returns null once the target has been collected.
        /// </summary>
        class WeakLifetimeManager : LifetimeManager, IInstanceLifetimeManager, IDisposable {
            WeakReference value = new WeakReference(null);

            public override object GetValue(ILifetimeContainer container = null)
            {
                return value.Target;
            }

            public override void SetValue(object newValue, ILifetimeContainer container = null)
            {
                value = new WeakReference(newValue);
            }

            public override void RemoveValue(ILifetimeContainer container = null)
            {
                // Removing the registration disposes the target if it is still alive.
                Dispose();
            }

            protected override LifetimeManager OnCreateLifetimeManager()
            {
                return new WeakLifetimeManager();
            }

            public void Dispose()
            {
                if (value != null)
                {
                    IDisposable d = value.Target as IDisposable;
                    if (d != null)
                    {
                        d.Dispose();
                    }

                    // Clearing the reference makes a second Dispose a no-op.
                    value = null;
                }

                System.GC.SuppressFinalize(this);
            }
        }
    }
}
