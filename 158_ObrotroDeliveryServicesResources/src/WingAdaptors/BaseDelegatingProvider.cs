/*
 * Abstract IProvider wrapper around another provider. Subclasses implement findResources and reach
 * the wrapped provider through Provider. Disposing the wrapper disposes the wrapped provider, so
 * the wrapper takes ownership of it.
 */
using System;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public abstract class BaseDelegatingProvider : IProvider
    {
        private readonly IProvider provider;

        protected BaseDelegatingProvider(IProvider provider)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");

            this.provider = provider;
        }

        protected IProvider Provider
        {
            get { return provider; }
        }

        public abstract QueryResult findResources(Query query, Context env);

        public void Dispose()
        {
            provider.Dispose();
        }
    }
}
