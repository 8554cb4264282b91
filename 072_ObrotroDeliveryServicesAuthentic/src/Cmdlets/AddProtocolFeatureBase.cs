using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Authentication.Services.Framework.Admin.Properties;

namespace Obrotro.DeliveryServices.Authentication.Services.Framework.Admin.Cmdlets
{
    /// <summary>
    /// Adds a new protocol feature instance under an Authentication Service feature instance.
    /// </summary>
    public abstract class AddProtocolFeatureBase : AddFeatureBase
    {
        /// <summary>
        /// Parameter set names. ProcessRecord and Verify switch on these, and each parameter's
        /// attribute uses them, so all of them must stay in step.
        /// </summary>
        protected const string ParamSetParentInstance = "ParentInstance";

        protected const string ParamSetParentId = "ParentInstanceId";

        /// <summary>
        /// This is the ID of the AST.
        /// </summary>
        public static readonly Guid AuthenticationServiceClassId = new Guid("f6187c57-9ed1-4169-9c81-bfd94c9b1123");

        /// <summary>
        /// Gets the ID of the protocol we are creating.
        /// </summary>
        public abstract Guid ClassId { get; }

        /// <summary>
        /// Gets or sets the instance of the Authentication Service feature to add the new
        /// protocol feature under.
        /// </summary>
        [Parameter(
            Position = 0,
            Mandatory = true,
            ValueFromPipeline = true,
            ParameterSetName = ParamSetParentInstance)]
        [ValidateNotNull]
        [ParentInstanceId(ParamSetParentId)]
        public IFeatureInstance ParentInstance { get; set; }

        /// <summary>
        /// Gets or sets the ID of the Authentication Service feature to add the new
        /// protocol feature under.
        /// </summary>
        [Parameter(
            Position = 0,
            Mandatory = true,
            ParameterSetName = ParamSetParentId)]
        [ValidateNotNullOrEmpty]
        public string ParentInstanceId { get; set; }

        /// <summary>
        /// Gets or sets a copy of the IFrameworkController interface to make calls
        /// </summary>
        protected IFrameworkController Controller { get; set; }

        /// <summary>
        /// Gets or sets the new instance to create
        /// </summary>
        protected FeatureClass NewInstanceClass { get; set; }

        /// <summary>
        /// This verifies that the the request is valid (the Authentication Service Feature Instance exists) and also
        /// verifies that it is the Authentication Service. 
        /// </summary>
        protected override void ProcessRecord()
        {
            Trace.WriteLine(string.Format("AddProtocolFeatureBase::ProcessRecord with param set: {0}", ParameterSetName));

            Verify();

            string name;
            switch (ParameterSetName)
            {
                case ParamSetParentInstance:
                    // Passed directly to ShouldProcess as its target, so the confirmation prompt
                    // shows the parent's GUID. Verify has already replaced ParentInstance with the
                    // resolved parent, so this branch reads the resolved object.
                    name = ParentInstance.Id.ToString();
                    break;
                case ParamSetParentId:
                    name = ParentInstanceId;
                    break;
                default:
                    // The default branch is only reachable for a parameter set other than the two
                    // declared on this class. Verify throws the same exception first, so in
                    // practice that check comes first.
                    throw new ApplicationFailedException();
            }

            // Ask the user if this is okay...
            if (!ShouldProcess(name))
            {
                // Declining ends this record before anything is created, and nothing is written to
                // the pipeline.
                Trace.WriteLine("AddProtocolFeatureBase::ProcessRecord ShouldProcess returned false - user aborted");
                return;
            }

            IFeatureInstance instance;
            // The parent passed here is the one resolved by Verify. In the ParentInstanceId set,
            // no instance was bound from the command line, so this depends on Verify running
            // first.
            instance = CreateInstance(NewInstanceClass, ParentInstance, new Dictionary<string, string>());
            if (instance == null)
            {
                // This should not occur because CreateInstance verifies that it cannot.
                Trace.WriteLine("AddProtocolFeatureBase::ProcessRecord IFrameworkController::CreateInstance returned null. This should have thrown an exception!");
                // A null result is turned into an exception, so callers never receive a null
                // instance on the pipeline.
                throw new FeatureInstanceCreationException();
            }

            // --------------------------
            // Write the success messages
            // --------------------------
            WriteVerbose(Resources.AdditionSuccess);
            WriteObject(instance);
            Trace.WriteLine("AddProtocolFeatureBase::ProcessRecord completed okay.");
        }

        /// <summary>
        /// Obtains the ParentInstance feature instance from the IFrameworkController interface. Throws an ApplicationFailedException if the
        /// parameter set is not handled. This also checks whether the requested instance is the Authentication Service.
        /// </summary>
        protected virtual void Verify()
        {
            IFeatureInstance parent;

            // The controller and the new instance's class are looked up on every record, before
            // the parent is resolved. A missing class therefore fails the command before the
            // confirmation prompt.
            Controller = DSRegistry.GetRegistry().FrameworkController;
            NewInstanceClass = Controller.GetClass(ClassId);
            if (NewInstanceClass == null)
            {
                Trace.WriteLine(string.Format("AddProtocolFeatureBase::Verify The feature class of the new instance: {0}, could not be found!", ClassId));
                throw new FeatureClassNotFoundException(ClassId);
            }

            switch (ParameterSetName)
            {
                case ParamSetParentInstance:
                    Trace.WriteLine("AddProtocolFeatureBase::Verify Getting parent instance from FeatureInstance object passed in");
                    parent = ParentInstance;
                    break;
                case ParamSetParentId:
                    {
                        Trace.WriteLine(string.Format("AddProtocolFeatureBase::Verify Getting parent instance from parent instance id: {0}", ParentInstanceId));
                        // new Guid throws a FormatException when ParentInstanceId is not in GUID
                        // format. When no instance has this ID, FirstOrDefault returns null, and
                        // the command fails with a not-found error.
                        parent = (from f in Controller.FeatureInstances where f.Id.Equals(new Guid(ParentInstanceId)) select f).FirstOrDefault();
                        if (parent == null)
                        {
                            Trace.WriteLine(string.Format("AddProtocolFeatureBase::Verify The parent instance: {0}, could not be found!", ParentInstanceId));
                            throw new ItemNotFoundException(string.Format("The feature instance '{0}' could not be found.", ParentInstanceId));
                        }
                        break;
                    }
                default:
                    Trace.WriteLine(string.Format("AddProtocolFeatureBase::Verify Unhandled parameter set invoked: '{0}'", ParameterSetName));
                    throw new ApplicationFailedException();
            }

            // A mismatch is only traced and does not stop the command. The protocol is still
            // created under a parent of any class.
            if (parent.ClassType != AuthenticationServiceClassId)
            {
                // This is not a fatal error, in case we have support for more child protocols in the future.
                Trace.WriteLine("AddProtocolFeatureBase::Verify Parent is not the Authentication Service.");
            }

            // Overwrites the bound parameter so that later steps can use ParentInstance whichever
            // parameter set was used.
            ParentInstance = parent;
        }

        /// <summary>
        /// Overloaded result for concrete classes abstracting away the need to know the data values ahead of time (i.e. they are prompted for configuration afterwards).
        /// </summary>
        /// <param name="newInstanceClass">Class type for the instance we are creating in the framework db.</param>
        /// <param name="parentInstance">Parent of the instance we are creating in the framework db.</param>
        /// <param name="data">Ignored; an empty data set is always used.</param>
        /// <returns>The created instance.</returns>
        protected override IFeatureInstance CreateInstance(FeatureClass newInstanceClass,
            IFeatureInstance parentInstance, Dictionary<string, string> data)
        {
            // Both arguments are checked here, before the base class is called, so a null fails
            // with the parameter's name.
            if (newInstanceClass == null)
            {
                throw new ArgumentNullException("newInstanceClass");
            }
            if (parentInstance == null)
            {
                throw new ArgumentNullException("parentInstance");
            }
            // The caller's data is always discarded in favour of an empty dictionary. Protocol
            // settings are configured after the instance exists, not at creation time.
            return base.CreateInstance(newInstanceClass, parentInstance, new Dictionary<string, string>());
        }

        /// <summary>
        /// Handles the formatting of an exception.
        /// </summary>
        /// <param name="ex">The exception received during the create instance process.</param>
        protected void WriteFailure(Exception ex)
        {
            Trace.WriteLine(string.Format("AddProtocolFeatureBase::Write passed exception: {0}", ex));

            WriteWarning(Resources.AdditionFailure);
            // The exception's full type name is used as the error ID, so the same failure type
            // always maps to the same ID. Passing null as the target object leaves the record
            // without a target.
            ErrorRecord errb = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
            WriteError(errb);
        }
    }
}
