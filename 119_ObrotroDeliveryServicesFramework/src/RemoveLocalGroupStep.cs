using System;
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
	/// <summary>
	/// Class used for removing a group after a deployment
	/// </summary>
	public class RemoveLocalGroupStep : DeploymentStep
	{

		#region Members

		/// <summary>
		/// The name of the group to remove
		/// </summary>
		protected string groupName;

		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">The name of the group to remove</param>
		/// <exception cref="ArgumentNullException">The group name was null or empty</exception>
		public RemoveLocalGroupStep(string name)
		{
			// Null and empty names are both rejected with ArgumentNullException.
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name");

			groupName = name;
		}

		/// <summary>
		/// Executes the step
		/// </summary>
		/// <param name="notUsed"></param>
		public override void Execute(IDictionary<string, object> notUsed)
		{
			Trace.WriteLine("RemoveLocalGroupStep:Execute starts");

			// This step has no rollback, so a deleted group is not recreated.
			LocalGroupManager.DeleteGroup(groupName, true);

			Trace.WriteLine("RemoveLocalGroupStep:Execute ends");
		}
	}
}
