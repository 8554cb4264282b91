using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Obrotro.Velbelia.Core;

namespace Obrotro.DeliveryServices.Install.Trolley.Tasks
{
	/// <summary>
	/// Helper tasks for setting permissions on the uninstall data folder.
	/// </summary>
	public static class SetProgramDataPermissions
	{

		// [PDE_BEG] DeliveryServices_Install_Trolley_Tasks_specialcases_lotusaccess

		/// <summary>
		/// Set permissions on the uninstall data folder.
		/// </summary>
		/// <param name="engine">Trolley master engine providing DataStore access.</param>
		public static void SetPermissions(Engine engine)
		{
			// The path uses a fixed folder name under ProgramData; a missing folder ends the step
			// with only a trace line.
			string folder = Environment.ExpandEnvironmentVariables(@"%programdata%\Obrotro\DeliveryServicesUninstall");

			DirectoryInfo target = new DirectoryInfo(folder);
			if (!target.Exists)
			{
				System.Diagnostics.Trace.WriteLine(String.Format("[SetProgramDataPermissions::SetPermissions] Unable to examine permissions on {0}, folder not found", folder));
				return;
			}

			System.Diagnostics.Trace.WriteLine(String.Format("[SetProgramDataPermissions::SetPermissions] Examine permissions on {0}", folder));
			
			try
			{
				DirectorySecurity dirSecs = target.GetAccessControl();

				// Remove explicit access rules
				AuthorizationRuleCollection coll = dirSecs.GetAccessRules(true, false, typeof(SecurityIdentifier));
				// Only explicit rules are removed (the second argument is false); inherited rules
				// are handled by the protection call below.
				foreach (var item in coll)
				{
					FileSystemAccessRule acl = item as FileSystemAccessRule;
					if (acl != null)
					{
						dirSecs.RemoveAccessRule(acl);
					}
				}

				// Grant the folder permissions to the Administrators group since the folder was created by the framework with the user who
				// needs to complete the uninstall not having permissions.
				dirSecs.AddAccessRule(
					new FileSystemAccessRule(
						new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null),
						FileSystemRights.FullControl,
						InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
						PropagationFlags.None,
						AccessControlType.Allow));

				// Grant the folder permissions to the LocalSystem account since repairing requires this
				dirSecs.AddAccessRule(
					new FileSystemAccessRule(
						new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
						FileSystemRights.FullControl,
						InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
						PropagationFlags.None,
						AccessControlType.Allow));

				// This turns inheritance off and drops inherited rules, so only the two grants
				// above remain. Removing them would leave the folder without access.
				dirSecs.SetAccessRuleProtection(true, false);
				target.SetAccessControl(dirSecs);

				System.Diagnostics.Trace.WriteLine(String.Format("[SetProgramDataPermissions::SetPermissions] Permissions set on {0}", folder));
			}
			catch (Exception e)
			{
				// Failures are only traced and no property is set, so the workflow always
				// continues as if this step succeeded.
				System.Diagnostics.Trace.WriteLine(
					String.Format("[SetProgramDataPermissions::SetPermissions] Exception caught while setting permissions on {0}: {1}{2}{3}{4}", folder, Environment.NewLine, e.Message, Environment.NewLine, e.StackTrace));
			}
		}
		
		// DeliveryServices_Install_Trolley_Tasks_specialcases_lotusaccess [PDE_END]
	}
}
