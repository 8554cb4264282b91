namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Database
{
    using System;
    using System.Diagnostics;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Install;

    /// <summary>
    /// This class implements a cmdlet for clients to enumerate the available SQL Server
    /// database instances.
    /// 
    /// Results can be filted by specifying certain parameters.  Exact match are enforced.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, CmdletNoun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class GetDSDqlServerInstances : Cmdlet
    {
        protected const string CmdletNoun = "DSSQLServerInstance";

        /// <summary>
        /// Optional Parameter: Filter for ServiceName (case sensitive)
        /// </summary>
        [Parameter(Mandatory = false)]
        public string ServiceName
        {
            get;
            set;
        }

        /// <summary>
        /// Optional Parameter: Filter for InstanceName (case sensitive)
        /// </summary>
        [Parameter(Mandatory = false)]
        public string InstanceName
        {
            get;
            set;
        }

        /// <summary>
        /// Optional Parameter: Filter for Version (case sensitive)
        /// </summary>
        [Parameter(Mandatory = false)]
        public string Version
        {
            get;
            set;
        }

        /// <summary>
        /// Optional Parameter: Filter for Edition (case sensitive)
        /// </summary>
        [Parameter(Mandatory = false)]
        public string Edition
        {
            get;
            set;
        }

        /// <summary>
        /// This derives from Cmdlet rather than DSCmdletBase, so it supplies its own tracer and
        /// error helpers below.
        /// </summary>
        protected override void ProcessRecord()
        {
            using (CreateCmdletTracer())
            {
                this.WriteVerbose(CmdletNoun);
                base.ProcessRecord();

                try
                {
                    // Only compatible instances are returned, with any SQLEXPRESS instance listed
                    // first, and the filters below keep that order.
                    var sqlInstances = SqlServerUtilities.GetCompatibleSqlServerInstances();

                    foreach (var sqlInstance in sqlInstances)
                    {
                        if (SqlServerInfoMatchesFilter(sqlInstance))
                        {
                            // Each match is wrapped in a PSObject, so its properties show up as
                            // regular PowerShell properties.
                            WriteObject(new PSObject(sqlInstance));
                        }
                    }
                }
                catch (Exception ex)
                {
                    RecordError(ex);
                }
                finally
                {
                    // Clear-out the SQL connection pool to mitigate a problem with Windows Impersonation
                    // Contexts being leaked when connecting using a service account.
                    System.Data.SqlClient.SqlConnection.ClearAllPools();
                }
            }
        }

        /// <summary>
        /// This is an exact match (case sensitive) on the properties of the provided info and the local filter properties.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private bool SqlServerInfoMatchesFilter(SqlServerInstanceInfo info)
        {
            // A filter that is left null is skipped. An empty string is still compared, so it only
            // matches an empty property value.
            if (ServiceName != null && !ServiceName.Equals(info.ServiceName, StringComparison.Ordinal))
            {
                return false;
            }

            if (InstanceName != null && !InstanceName.Equals(info.InstanceName, StringComparison.Ordinal))
            {
                return false;
            }

            if (Version != null && !Version.Equals(info.Version, StringComparison.Ordinal))
            {
                return false;
            }

            if (Edition != null && !Edition.Equals(info.Edition, StringComparison.Ordinal))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Error record writing to allow unit testable.
        /// </summary>
        /// <param name="ex"></param>
        private void RecordError(Exception ex)
        {
            Trace.WriteLine("Get-DSSqlServerInstance failed with exception: " + ex);
            var error = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
            WriteError(error);
        }

        /// <summary>
        /// Log output goes to the log path read from the registry when each record is processed.
        /// </summary>
        private IDisposable CreateCmdletTracer()
        {
            var path = DSRegistry.GetRegistry().Path;
            return new CmdletTracer(path.LogPath, this);
        }
    }
}
