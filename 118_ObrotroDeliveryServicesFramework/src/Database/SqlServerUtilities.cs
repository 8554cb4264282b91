namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Database
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Management;

    /// <summary>
    /// This class contains functions to obtain information about SQL Server and its
    /// databases installed on this machine. The reason for creating a new version of this
    /// class is so that when WiX Setup runs, it will be able to obtain information about
    /// the available SQL Server using a static method call instead of executing a Powershell
    /// cmdlet/command.  This is an effort to make the installation process more reliable.
    /// </summary>
    public static class SqlServerUtilities
    {
        private const string DefaultSqlServerExpressInstanceName = "SQLEXPRESS";
        /// <summary>SQL Server 2008 version definitions are 10.00.xxxx.xx, but there are actually separate defined built
        /// for R2 versions.</summary>
        private const string SqlServer2008AnyVersionPrefix = "10.";

        /// <summary>
        /// SQLServiceType 1 limits the results to database engine services, and the instanceID
        /// property gives one row for each engine instance.
        /// </summary>
        private
            const string Query = @"select * from SqlServiceAdvancedProperty where SQLServiceType = 1 and PropertyName = 'instanceID'";

        // Note, a last slash is added later in this namespace.
        private const string BaseNamespace = @"root\Microsoft\sqlserver";

        /// <summary>
        /// This function queries WMI for all SQL Server database instances.
        /// </summary>
        /// <returns></returns>
        public static List<SqlServerInstanceInfo> GetSqlServerInstances()
        {
            // On every failure path this method returns this list, which may be empty, so callers
            // never receive null.
            var returnList = new List<SqlServerInstanceInfo>();

            try
            {
                // An empty namespace means neither the 2005 nor the 2008 WMI provider namespace
                // exists.
                var wmiNamespace = GetCorrectWmiNameSpace();
                if (string.IsNullOrEmpty(wmiNamespace))
                {
                    TraceLine("No suitable WmiNamespace found");
                    return returnList;
                }

                TraceLine("Using WmiNamespace: {0}", wmiNamespace);
                var wmiQuery = new ManagementObjectSearcher(wmiNamespace, Query);
                var managementObjectCollection = wmiQuery.Get();

                // if there are no results found, return an empty list.
                if (managementObjectCollection.Count == 0)
                {
                    TraceLine("No SQL Server database instances discovered");
                    return returnList;
                }

                TraceLine("{0} SQL Server database instances discovered :", managementObjectCollection.Count);
                TraceLine("Instance Name \t ServiceName \t Edition \t Version \t");

                foreach (var managementObject in managementObjectCollection)
                {
                    // Each instance costs two more WMI queries, one for the version and one for
                    // the edition.
                    var serviceName = managementObject["ServiceName"].ToString();
                    var instanceName = GetInstanceNameFromServiceName(serviceName);

                    var version = GetWmiPropertyValueForEngineService(serviceName, wmiNamespace, "Version");
                    var edition = GetWmiPropertyValueForEngineService(serviceName, wmiNamespace, "SKUNAME");

                    returnList.Add(new SqlServerInstanceInfo(serviceName, instanceName, version, edition));

                    TraceLine("{0},\t{1},\t{2},\t{3}", instanceName, serviceName, edition, version);
                }
            }
            catch (ManagementException e)
            {
                // Only ManagementException is caught, so an instance that fails partway leaves the
                // entries already collected in the returned list.
                TraceLine("Failure in management layer: {0}", e);
            }
            return returnList;
        }

        public static List<SqlServerInstanceInfo> GetCompatibleSqlServerInstances()
        {
            // Only versions that start with "10." are kept, which covers 2008 and 2008 R2; for
            // example 10.50.1600.1 is kept and 11.0.2100.60 is dropped.
            var compatibleInstances = GetSqlServerInstances().Where(IsSqlServer2008Any).ToList();

            Predicate<SqlServerInstanceInfo> favouriteTest =
                (info => DefaultSqlServerExpressInstanceName.Equals(info.InstanceName));
            // Both filters are deferred and each enumerates the list, so the Express instances
            // come first while the rest keep their discovery order.
            var goodInstances = compatibleInstances.Where((info => favouriteTest(info)));
            var okayInstances = compatibleInstances.Where((info => !favouriteTest(info)));
            var sortedSqlServerInstances = goodInstances.Concat(okayInstances);
            return sortedSqlServerInstances.ToList();
        }

        public static SqlServerInstanceInfo GetBestCompatibleSqlServerInstance()
        {
            // Returns null when no compatible instance exists.
            return GetCompatibleSqlServerInstances().FirstOrDefault();
        }

        private static string GetCorrectWmiNameSpace()
        {
            try
            {
                // Get all namespaces so that we can find the latest.
                var scope = new ManagementScope(BaseNamespace);
                // Enumerating the __namespace instances under the base lists the child namespaces,
                // one per installed provider version.
                var path = new ManagementPath("__namespace");
                var nameSpaceSearcher = new ManagementClass(scope, path, null);
                var namespaces = new List<string>();

                foreach (ManagementObject managementObject in nameSpaceSearcher.GetInstances())
                {
                    namespaces.Add(managementObject["Name"].ToString());
                }

                // return the most recent version if it exists.
                return GetWmiNamespaceToUse(BaseNamespace, namespaces);
            }
            catch (ManagementException me)
            {
                TraceLine("Error using management framework to query WMI: {0}", me);
            }
            // An empty result tells GetSqlServerInstances to return no instances.
            return string.Empty;
        }

        /// <summary>
        /// WMI Namespaces follow a fairly predictable naming convention whereby
        /// higher versions of SQL Server are directly descended from simpler 
        /// namespaces. Therefore if a user has both a 2008 and 2005 instance of
        /// SQL Server, only the 2008 namespace will appear. 
        /// </summary>
        /// <param name="baseNamespace"></param>
        /// <param name="namespaces"></param>
        /// <returns></returns>
        private static string GetWmiNamespaceToUse(string baseNamespace, ICollection<string> namespaces)
        {
            // SQL Server 2008
            if (namespaces.Contains("ComputerManagement10"))
            {
                // ComputerManagement10 is checked first so that the newer provider wins when both
                // exist.
                return baseNamespace + @"\ComputerManagement10";
            }

            // SQL Server 2005
            if (namespaces.Contains("ComputerManagement"))
            {
                return baseNamespace + @"\ComputerManagement";
            }

            return string.Empty;
        }

        /// <summary>
        /// This function extracts a instance name given a service name.
        /// 
        /// The serviceName has either
        ///  1) no dollar sign => instancename = servicename
        ///  or
        ///  2) a dollar sign => instance name = text following the dollar sign
        /// 
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        private static string GetInstanceNameFromServiceName(string serviceName)
        {
            // A null or empty name maps to an empty instance name rather than throwing.
            if (string.IsNullOrEmpty(serviceName))
            {
                return string.Empty;
            }

            // The default instance's service has no dollar sign and keeps its full name, for
            // example MSSQLSERVER.
            if (string.Equals(serviceName, "MSSQLSERVER", StringComparison.OrdinalIgnoreCase))
            {
                return serviceName;
            }

            // Find the index of the dollar sign
            var index = serviceName.IndexOf('$');
            // When there is no '$' or it is the first character, the whole service name is used;
            // for example MSSQL$SQLEXPRESS becomes SQLEXPRESS.
            if (index <= 0)
            {

                return serviceName;
            }

            return serviceName.Substring(index + 1);
        }

        /// <summary>
        /// This function returns the value of a property for an SQL Server service
        /// instance.
        /// 
        /// Property names used: ServiceName, Version, SKUNAME
        /// 
        /// </summary>
        /// <param name="serviceName"></param>
        /// <param name="wmiNamespace"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        private static string GetWmiPropertyValueForEngineService(string serviceName, string wmiNamespace, string propertyName)
        {
            // Returns an empty string when no row matches; if several rows match, the last one
            // wins.
            var returnValue = string.Empty;

            // Both values are escaped because they are placed inside single-quoted WQL literals.
            var wmiQueryStr = string.Format(@"select * from SqlServiceAdvancedProperty where SQLServiceType = 1 and PropertyName = '{0}' and ServiceName = '{1}'", EscapeWqlString(propertyName), EscapeWqlString(serviceName));

            var query = new ManagementObjectSearcher(wmiNamespace, wmiQueryStr);

            foreach (var managementObject in query.Get())
            {
                returnValue = managementObject["PropertyStrValue"].ToString();
            }

            return returnValue;
        }

        /// <summary>
        /// Escapes a value for use inside a single-quoted WQL string literal.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeWqlString(string value)
        {
            // Backslashes are doubled before quotes are escaped, so the backslash added for a
            // quote is not doubled again; for example a'b becomes a\'b.
            return value == null ? null : value.Replace(@"\", @"\\").Replace("'", @"\'");
        }

        /// <summary>
        /// Determines whether the instance is any SQL Server 2008 version (including R2),
        /// based on the version prefix.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private static bool IsSqlServer2008Any(SqlServerInstanceInfo info)
        {
            if (info == null)
            {
                return false;
            }

            var version = info.Version;
            // The prefix check uses the current culture, and a missing version excludes the
            // instance.
            return !string.IsNullOrEmpty(version) && version.StartsWith(SqlServer2008AnyVersionPrefix);
        }

        private static void TraceLine(string format, params object[] args)
        {
            // The format is always applied, so a literal brace in a message that has no arguments
            // would throw.
            Trace.WriteLine(string.Format(format, args));
        }
    }
}
