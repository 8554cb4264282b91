/*
 * Launch information for streamed applications, extending CommonAppLaunchInfo with ten keyed
 * entries held in the inherited parameters map. The constructor registers every key with a null
 * value. Each typed property reads or writes its entry through getParameter and setParameter,
 * casting the stored object back on read. The key strings match the corresponding RADFile
 * value-name constants, such as RunSaferLevel and LaunchTicket.
 */
using com.obrotro.wing.types;
using com.obrotro.wing.util;

using System.Linq;

namespace com.obrotro.wing
{
	public sealed class StreamedAppLaunchInfo : CommonAppLaunchInfo
    {
		//keys
		private static readonly string key_extraCmdLine = "ExtraCmdLine";
		private static readonly string key_runSaferLevel = "RunSaferLevel";
		private static readonly string key_routing = "Routing";
		private static readonly string key_initialApp = "InitialApp";
		private static readonly string key_launchTicket = "LaunchTicket";
		private static readonly string key_packageLocation = "PackageLocation";
		private static readonly string key_userName = "UserName";
		private static readonly string key_domain = "Domain";
		private static readonly string key_domainType = "DomainType";
		private static readonly string key_licenseType = "LicenseType";

		/// <summary>
		/// Each key is added with a null value before any property is set, so every entry exists
		/// from construction onward.
		/// </summary>
		public StreamedAppLaunchInfo(): base()
        {
        	parameters[key_extraCmdLine] = null;
        	parameters[key_runSaferLevel] = null;
        	parameters[key_routing] = null;
        	parameters[key_initialApp] = null;
        	parameters[key_launchTicket] = null;
        	parameters[key_packageLocation] = null;
        	parameters[key_userName] = null;
        	parameters[key_domain] = null;
        	parameters[key_domainType] = null;
        	parameters[key_licenseType] = null;
        }
        
        public string ExtraCmdLine
    	{
    		// The stored object is cast to string, so a value of another type placed under this
    		// key would throw InvalidCastException here.
    		get { return (string)getParameter(key_extraCmdLine); }
    		set { setParameter(key_extraCmdLine, value); }
    	}
        
        public string RunSaferLevel
    	{
    		get { return (string)getParameter(key_runSaferLevel); }
    		set { setParameter(key_runSaferLevel, value); }
    	}
        
        public string Routing
    	{
    		get { return (string)getParameter(key_routing); }
    		set { setParameter(key_routing, value); }
    	}
        
        public string InitialApp
    	{
    		get { return (string)getParameter(key_initialApp); }
    		set { setParameter(key_initialApp, value); }
    	}
        
        public string LaunchTicket
    	{
    		get { return (string)getParameter(key_launchTicket); }
    		set { setParameter(key_launchTicket, value); }
    	}
        
        public string PackageLocation
    	{
    		get { return (string)getParameter(key_packageLocation); }
    		set { setParameter(key_packageLocation, value); }
    	}
        
        public string UserName
    	{
    		get { return (string)getParameter(key_userName); }
    		set { setParameter(key_userName, value); }
    	}
        
        public string Domain
    	{
    		get { return (string)getParameter(key_domain); }
    		set { setParameter(key_domain, value); }
    	}
        
        public string DomainType
    	{
    		get { return (string)getParameter(key_domainType); }
    		set { setParameter(key_domainType, value); }
    	}
        
        /// <summary>
        /// Unlike the other properties, this one stores a StreamingLicenseType object rather than a
        /// string, and the getter casts the stored object back to that type.
        /// </summary>
        public StreamingLicenseType LicenseType
    	{
    		get { return (StreamingLicenseType)getParameter(key_licenseType); }
    		set { setParameter(key_licenseType, value); }
    	}
        
        public override string ToString()
        {
            // A fixed header line comes before the base class text, so the output always starts
            // with the class name.
            string stringRep = "StreamedAppLaunchInfo\n" +
                               "Derived from " + base.ToString();
            return stringRep;
        }
	}

}
