/*
 * Base for PowerShell cmdlets that add a feature instance of the class given by ClassId beneath an
 * existing parent instance. ProcessRecord picks the parent through one of three parameter sets: an
 * IIS site id plus virtual path, a feature instance object bound from the pipeline, or a parent
 * instance id string. It asks ShouldProcess first, then looks the class up on the framework
 * controller held by the registry. It resolves the parent and checks it against the class's
 * ParentType, calls CreateInstance, and writes the new instance to the pipeline. For the
 * site-and-path set, the two private static helpers walk each candidate up its parent chain to a
 * web application instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets
{
    public abstract class AddWebFeatureBase : AddFeatureBase
    {
        // Abstracts

        public abstract Guid ClassId { get; }

        // Bindable Parameters

        [Parameter(
            Position = 0,
            Mandatory = true,
            ParameterSetName = PARAM_SET_WEB_LOCATION)]
        public long SiteId { get; set; }

        /// <summary>
        /// Together with SiteId this forms the web location set; it is later compared
        /// case-insensitively with a WebApplicationInstance's VirtualPath, so "/Shop" and "/shop"
        /// match.
        /// </summary>
        [Parameter(
            Position = 1,
            Mandatory = true,
            ParameterSetName = PARAM_SET_WEB_LOCATION)]
        [ValidateNotNullOrEmpty]
        public string VirtualPath { get; set; }

        /// <summary>
        /// ValueFromPipeline lets an IFeatureInstance produced by an earlier command be piped in
        /// directly as the parent.
        /// </summary>
        [Parameter(
            Position = 0,
            Mandatory = true,
            ValueFromPipeline = true,
            ParameterSetName = PARAM_SET_PARENT_INSTANCE)]
        [ValidateNotNull]
        [ParentInstanceId(PARAM_SET_PARENT_ID)]
        public IFeatureInstance ParentInstance { get; set; }

        /// <summary>
        /// The text must be accepted by the Guid constructor; otherwise new Guid throws
        /// FormatException in ProcessRecord, after ShouldProcess has already been confirmed.
        /// </summary>
        [Parameter(
            Position = 0,
            Mandatory = true,
            ParameterSetName = PARAM_SET_PARENT_ID)]
        [ValidateNotNullOrEmpty]
        public string ParentInstanceId { get; set; }

        // Common parameter set names

        protected const string PARAM_SET_WEB_LOCATION = "WebApplicationLocation";
        /// <summary>
        /// PowerShell reports the bound set through ParameterSetName, and both switches in
        /// ProcessRecord branch on these same constants, so each set name has one definition.
        /// </summary>
        protected const string PARAM_SET_PARENT_INSTANCE = "ParentInstance";
        protected const string PARAM_SET_PARENT_ID = "ParentInstanceId";

        /// <summary>
        /// Runs once per bound input record; a pipeline of several parent instances creates one new
        /// child under each.
        /// </summary>
        protected override void ProcessRecord()
        {
            Trace.WriteLine("AddWebFeatureBase::ProcessRecord with param set: " + ParameterSetName);

            // Builds the target text shown by ShouldProcess. For example, SiteId 1 and VirtualPath
            // "/shop" give "1 : /shop " with a trailing space.
            string shouldProcess;
            switch (ParameterSetName)
            {
                case PARAM_SET_WEB_LOCATION:
                    shouldProcess = string.Format("{0} : {1} ", SiteId, VirtualPath);
                    break;
                case PARAM_SET_PARENT_INSTANCE:
                    shouldProcess = ParentInstance.Id.ToString();
                    break;
                case PARAM_SET_PARENT_ID:
                    shouldProcess = ParentInstanceId;
                    break;
                default:
                    // Any other set name, such as one declared by a derived cmdlet, stops here
                    // before confirmation is asked.
                    throw new ApplicationFailedException();
            }

            // When ShouldProcess returns false the method returns without touching the controller
            // or writing any output.
            if (!ShouldProcess(shouldProcess))
            {
                Trace.WriteLine("AddWebFeatureBase::ProcessRecord ShouldProcess returned false - user aborted");
                return;
            }

            IFrameworkController controller = DSRegistry.GetRegistry().FrameworkController;
            FeatureClass featureClass = controller.GetClass(ClassId);
            // GetClass yields null for an unknown class id, and that is turned into a terminating
            // FeatureClassNotFoundException.
            if (featureClass == null)
            {
                Trace.WriteLine("AddWebFeatureBase::ProcessRecord The feature class " + ClassId + " could not be found!");
                throw new FeatureClassNotFoundException(ClassId);
            }

            // parentId is a class id, not an instance id: it filters the site-and-path search and
            // validates the parent found by the other two sets.
            Guid parentId = featureClass.ParentType;
            IFeatureInstance parentInstance;
            switch (ParameterSetName)
            {
                case PARAM_SET_WEB_LOCATION:
                    Trace.WriteLine("AddWebFeatureBase::ProcessRecord Getting parent instance from web location " + SiteId + " " + VirtualPath);
                    parentInstance = FindParentFromIISDetails(controller, SiteId, VirtualPath, parentId);
                    break;
                case PARAM_SET_PARENT_INSTANCE:
                    Trace.WriteLine("AddWebFeatureBase::ProcessRecord Getting parent instance from FeatureInstance object passed in");
                    parentInstance = ParentInstance;
                    break;
                case PARAM_SET_PARENT_ID:
                    Trace.WriteLine("AddWebFeatureBase::ProcessRecord Getting parent instance from parent instance id " + ParentInstanceId);
                    Guid instanceId = new Guid(ParentInstanceId);
                    // Linear search of every known instance; an id with no match leaves
                    // parentInstance null, which the next check reports.
                    parentInstance = controller.FeatureInstances.FirstOrDefault(f => f.Id.Equals(instanceId));
                    break;
                default:
                    Trace.WriteLine("AddWebFeatureBase::ProcessRecord Unhandled parameter set invoked: \"" + ParameterSetName + "\"");
                    throw new ApplicationFailedException();
            }

            if (parentInstance == null)
            {
                Trace.WriteLine("AddWebFeatureBase::ProcessRecord The parent instance is null!");
                throw new FeatureInstanceNotFoundException(parentId);
            }

            // The site-and-path search already filters on this class id, so this check only
            // catches a piped-in object or an id that points at an instance of the wrong class.
            if (!parentInstance.ClassType.Equals(parentId))
            {
                Trace.WriteLine("AddWebFeatureBase::ProcessRecord The parent instance's class id is " + parentInstance.ClassType + " and not the expected " + parentId);
                throw new FeatureInstanceNotFoundException();
            }

            Trace.WriteLine("AddWebFeatureBase::ProcessRecord Found parent feature instance with id " + parentInstance.Id);
            // The new instance is created with an empty property dictionary.
            var instance = CreateInstance(featureClass, parentInstance, new Dictionary<string, string>());
            if (instance == null)
            {
                Trace.WriteLine("AddWebFeatureBase::ProcessRecord IFrameworkController::CreateInstance returned null. This should have thrown an exception!");
                throw new FeatureInstanceCreationException();
            }

            WriteVerbose(FrameworkStepsResources.AdditionSuccess);
            WriteObject(instance);
            Trace.WriteLine("AddWebFeatureBase::ProcessRecord completed okay.");
        }

        /// <summary>
        /// Helper for derived cmdlets. It logs the exception, writes a warning, and then writes a
        /// non-terminating error whose id is the exception's full type name, e.g.
        /// "System.FormatException", so the pipeline keeps running.
        /// </summary>
        protected void WriteFailure(Exception ex)
        {
            Trace.WriteLine("AddWebFeatureBase::Write passed exception: " + ex);
            WriteWarning(FrameworkStepsResources.AdditionFailure);
            ErrorRecord errorRec = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
            WriteError(errorRec);
        }

        /// <summary>
        /// Returns the first instance, in the controller's enumeration order, that is of the parent
        /// class and sits inside the given web application. It returns null when none qualifies.
        /// </summary>
        private static IFeatureInstance FindParentFromIISDetails(IFrameworkController controller, long siteId, string virtualPath, Guid parentId)
        {
            foreach (IFeatureInstance instance in controller.FeatureInstances)
            {
                if (instance.ClassType.Equals(parentId) && IsFeatureInstanceInWebApp(controller, instance, siteId, virtualPath))
                {
                    return instance;
                }
            }

            return null;
        }

        /// <summary>
        /// Recursive climb. A WebApplicationInstance answers directly by comparing site and path,
        /// and a mismatch returns false without climbing further. Any other instance defers to its
        /// parent, and a parent id of Guid.Empty marks the top of the chain, which gives false.
        /// </summary>
        private static bool IsFeatureInstanceInWebApp(IFrameworkController controller, IFeatureInstance featureInstance, long siteId, string virtualPath)
        {
            if (featureInstance is WebApplicationInstance)
            {
                WebApplicationInstance webappInstance = featureInstance as WebApplicationInstance;
                return webappInstance.SiteId == siteId
                    && webappInstance.VirtualPath.Equals(virtualPath, StringComparison.OrdinalIgnoreCase);
            }
            if (featureInstance.ParentInstance.Equals(Guid.Empty))
            {
                return false;
            }
            IFeatureInstance parentInstance = controller.GetInstance(featureInstance.ParentInstance);
            return IsFeatureInstanceInWebApp(controller, parentInstance, siteId, virtualPath);
        }
    }
}
