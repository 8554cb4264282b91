namespace Obrotro.GroupPolicy.Utilities
{
    using System;
    using Microsoft.Practices.ObjectBuilder2;
    using Microsoft.Practices.Unity;
    using Microsoft.Practices.Unity.ObjectBuilder;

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
            // The weak-child parent wins. Otherwise the search climbs Unity's Parent chain until a
            // container with this extension is found, and gives null when there is none.
            var ext = container.Configure<UnityWeakChildExtension>();
            if (ext != null)
            {
                return ext.parent;
            }
            else if (container.Parent != null)
            {
                return UnityWeakChildExtension.GetParentContainer(container.Parent);
            }

            return null;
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
        /// Setup strategy that adds policies to the builder context to
        /// honour policies owned by the parents.
        /// </summary>
        private class SetupStrategy : IBuilderStrategy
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
            public void PreBuildUp(IBuilderContext context)
            {
                // Build keys that are not NamedTypeBuildKey are left to the normal pipeline.
                NamedTypeBuildKey? key = context.BuildKey as NamedTypeBuildKey?;
                if (!key.HasValue)
                {
                    return;
                }

                NamedTypeBuildKey currentKey = key.Value;

                // The mapping is inherited and applied first, so the remaining policies are
                // fetched for the mapped key. If the parent maps IFoo to Foo, the constructor
                // selector is looked up under Foo.
                IBuildKeyMappingPolicy mappingPolicy = InheritPolicy<IBuildKeyMappingPolicy>(context.Policies, this.Parent, currentKey);
                if (mappingPolicy != null)
                {
                    NamedTypeBuildKey? mappedKey = mappingPolicy.Map(currentKey) as NamedTypeBuildKey?;
                    if (mappedKey.HasValue)
                    {
                        currentKey = mappedKey.Value;
                    }
                }              

                // Return values are ignored; these calls are made for their side effect of copying
                // the parent's policy into context.Policies.
                InheritPolicy<IConstructorSelectorPolicy>(context.Policies, this.Parent, currentKey);
                InheritPolicy<IMethodSelectorPolicy>(context.Policies, this.Parent, currentKey);
                InheritPolicy<IPropertySelectorPolicy>(context.Policies, this.Parent, currentKey);
                InheritPolicy<IDependencyResolverPolicy>(context.Policies, this.Parent, currentKey);
                InheritPolicy<IDependencyResolverTrackerPolicy>(context.Policies, this.Parent, currentKey);
            }

            /// <summary>
            /// Post buildup context do nothing.
            /// </summary>
            /// <param name="context">The context for the operation.</param>
            public void PostBuildUp(IBuilderContext context)
            {
            }

            /// <summary>
            /// Pre teardown context do nothing.
            /// </summary>
            /// <param name="context">The context for the operation.</param>
            public void PreTearDown(IBuilderContext context)
            {
            }

            /// <summary>
            /// Post teardown context do nothing.
            /// </summary>
            /// <param name="context">The context for the operation.</param>
            public void PostTearDown(IBuilderContext context)
            {
            }

            /// <summary>
            /// Helper method to inherit a policy in to the policy list being used in a build operation.
            /// </summary>
            /// <typeparam name="T">Policy type to pull from the parent.</typeparam>
            /// <param name="policies">Policies to update.</param>
            /// <param name="container">Parent container containing the policy.</param>
            /// <param name="key">The key for the policy set to pull from.</param>
            /// <returns>The policy that was inherited.</returns>
            private static T InheritPolicy<T>(IPolicyList policies, IUnityContainer container, NamedTypeBuildKey key) where T : IBuilderPolicy
            {
                // Passing false for localOnly searches the build's whole policy list chain, so a
                // policy the child already has overrides the parent's.
                T policy = policies.GetNoDefault<T>(key, false);
                if (policy != null)
                {
                    return policy;
                }

                policy = FindPolicy<T>(container, key);
                if (policy != null)
                {
                    // Stored under the key in the build's policy list, so the later stages of this
                    // build find it there.
                    policies.Set<T>(policy, key);
                }

                return policy;
            }

            /// <summary>
            /// Find a policy in a container or one of the containers parents if
            /// the container is a child container.
            /// </summary>
            /// <typeparam name="T">Policy type to find.</typeparam>
            /// <param name="container">Container to start searching in.</param>
            /// <param name="key">The key for the policy set to find.</param>
            /// <returns>Requested policy or null if it was not found.</returns>
            private static T FindPolicy<T>(IUnityContainer container, NamedTypeBuildKey key) where T : IBuilderPolicy
            {
                // Get the extension from the Unity context and locate the own policies
                var context = GetContainerContext(container);
                // Passing true for localOnly searches only this container's own list; climbing to
                // parents is done by GetParentContainer instead.
                T policy = context.Policies.GetNoDefault<T>(key, true);
                if (policy != null)
                {
                    return policy;
                }

                // Recursion ends at a container with neither a weak-child parent nor a Unity
                // parent, and then gives null.
                var parent = GetParentContainer(container);
                if (parent != null)
                {
                    return FindPolicy<T>(parent, key);
                }
                else
                {
                    return default(T);
                }
            }
        }

        /// <summary>
        /// Precreation strategy used to find an instance that should be shared in the container.
        /// This strategy just looks though the parent containers and not itself.  The reason 
        /// that this is needed is in the weak child container scenario we do not pull down the lifetime
        /// policies since we just inherit the weak reference.  This allows for the given container 
        /// to be disposed.  By pushing up the search to the parent the lifetime policies will be honoured.
        /// </summary>
        private class PreCreationStrategy : IBuilderStrategy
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
            public void PreBuildUp(IBuilderContext context)
            {
                NamedTypeBuildKey? key = context.BuildKey as NamedTypeBuildKey?;
                if (!key.HasValue)
                {
                    return;
                }

                NamedTypeBuildKey currentKey = key.Value;

                // Look for an already created instance
                object existing = QueryLifetimeStrategy(this.Parent, currentKey);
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
            /// Post buildup context do nothing.
            /// </summary>
            /// <param name="context">The context for the operation.</param>
            public void PostBuildUp(IBuilderContext context)
            {
            }

            /// <summary>
            /// Pre teardown context do nothing.
            /// </summary>
            /// <param name="context">The context for the operation.</param>
            public void PreTearDown(IBuilderContext context)
            {
            }

            /// <summary>
            /// Post teardown context do nothing.
            /// </summary>
            /// <param name="context">The context for the operation.</param>
            public void PostTearDown(IBuilderContext context)
            {
            }

            /// <summary>
            /// Private helper to search for a lifetime.  Mostly needed to map the type to an instance so we search the
            /// parent chain manually in hopes of doing that.  We cannot simply call IUnityContainer.Resolve since it would
            /// run into our type mapping strategy which would push it right back down the chain.
            /// </summary>
            /// <param name="container">The container to search.</param>
            /// <param name="key">The key to search for.</param>
            /// <returns>Previously created instances, or null if it was not found.</returns>
            private static object QueryLifetimeStrategy(IUnityContainer container, NamedTypeBuildKey key)
            {
                // Get the extension context of the container
                var context = GetContainerContext(container);
                
                // Search in the parent unity container's lifetime strategy policy for a previously created value
                IStrategyChain chain = new StrategyChain();
                // This context is used only for a lookup. It wraps the searched container's
                // locator, lifetime and policies with an empty strategy chain and a null existing
                // object.
                BuilderContext builderContext = new BuilderContext(
                    chain,
                    context.Locator,
                    context.Lifetime,
                    context.Policies,
                    key,
                    null);

                LifetimeStrategy lifetimeStrategy = new LifetimeStrategy();
                // Only LifetimeStrategy.PreBuildUp runs, and it marks BuildComplete when a
                // lifetime manager for the key already holds a value.
                lifetimeStrategy.PreBuildUp(builderContext);
                if (builderContext.BuildComplete)
                {
                    return builderContext.Existing;
                }

                var parent = GetParentContainer(container);
                if (parent != null)
                {
                    // Continues up the chain. A null result leaves creation to the child's normal
                    // pipeline.
                    return QueryLifetimeStrategy(parent, key);
                }

                return null;
            }
        }
    }
}
