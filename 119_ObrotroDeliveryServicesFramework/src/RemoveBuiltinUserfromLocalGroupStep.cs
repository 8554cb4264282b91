using System;
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
	/// <summary>
	/// Handles removing a specified domain joined, network service or local machine account from the specified group defined in the Xml.
	/// </summary>
	public class RemoveBuiltinUserfromLocalGroupStep : DeploymentStep
	{

		#region Members

		/// <summary>
		/// Name of the group to use
		/// </summary>
		protected string GroupName;

		/// <summary>
		/// Name of the user to remove from the group
		/// </summary>
		protected string UserName;

		/// <summary>
		/// Determines if this step removed the user from the group.  Used only for rollback
		/// </summary>
		protected bool RemovedHere;

		#endregion

		/// <summary>
		/// Constructor for RemoveBuiltinUserfromLocalGroupStep
		/// </summary>
		/// <param name="user">The user to remove from the group</param>
		/// <param name="group">The group to use</param>
		public RemoveBuiltinUserfromLocalGroupStep(string user, string group)
		{
			// Null and empty are both rejected, and both throw ArgumentNullException.
			if(string.IsNullOrEmpty(user))
				throw new ArgumentNullException("user");
			if (string.IsNullOrEmpty(group))
				throw new ArgumentNullException("group");

			GroupName = group;
			UserName = user;
			RemovedHere = false;
		}

		/// <summary>
		/// Executes the step
		/// </summary>
		/// <param name="notUsed"></param>
		public override void Execute(IDictionary<string, object> notUsed)
		{
			Trace.WriteLine("AddBuiltinUsertoLocalGroupStep:Execute starts");

			// Without ignoreNotPresent, RemoveMember is true only when this call removed the member.
			RemovedHere = LocalGroupManager.RemoveMember(UserName, GroupName, false);
			
			Trace.WriteLine("AddBuiltinUsertoLocalGroupStep:Execute ends");
		}

		/// <summary>
		/// Rolls back the step
		/// </summary>
		public override void RollBack()
		{
			Trace.WriteLine("RemoveBuiltinUserfromLocalGroupStep:Rollback...");

			// The member is added back only when this step recorded removing it. Otherwise
			// membership is left as it is.
			if (RemovedHere)
			{
				LocalGroupManager.AddMember(UserName, GroupName, true);
			}
			else
			{
				Trace.WriteLine(string.Format("RemoveBuiltinUserfromLocalGroupStep: User: {0} was not removed from group {1} here, do nothing", UserName, GroupName));
			} 

			Trace.WriteLine("...RemoveBuiltinUserfromLocalGroupStep:Rollback ends");
		}
	}
}
