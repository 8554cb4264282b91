namespace Obrotro.GroupPolicy.Utilities
{
    using System;
    using System.Linq;
    using System.Reflection;
    using Microsoft.Practices.Unity;
    using Unity.Builder;
    using Unity.Extension;
    using Unity.Strategies;

    /// <summary>
    /// An extension to the container that adds the required strategies to create a weak-child container.  This means that policy additions to the child 
    /// container (say with TypeMapper.SetMapping) will be honored in the child, which is not the behavior in the standard unity child container.
    /// </summary>
    /// <remarks>The problem is to support runtime policy setting and getting on the container, 
    /// we need a way to track the enumerable of containers. However, using Unity, once you add the container 
    /// to the list then there is no way to remove it since the container has to be placed under a lifetime manager.
    /// We do not want to hold onto the child container as the object builder will do if you place it under a 
    /// lifetime manager, which will mean that the child will never be removed from the list. This becomes important 
    /// when adding policies on the fly. Working around this allows the 
    /// application to have smarter child creation so policy setting can work.</remarks>
    public class UnityWeakChildExtension : ContextExtension, IDisposable
    {
        /// <summary>
        /// Container the extension belongs to, represents the parent container
        /// of the containers the extension belongs to
        /// </summary>
        private readonly IUnityContainer parent;

        /// <summary>
        /// Setup strategy to resolve parent policies
        /// </summary>
        private SetupStrategy setupStrategy;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnityWeakChildExtension"/> class.
        /// </summary>
        /// <param name="parent">The container to set the parent property to.</param>
        public UnityWeakChildExtension(IUnityContainer parent)
        {
            // The parent is held here, not in Unity's Parent property; GetParentContainer reads it
            // back through Configure.
            this.parent = parent;
        }

        /// <summary>
        /// Add the strategies used by the extension.
        /// </summary>
        protected override void Initialize()
        {
            // Setup runs before the TypeMapping stage, so inherited mapping and selector policies
            // are in the build's policy list before mapping and creation use them.
            this.setupStrategy = new SetupStrategy { Parent = this.parent };
            // Kept in a field so Dispose can set its Disposed flag.
            this.Context.Strategies.Add(this.setupStrategy, UnityBuildStage.Setup);
            var preCreationStrategy = new PreCreationStrategy { Parent = this.parent };
            // PreCreation runs after the Lifetime stage, so the child's own lifetime lookup runs
            // before the parent chain is searched.
            this.Context.Strategies.Add(preCreationStrategy, UnityBuildStage.PreCreation);
        }

        private static IUnityContainer GetParentContainer(IUnityContainer container)
        {           
            // The weak-child parent wins. Otherwise Unity's Parent is returned, and null when the
            // container has no parent.
            var ext = container.Configure<UnityWeakChildExtension>();
            if (ext != null)
            {
                return ext.parent;
            }

            return container.Parent;
        }

        private static ExtensionContext GetContainerContext(IUnityContainer container)
        {   
            // Searching a container that has no ContextExtension adds one to it as a lasting side
            // effect.
            var ext = container.Configure<ContextExtension>();            
            if (ext == null)
            {
                ext = new ContextExtension();
                container.AddExtension(ext);
            }

            return ext.ExtensionContent;
        }
        /// <summary>
        /// Perform the actual dispose.  Sets the disposed flag of the setup strategy to true
        /// and releases the strategy.
        /// </summary>
        /// <param name="disposing">A flag indicating if we need to dispose managed resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The null check makes repeated disposal, and disposal from the finalizer after
            // Dispose, do nothing more.
            if (this.setupStrategy != null)
            {
                this.setupStrategy.Disposed = true;
                this.setupStrategy = null;
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        public void Dispose()
        {
            // Dispose managed and unmanaged resources
            this.Dispose(true);

            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="UnityWeakChildExtension" /> class.
        /// </summary>
        ~UnityWeakChildExtension()
        {
            // Dispose unmanaged resources only
            this.Dispose(false);
        }

        /// <summary>
        /// Finds the registration that a container holds itself for a type and name, or null.
        /// </summary>
        private static IContainerRegistration FindOwnRegistration(IUnityContainer container, Type type, string name)
        {
            return container.Registrations.FirstOrDefault(r => r.RegisteredType == type && r.Name == name);
        }

        /// <summary>
        /// Setup strategy that gives the build the registrations owned by the parents, when the
        /// child has none of its own for the requested type and name.
        /// </summary>
        private class SetupStrategy : BuilderStrategy
        {
            /// <summary>
            /// Container that contains the policies that we will inherit.
            /// </summary>
            public IUnityContainer Parent;

            /// <summary>
            /// A flag indicating that the extension that created this strategy
            /// has been disposed.
            /// </summary>
            public bool Disposed;

            /// <summary>
            /// Pre-build up method of the strategy.
            /// </summary>
            /// <param name="context">The context for the operation.</param>
            public override void PreBuildUp(ref BuilderContext context)
            {
                // A registration the child already has overrides the parent's.
                if (context.Container.IsRegistered(context.RegistrationType, context.Name))
                {
                    return;
                }

                // The parent's registration (its mapping and injection members, such as the
                // constructor to use) builds the object, while every constructor dependency comes
                // from the child. A registration whose lifetime already holds an object is left to
                // the PreCreation strategy, which shares it.
                IUnityContainer owner;
                var registration = FindRegistration(this.Parent, context.RegistrationType, context.Name, out owner);
                if (registration == null || HasValue(registration))
                {
                    return;
                }

                var overrides = new ResolverOverride[] { new ChildDependencies(context.Container) }
                    .Concat(context.Overrides ?? new ResolverOverride[0]).ToArray();
                context.Existing = owner.Resolve(context.RegistrationType, context.Name, overrides);
                context.BuildComplete = true;
            }

            /// <summary>
            /// Find a registration in a container or one of the containers parents if
            /// the container is a child container.
            /// </summary>
            /// <param name="container">Container to start searching in.</param>
            /// <param name="type">The registered type.</param>
            /// <param name="name">The registered name.</param>
            /// <param name="owner">The container that holds the registration.</param>
            /// <returns>Requested registration or null if it was not found.</returns>
            private static IContainerRegistration FindRegistration(IUnityContainer container, Type type, string name, out IUnityContainer owner)
            {
                owner = container;
                var registration = FindOwnRegistration(container, type, name);
                if (registration != null)
                {
                    return registration;
                }

                // Recursion ends at a container with neither a weak-child parent nor a Unity
                // parent, and then gives null.
                var parent = GetParentContainer(container);
                return parent != null ? FindRegistration(parent, type, name, out owner) : null;
            }
        }

        /// <summary>
        /// Resolves every constructor parameter of an object that a parent builds from the child
        /// instead. It comes first among the overrides, so any override given for the build wins.
        /// </summary>
        private class ChildDependencies : ResolverOverride, IEquatable<ParameterInfo>
        {
            private readonly IUnityContainer _child;

            public ChildDependencies(IUnityContainer child)
                : base(null)
            {
                _child = child;
            }

            public bool Equals(ParameterInfo other)
            {
                return true;
            }

            public override ResolveDelegate<TContext> GetResolver<TContext>(Type type)
            {
                return (ref TContext context) => _child.Resolve(type, null);
            }
        }

        /// <summary>
        /// Precreation strategy used to find an instance that should be shared in the container.
        /// This strategy just looks though the parent containers and not itself.  The reason 
        /// that this is needed is in the weak child container scenario we do not pull down the lifetime
        /// policies since we just inherit the weak reference.  This allows for the given container 
        /// to be disposed.  By pushing up the search to the parent the lifetime policies will be honoured.
        /// </summary>
        private class PreCreationStrategy : BuilderStrategy
        {
            /// <summary>
            /// The search starts here, never at the child itself, because the child does not
            /// inherit lifetime policies.
            /// </summary>
            public IUnityContainer Parent;

            /// <summary>
            /// Pre-build up method of the strategy.
            /// </summary>
            /// <param name="context">The context for the operation.</param>
            public override void PreBuildUp(ref BuilderContext context)
            {
                // Look for an already created instance
                object existing = QueryLifetimeStrategy(this.Parent, context.RegistrationType, context.Name);
                // A shared instance held by a parent's lifetime manager is reused instead of
                // creating a new one in the child.
                if (existing != null)
                {                    
                    context.Existing = existing;

                    // Since we found something that we want to reuse, we can just indicate the build is complete
                    // so the LifetimeStrategy doesn't attempt to overwrite it.
                    context.BuildComplete = true;
                }
            }

            /// <summary>
            /// Private helper to search for a lifetime.  Mostly needed to map the type to an instance so we search the
            /// parent chain manually in hopes of doing that.  We cannot simply call IUnityContainer.Resolve since it would
            /// run into our type mapping strategy which would push it right back down the chain.
            /// </summary>
            /// <param name="container">The container to search.</param>
            /// <param name="type">The registered type to search for.</param>
            /// <param name="name">The registered name to search for.</param>
            /// <returns>Previously created instances, or null if it was not found.</returns>
            private static object QueryLifetimeStrategy(IUnityContainer container, Type type, string name)
            {
                // Search in the parent unity container's lifetime managers for a previously created value
                var registration = FindOwnRegistration(container, type, name);
                if (registration != null && HasValue(registration))
                {
                    return registration.LifetimeManager.GetValue();
                }

                var parent = GetParentContainer(container);
                if (parent != null)
                {
                    // Continues up the chain. A null result leaves creation to the child's normal
                    // pipeline.
                    return QueryLifetimeStrategy(parent, type, name);
                }

                return null;
            }
        }

        /// <summary>
        /// True when the registration's lifetime manager holds an object.
        /// </summary>
        private static bool HasValue(IContainerRegistration registration)
        {
            var value = registration.LifetimeManager?.GetValue();
            return value != null && value != LifetimeManager.NoValue;
        }
    }
}
