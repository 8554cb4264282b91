#pragma warning disable 1591

namespace Obrotro.GroupPolicy.Schema.GpoDescriptors
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Management.Automation;

    /// <summary>
    /// Provides access to a RalveVan Policy source.
    /// </summary>
    public class XDFarm
    {
        private RuntimeDefinedParameterDictionary _parameters;
        private MemoryStream _userPolicies;
        private MemoryStream _machinePolicies;

        /// <summary>
        /// Creates the possible parameters the RalveVan policy source will take.
        /// </summary>
        /// <returns>RuntimeDefinedParameter dictionary.</returns>
        public static RuntimeDefinedParameterDictionary CreateParameters()
        {
            RuntimeDefinedParameterDictionary parameters = new RuntimeDefinedParameterDictionary();
            // Mandatory within the "Controller" parameter set, so PowerShell prompts for it when
            // it is omitted.
            parameters["Controller"] = new RuntimeDefinedParameter("Controller", typeof(string), new Collection<Attribute> { new ParameterAttribute { ParameterSetName = "Controller", Mandatory = true } });

            return parameters;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XDFarm"/> class.
        /// </summary>
        /// <param name="parameters">runtime parameters.</param>
        public XDFarm(RuntimeDefinedParameterDictionary parameters)
        {
            this._parameters = parameters;
        }

        /// <summary>
        /// Gets policies in XML format.
        /// </summary>
        /// <returns>Returns users policies stream.</returns>
        public Stream GetUserGpo()
        {
            // Policies are fetched from the controller once and cached; later calls return the
            // same stream without contacting the server again.
            if (this._userPolicies == null)
            {
                // Throws if the dictionary has no "Controller" entry; a null value passes through
                // to StormSdkAccess.
                string host = (string)this._parameters["Controller"].Value;
                StormSdkAccess access = new StormSdkAccess(host);
                this._userPolicies = access.UserPoliciesFile;
            }

            // The same stream instance is returned on every call, so its position is left wherever
            // the last reader stopped.
            return this._userPolicies;
        }

        /// <summary>
        /// Gets policies in XML format.
        /// </summary>
        /// <returns>Returns machine policies stream.</returns>
        public Stream GetMachineGpo()
        {
            if (this._machinePolicies == null)
            {
                string host = (string)this._parameters["Controller"].Value;
                StormSdkAccess access = new StormSdkAccess(host);
                this._machinePolicies = access.MachinePoliciesFile;
            }

            return this._machinePolicies;
        }

        /// <summary>
        /// This function returns the admx version supported.
        /// </summary>
        /// <returns>Returns a string containing the versions in the format '&lt;prefix&gt;=&lt;version&gt;,...&lt;prefixN&gt;=&lt;versionN&gt;'</returns>
        public string SupportedVersions()
        {
            // P: PolicyDefinitions SCHEMA, S:GPSchematics .gpd default schema
            return @"P=XD;S=XD";
        }

        /// <summary>
        /// This function defines if the policies are in XML or txt format.
        /// </summary>
        /// <returns>Returns true if the policies are in XML format.</returns>
        public bool UseXml()
        {
            // Storm policies are in XML format
            return true;
        }

        /// <summary>
        /// Save cached policies in Farm.
        /// </summary>
        public void Save()
        {
            // A new connection is made on each save, so the controller value is read again at that
            // point.
            string host = (string)this._parameters["Controller"].Value;
            StormSdkAccess access = new StormSdkAccess(host);
            // Only policy sets that were fetched earlier are written back; a set never read is
            // left untouched on the controller.
            if (_machinePolicies != null)
            {
                // Machine policies are written before user policies; if the first write throws,
                // the second is never attempted.
                access.MachinePoliciesFile = _machinePolicies;
            }

            if (_userPolicies != null)
            {
                access.UserPoliciesFile = _userPolicies;
            }
        }
    }
}
