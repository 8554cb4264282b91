using System;
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
	/// <summary>
	/// Handles adding a specified domain joined, network service or local machine account to the specified group defined in the Xml.
	/// </summary>
	public class AddBuiltinUsertoLocalGroupStep : DeploymentStep
	{

		#region Members

		/// <summary>
		/// Name of the group to use
		/// </summary>
		protected string groupName;

		/// <summary>
		/// Name of the user to add to the group
		/// </summary>
		protected string userName;

		/// <summary>
		/// Determines if this step added the user to the group.  Used only for rollback
		/// </summary>
		protected bool addedHere;

		#endregion

		/// <summary>
		/// Constructor for AddBuiltinUsertoLocalGroupStep
		/// </summary>
		/// <param name="user">The user to add to the group</param>
		/// <param name="group">The group to use</param>
		public AddBuiltinUsertoLocalGroupStep(string user, string group)
		{
			// Null and empty are both rejected, and both throw ArgumentNullException.
			if(string.IsNullOrEmpty(user))
				throw new ArgumentNullException("user");
			if (string.IsNullOrEmpty(group))
				throw new ArgumentNullException("group");

			groupName = group;
			userName = user;
			addedHere = false;
		}

		/// <summary>
		/// Executes the step
		/// </summary>
		/// <param name="notUsed"></param>
		public override void Execute(IDictionary<string, object> notUsed)
		{
			Trace.WriteLine("AddBuiltinUsertoLocalGroupStep:Execute starts");

			// Without ignoreAlreadyPresent, AddMember is true only when this call added the member.
			addedHere = LocalGroupManager.AddMember(userName, groupName, false);
			
			Trace.WriteLine("AddBuiltinUsertoLocalGroupStep:Execute ends");
		}

		/// <summary>
		/// Rolls back the step
		/// </summary>
		public override void RollBack()
		{
			Trace.WriteLine("AddBuiltinUsertoLocalGroupStep:Rollback...");

			// Membership is only removed when this step recorded adding it, so a user who was
			// already a member is left as found.
			if (addedHere)
			{
				// Rollback passes the same user and group as Execute, so it undoes exactly that call.
				LocalGroupManager.RemoveMember(userName, groupName, true);
			}
			else
			{
				Trace.WriteLine(string.Format("AddBuiltinUsertoLocalGroupStep: User: {0} was not added to group {1} here, do nothing", userName, groupName));
			}

			Trace.WriteLine("...AddBuiltinUsertoLocalGroupStep:Rollback ends");
		}
	}
}
