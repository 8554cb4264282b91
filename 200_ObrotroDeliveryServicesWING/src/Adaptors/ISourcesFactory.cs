/*
 * Declares a factory that turns an environment adaptor, a WING configuration and a dictionary of
 * named parameters into a collection of sources.
 */
using System.Collections.ObjectModel;
using System.Configuration;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.XPath;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.config;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    public interface ISourcesFactory
    {
        Collection<ISource> BuildSources(StaticEnvironmentAdaptor env, com.obrotro.wing.config.Configuration config, Dictionary<string, object> sourceParams);
    }
}
