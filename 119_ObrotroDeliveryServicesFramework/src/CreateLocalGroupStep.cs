using System;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    /// <summary>
    /// Creates a local windows group with the required name... The step does nothing if the 
    /// group already exists...
    /// </summary>
    public class CreateLocalGroupStep : DeploymentStep
    {
        #region fields

        /// <summary>
        /// Name to create the group with
        /// </summary>
        protected string groupName;

        /// <summary>
        /// Description for the created group
        /// </summary>
        protected string groupDescription;

        /// <summary>
        /// Used during rollback. If we didnt create it here,
        /// then we should NOT delete it...
        /// </summary>
        protected bool createdHere;

        #endregion fields

        #region constructor
        /// <summary>
        /// Initialises theis with the name and 
        /// description with which to create a group
        /// </summary>
        public CreateLocalGroupStep(string name, string description)
        {
            // An empty name or description is rejected here, so Execute never passes one to
            // LocalGroupManager.
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            if (String.IsNullOrEmpty(description))
            {
                throw new ArgumentNullException("description");
            }
            this.groupName = name;
            this.groupDescription = description;
            this.createdHere = false;
        }
        #endregion constructor

        #region DeploymentStep Members


        /// <summary>
        /// Creates the group if it does not exist. If it exists 
        /// then this operation does nothing...
        /// </summary>
        public override void Execute(System.Collections.Generic.IDictionary<string, object> notUsed)
        {
            System.Diagnostics.Trace.WriteLine("CreateLocalGroupStep:Execute starts");

            try
            {
                // An existing group is left as it is and createdHere stays false, so rollback
                // leaves it in place.
                if (LocalGroupManager.GroupExists(this.groupName))
                {
                    System.Diagnostics.Trace.WriteLine(string.Format("Group {0} already exists, do nothing...", this.groupName));
                    return;
                }

                // When CreateGroup returns false without throwing, the step still succeeds but
                // createdHere stays false, so rollback does nothing.
                if (LocalGroupManager.CreateGroup(this.groupName,
                                                    this.groupDescription, true))
                {
                    this.createdHere = true;
                    
                    System.Diagnostics.Trace.WriteLine(string.Format(
                                                            "CreateLocalGroupStep: Created Group {0} [{1}]",
                                                            this.groupName, 
                                                            this.groupDescription));
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(
                                                            "CreateLocalGroupStep: Group {0} [{1}] was not created!",
                                                            this.groupName, 
                                                            this.groupDescription));
                }
            }
            catch (Exception exc)
            {
                System.Diagnostics.Trace.WriteLine(exc);
                // Rethrown after tracing so the failure still reaches the caller.
                throw;
            }

            System.Diagnostics.Trace.WriteLine("CreateLocalGroupStep:Execute ends");
        }


        /// <summary>
        /// Remove the group only if we created it during execute()
        /// </summary>
        public override void RollBack()
        {
            // if not created here then we just exit...
            if (this.createdHere == false)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("CreateLocalGroupStep: Group {0} was not created here, do nothing...", 
                                                  this.groupName));
            }

            System.Diagnostics.Trace.WriteLine("CreateLocalGroupStep:Rollback starts...");

            if (this.createdHere)
            {
                try
                {
                    // A false result is only traced; rollback does not retry or throw.
                    if (LocalGroupManager.DeleteGroup(this.groupName, true))
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format("Local group: {0} was deleted", this.groupName));
                    }
                    else
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format("Local group: {0} was NOT deleted", this.groupName));
                    }
                }
                catch (Exception exc)
                {
                    // Swallowed so that rollback of other steps can go on.
                    System.Diagnostics.Trace.WriteLine(string.Format("CreateLocalGroupStep:Rollback Error: {0}", exc));
                }
            }
            else
            {
                System.Diagnostics.Trace.WriteLine(string.Format("CreateLocalGroupStep: Group: {0} was not created here, do nothing",
                                                    this.groupName));
            }

            System.Diagnostics.Trace.WriteLine("...CreateLocalGroupStep:Rollback ends");
        }

        #endregion

    }
}
