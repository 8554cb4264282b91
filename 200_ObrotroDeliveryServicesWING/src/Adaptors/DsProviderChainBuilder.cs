using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using com.obrotro.wing.platform;
using com.obrotro.xml.rt;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    using Configuration = com.obrotro.wing.config.Configuration;

    /// <summary>
    /// 
    /// Very simplified version of the Wing.ProviderChainBuilder2 class.
    /// 
    /// Assembles source chains based on the Wing.Configuration object. Configuration
    /// is done via the provider chain XML passed to the constructor. It is expected that
    /// callers will use the WING provider chain configuration to allow them to modify the
    /// provider chain to a degree, however they will likely not be able to modify this
    /// class sufficiently.
    /// 
    /// Hides the underlying object model, and other implementation details. Like sessions.
    /// </summary>
    public class DsProviderChainBuilder
    {
        // Source: General configuration, wing internal state etc.
        // Used for all source chains.
        private readonly StaticEnvironmentAdaptor staticEnvironmentAdaptor;

        // Source: Dynamic configuration, the wing configuration
        // Used for all source chains.
        private readonly Configuration configuration;

        // Source: Chain machinery configuration, transforms, aggregators, chains as strings.
        // Used for source chains and aggregator chains.
        // This is the result of parsing the provider chain XML.
        private Dictionary<string, TransformerSpec[]> transformerChainSpecs;

        // Source: Provider chain configuration.
        // Used for source chains and aggregator chains.
        // This is the result of parsing the provider chain XML.
        private List<SourceSpec> sourceSpecs;
        /// <summary>
        /// These fields are set only in ReadConfig, which runs from the constructors and nowhere
        /// else.
        /// </summary>
        private AggregatorSpec aggregatorSpec;
        private string[] globalTransformerChains;

        /// <summary>
        /// Constructor. Instances are immutable once an instance is created. All configuration is loaded at
        /// construction, and nothing subsequently changes.
        ///
        /// </summary>
        /// <param name="providerChainConfig"> XML provider chain configuration. </param>
        /// <param name="staticEnvironmentAdaptor"> Static environment information. </param>
        /// <param name="configuration"> Client configuration. </param>
        /// <exception cref="Exception"> Failure to load the configuration, or in any failure condition. </exception>
        public DsProviderChainBuilder(string providerChainConfig, StaticEnvironmentAdaptor staticEnvironmentAdaptor, Configuration configuration)
        {
            this.staticEnvironmentAdaptor = staticEnvironmentAdaptor;
            this.configuration = configuration;
            ReadConfig(providerChainConfig);
        }

        /// <summary>
        /// Constructor. To use when you don't use the configuration file wing.config but the configuration has been changed at runtime by DS.
        /// 
        /// In this instance you have to pass the configuration components as constructor parameters.
        /// 
        /// Instances are immutable once an instance is created. All configuration is loaded at
        /// construction, and nothing subsequently changes.
        ///
        /// </summary>
        public DsProviderChainBuilder(string providerChainConfig, StaticEnvironmentAdaptor staticEnvironmentAdaptor, GlobalConfiguration globalConfiguration, List<MPSFarmConfig> farmConfigs, ConnectionRoutingPolicy connectionRoutingPolicy, ClientProxyPolicy clientProxyPolicy)
        {
            // Builds a Configuration from its parts in place of a loaded one. Parts that are not
            // passed stay at their Configuration defaults.
            this.staticEnvironmentAdaptor = staticEnvironmentAdaptor;
            this.configuration = new Configuration()
                                     {
                                         GlobalConfig = globalConfiguration,
                                         MPSFarmConfigs = farmConfigs,
                                         DMZRoutingPolicy = connectionRoutingPolicy,
                                         ClientProxyPolicy = clientProxyPolicy
                                     };
            ReadConfig(providerChainConfig);
        }

        #region providerChain Descriptor

        /// <summary>
        /// Build effectively all source chains in providerChain. This method can be called many times.
        ///
        /// You need to dispose of the chains when you've finished with them.
        /// </summary>
        /// <returns> All source chains that are built. </returns>
        public IProvider[] BuildSourceChains(Dictionary<string, object> parameters)
        {
            // Each source spec's factory may yield any number of sources. The chains are flattened
            // in spec order, and ToArray forces every lazy build to run now.
            IProvider[] providers = sourceSpecs.SelectMany(sourceSpec => BuildSourceChains(sourceSpec, parameters)).ToArray();

            return providers;
        }

        private IEnumerable<IProvider> BuildSourceChains(SourceSpec sourceSpec, Dictionary<string, object> parameters)
        {
            ISourcesFactory factory = CreateFactory<ISourcesFactory>(sourceSpec.FactoryClass);
            Dictionary<string, object> combinedParameters = CombineMaps(sourceSpec.Params, parameters);
            string[] chainIds = sourceSpec.TransformerChainIds;
            // Lazy: sources are wrapped only when enumerated. Transformers get the caller's
            // parameters, not the source spec's params merged in.
            IEnumerable<IProvider> providers = factory.BuildSources(staticEnvironmentAdaptor, configuration, combinedParameters).Select(source => BuildSourceChain(source, chainIds, parameters));

            return providers;
        }

        private IProvider BuildSourceChain(ISource source, IEnumerable<string> chainIds, Dictionary<string, object> sourceParameters)
        {
            try
            {
                IProvider provider = BuildTransformerChain(chainIds, source, sourceParameters);
                // After a successful build, the chain owns the source. Setting it to null stops
                // the finally block from disposing it. On failure the source is disposed.
                source = null;
                return provider;
            }
            finally
            {
                Dispose(source);
            }
        }

        /// <summary>
        /// Builds an aggregator chain from all of the source chains.
        ///
        /// You need to dispose of the returned chain when you've finished with it.
        /// </summary>
        /// <param name="providers"> The source chains (which are created with BuildSourceChain). </param>
        /// <returns> The aggregator chain. </returns>
        public IProvider BuildAggregatorChain(IProvider[] providers, Dictionary<string, object> aggregatorParameters)
        {
            IAggregatorFactory factory = CreateFactory<IAggregatorFactory>(aggregatorSpec.FactoryClass);
            Dictionary<string, object> combinedParameters = CombineMaps(aggregatorSpec.Params, aggregatorParameters);
            IAggregator aggregator = factory.CreateAggregator(staticEnvironmentAdaptor, providers, configuration, combinedParameters);
            try
            {
                IProvider provider = BuildTransformerChain(aggregatorSpec.TransformerChainIds, aggregator, aggregatorParameters);
                // The same ownership hand-off as BuildSourceChain, for the aggregator.
                aggregator = null;
                return provider;
            }
            finally
            {
                Dispose(aggregator);
            }
        }

        /// <summary>
        /// Applies the global transformers in the order listed in providerChain. (The order is first to last,
        /// Which is different from Wing which is last to first.) You need to dispose of the returned chain when
        /// you've finished with it.
        /// </summary>
        /// <param name="provider"> Provider (aggregator chain), or any IProvider really for testing. </param>
        /// <returns> The global transformer chain. </returns>
        public IProvider BuildGlobalTransformerChain(IProvider provider, Dictionary<string, object> globalParameters)
        {
            // Chains are applied first to last, so the last listed chain is outermost. With no
            // global chains configured, the provider is returned unwrapped.
            return BuildTransformerChain(globalTransformerChains, provider, globalParameters);
        }

        public static Dictionary<string, object> BuildParameters(Dictionary<string, object> baseParameters)
        {
            // Always returns a new dictionary, so callers can add entries without changing the
            // base. A null base gives an empty map.
            return baseParameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(baseParameters);
        }

        #endregion providerChain Descriptor

        #region Chain builder utilities
        /// <summary>
        /// Builds a transformer chain by chain IDs
        /// </summary>
        private IProvider BuildTransformerChain(IEnumerable<string> chainIds, IProvider provider, Dictionary<string, object> parameters)
        {
            Func<string, IProvider, IProvider> wrap = (chainId, wrappee) => BuildTransformerChain(chainId, wrappee, parameters);
            return BuildTransformerChain(chainIds, provider, wrap);
        }

        private IProvider BuildTransformerChain(string chainId, IProvider provider, Dictionary<string, object> parameters)
        {
            TransformerSpec[] spec;
            // An unknown chain id is only found when a chain is built, not when the config is
            // loaded.
            if (!transformerChainSpecs.TryGetValue(chainId, out spec))
            {
                throw new Exception(String.Format("The chain '{0}' could not be found.", chainId));
            }
            Func<TransformerSpec, IProvider, IProvider> wrap = (transformerSpec, wrappee) => BuildTransformer(transformerSpec, wrappee, parameters);
            return BuildTransformerChain(spec, provider, wrap);
        }

        /// <summary>
        /// Each value wraps the previous result, so the first value ends up innermost. If a wrap
        /// throws, every intermediate wrapper created so far is disposed. On success the list is
        /// cleared, so the finally block disposes nothing and the caller owns the chain.
        /// </summary>
        private static IProvider BuildTransformerChain<T>(IEnumerable<T> inputValues, IProvider provider, Func<T, IProvider, IProvider> wrapFunc)
        {
            var mostRecentlyWrapped = provider;
            var toDispose = new List<IProvider>();
            try
            {
                if (inputValues != null)
                {
                    foreach (T inputValue in inputValues)
                    {
                        mostRecentlyWrapped = wrapFunc(inputValue, mostRecentlyWrapped);

                        // If the process of applying a transform happens to return the original IProvider,
                        // we don't want to add it to the disposal list, or we'll cause a double-free if the
                        // same object is also returned. 
                        if (!mostRecentlyWrapped.Equals(provider))
                        {
                            toDispose.Add(mostRecentlyWrapped);
                        }
                    }
                }
                toDispose.Clear();
                return mostRecentlyWrapped;
            }
            finally
            {
                Dispose(toDispose);
            }
        }

        /// <summary>
        /// Dispose errors are traced and swallowed so one failing provider does not stop cleanup of
        /// the rest or hide the first exception.
        /// </summary>
        private static void Dispose(IProvider provider)
        {
            if (provider != null)
            {
                try
                {
                    provider.Dispose();
                }
                catch(Exception ex)
                {
                    TraceHelper.Tracer.WriteInformation("Error disposing of provider {0}: {1}", provider, ex);
                }
            }
        }

        private static void Dispose(IEnumerable<IProvider> providers)
        {
            foreach (IProvider provider in providers)
            {
                Dispose(provider);
            }
        }

        private ITransformer BuildTransformer(TransformerSpec spec, IProvider provider, Dictionary<string, object> parameters)
        {
            ITransformerFactory factory = CreateFactory<ITransformerFactory>(spec.FactoryClass);
            Dictionary<string, object> combinedParameters = CombineMaps(spec.Params, parameters);
            return factory.CreateTransformer(staticEnvironmentAdaptor, provider, configuration, combinedParameters);
        }

        /// <summary>
        /// A new factory instance is made on every call, by loading the class name from the config.
        /// The type needs a public parameterless constructor.
        /// </summary>
        private static T CreateFactory<T>(string name) where T : class
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new Exception("Missing class name to instantiate");
            }
            Type type = Platform.LoadClass(name);
            return (T)Activator.CreateInstance(type);
        }
        #endregion 

        #region Configuration loading

        /// <summary>
        /// Builds data structures based on the XML, with the XML
        /// promoted into configuration information.
        /// </summary>
        /// <param name="config"> The provider chain configuration XML. </param>
        private void ReadConfig(string config)
        {
            // The XML text is re-encoded as UTF-8 bytes because the marshaller parses bytes.
            byte[] bytes = new UTF8Encoding().GetBytes(config);
            var xmlGrammarMarhsaller = new WINGProviderChainConfig.WINGProviderChainConfigMarshaller();
            XmlMessage message = xmlGrammarMarhsaller.ParseXmlBytes(bytes);
            if (!(message is WINGProviderChainConfig.TProviderChainGroup))
            {
                throw new IOException("Configuration is invalid (not a ProviderChainGroup)");
            }
            WINGProviderChainConfig.TProviderChainGroup providerChainGroup = (WINGProviderChainConfig.TProviderChainGroup)message;
            transformerChainSpecs = ReadTransformerChains(providerChainGroup.TransformerChain);
            sourceSpecs = ReadSources(providerChainGroup.Source);
            // The aggregator element is required. If it is missing, the AggregatorSpec constructor
            // throws.
            aggregatorSpec = new AggregatorSpec(providerChainGroup.Aggregator);
            if (providerChainGroup.GlobalTransformers != null && providerChainGroup.GlobalTransformers.TransformerChainRef != null)
            {
                globalTransformerChains = providerChainGroup.GlobalTransformers.TransformerChainRef;
            } else
            {
                // An empty array rather than null, so BuildGlobalTransformerChain always has
                // something to loop over.
                globalTransformerChains = new string[0];
            }
        }

        private static List<SourceSpec> ReadSources(IEnumerable<WINGProviderChainConfig.TSource> xmlSources)
        {
            var sourceSpecs = new List<SourceSpec>();
            if (xmlSources != null)
            {
                sourceSpecs.AddRange(xmlSources.Select(xmlSource => new SourceSpec(xmlSource)));
            }
            return sourceSpecs;
        }

        private static Dictionary<string, TransformerSpec[]> ReadTransformerChains(IEnumerable<WINGProviderChainConfig.TTransformerChain> xmlChains)
        {
            var transformerChainSpecs = new Dictionary<string, TransformerSpec[]>();
            if (xmlChains != null)
            {
                foreach (WINGProviderChainConfig.TTransformerChain xmlChain in xmlChains)
                {
                    string id = xmlChain.id;
                    if (string.IsNullOrEmpty(id))
                    {
                        throw new IOException("TransformerChain with no / empty id");
                    }
                    TransformerSpec[] value = (xmlChain.Transformer ?? new WINGProviderChainConfig.TTransformer[0]).Select(transformer => new TransformerSpec(transformer)).ToArray();
                    // Add throws on a duplicate id, so two chains with the same id make the whole
                    // config fail to load. A chain with no transformers is allowed and passes its
                    // provider through unchanged.
                    transformerChainSpecs.Add(id, value);
                }
            }
            return transformerChainSpecs;
        }

        #endregion Configuration loading

        #region utils
        /// <summary>
        /// Spec params are laid down first, then each runtime map in turn. Later entries overwrite
        /// earlier ones with the same key, so runtime parameters override the XML.
        /// </summary>
        private static Dictionary<string, object> CombineMaps(Dictionary<string, string> srcMap, params Dictionary<string, object>[] maps)
        {
            var combined = new Dictionary<string, object>();
            foreach (var entry in srcMap)
            {
                combined[entry.Key] = entry.Value;
            }
            foreach (var map in maps)
            {
                combined.AddAll(map);
            }
            return combined;
        }

        private static Dictionary<string, string> ReadParameters(WINGProviderChainConfig.TParameter[] xmlParams)
        {
            if (xmlParams == null || xmlParams.Length == 0)
            {
                return new Dictionary<string, string>();
            }
            else
            {
                var @params = new Dictionary<string, string>(xmlParams.Length);
                foreach (WINGProviderChainConfig.TParameter xmlParam in xmlParams)
                {
                    // For a repeated parameter name, the last occurrence wins.
                    @params[xmlParam.name] = xmlParam.Parameter;
                }
                return @params;
            }
        }
        #endregion

        private class TransformerSpec
        {
            public TransformerSpec(WINGProviderChainConfig.TTransformer xmlSpec)
            {
                FactoryClass = xmlSpec.factory;
                if (String.IsNullOrEmpty(FactoryClass))
                {
                    throw new IOException("Transformer with no / empty factory name");
                }
                Params = ReadParameters(xmlSpec.Parameter);
            }

            public string FactoryClass { get; private set; }
            public Dictionary<string, string> Params { get; private set; }
        }

        private class SourceSpec
        {
            public SourceSpec(WINGProviderChainConfig.TSource xmlSpec)
            {
                SourceType = xmlSpec.sourceType;
                if (string.IsNullOrEmpty(SourceType))
                {
                    throw new IOException("Source with no / empty sourceType");
                }
                FactoryClass = xmlSpec.factory;
                if (string.IsNullOrEmpty(FactoryClass))
                {
                    throw new IOException("Transformer with no / empty factory class name");
                }
                Params = ReadParameters(xmlSpec.Parameter);
                // A missing chain reference list becomes an empty array, so the source is used
                // unwrapped.
                TransformerChainIds = xmlSpec.TransformerChainRef ?? new string[0];
            }

            private string SourceType { get; set; }
            public string FactoryClass { get; private set; }
            public Dictionary<string, string> Params { get; private set; }
            public string[] TransformerChainIds { get; private set; }
        }

        private class AggregatorSpec
        {
            public AggregatorSpec(WINGProviderChainConfig.TAggregator xmlSpec)
            {
                if (string.IsNullOrEmpty(xmlSpec.factory))
                {
                    throw new IOException("Transformer with no / empty factory class name");
                }
                FactoryClass = xmlSpec.factory;
                Params = ReadParameters(xmlSpec.Parameter);
                TransformerChainIds = xmlSpec.TransformerChainRef ?? new string[0];
            }

            public string FactoryClass { get; private set; }
            public Dictionary<string, string> Params { get; private set; }
            public string[] TransformerChainIds { get; private set; }
        }
    }
}
