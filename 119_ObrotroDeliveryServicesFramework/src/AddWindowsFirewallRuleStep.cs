using System;
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
	/// <summary>
	/// Adds a Firewall Rule allowing an application to operate.
	/// </summary>
						
	public class AddWindowsFirewallRuleStep : DeploymentStep
	{
		#region Members
		private readonly string ruleName;
		private readonly string ruleDescription;
		private readonly string ruleApplication;
		private bool addedHere;
		private bool ruleExists;
		#endregion
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">
		/// name of the rule
		/// </param>
		/// <param name="description">
		/// description of the rule
		/// </param>
		/// <param name="application">
		/// application information for the rule - note this rule will allow all ports
		/// </param>
		/// <exception cref="ArgumentOutOfRangeException">thrown if name parameter is not set</exception>
		/// <exception cref="ArgumentOutOfRangeException">thrown if description parameter is not set</exception>
		/// <exception cref="ArgumentOutOfRangeException">thrown if application parameter is not set</exception>		
		public AddWindowsFirewallRuleStep(string name, string description, string application)
		{
			// All three values are required, and an empty string fails the same as null.
			if (string.IsNullOrEmpty(name))
				throw new ArgumentOutOfRangeException("name");
			
			if (string.IsNullOrEmpty(description))
				throw new ArgumentOutOfRangeException("description");
			
			if (string.IsNullOrEmpty(application))
				throw new ArgumentOutOfRangeException("application");
			
			ruleName = name;
			ruleDescription = description;
			ruleApplication = application;
		}

		/// <summary>
		/// Prerequisites for the execution of this step, in the absence of succesful pre-requesite execution then this step
		/// will not execute and forces the framework to rollback
		/// verifies that the rule does not exist, if it does exist then the step will not execute
		/// </summary>
		public override void CheckPrerequisites()
		{
			// An existing rule does not fail the prerequisites. It sets ruleExists, so Execute
			// skips creation and rollback leaves the existing rule alone.
			if(WindowsFirewall.NamedRuleExists(ruleName))
			{
				Trace.WriteLine(string.Format("AddWindowsFirewallRuleStep: A rule named {0} already exists",ruleName));
				ruleExists = true;
			}
			else
			{
				Trace.WriteLine(string.Format("AddWindowsFirewallRuleStep: A rule named {0} was not found", ruleName));
			}		
		}

		/// <summary>
		/// add the Firewall Rule
		/// </summary>
		/// <param name="notUsed"></param>
		public override void Execute(IDictionary<string, object> notUsed)
		{
			Trace.WriteLine("AddWindowsFirewallRuleStep:Execute starts");
			if (!ruleExists)
			{
				WindowsFirewall.AddAllowProgramRule(ruleName, ruleDescription, ruleApplication);
				// This is set only after the add returns, so a failed add is never rolled back.
				addedHere = true;
			}
			else
			{
				Trace.WriteLine(string.Format("AddWindowsFirewallRuleStep: A rule named {0} already exists. Skipping rule creation.", ruleName));
			}
			Trace.WriteLine("AddWindowsFirewallRuleStep:Execute ends");
		}

		/// <summary>
		/// rollback the add of the rule (as long as it was added)
		/// rollback of removals are not supported
		/// </summary>
		public override void RollBack()
		{
			Trace.WriteLine("AddWindowsFirewallRuleStep:Rollback starts");
			if (addedHere)
			{
				try
				{
					// The rule is checked again because it may have been removed since Execute.
					// Only an existing rule is removed.
					if (WindowsFirewall.NamedRuleExists(ruleName))
					{
						WindowsFirewall.RemoveRuleByName(ruleName);
						Trace.WriteLine(string.Format("AddWindowsFirewallRuleStep: Rolled back add for rule named {0}", ruleName));
					}
				}
				catch (Exception ex)
				{
					Trace.WriteLine(string.Format("AddWindowsFirewallRuleStep:Rollback exception {0}", ex));
					// A rollback failure is rethrown with the rule name in the message and the
					// original exception as the inner exception.
					throw new FirewallRuleException(
						string.Format(FrameworkStepsResources.FirewallRuleAddRollbackFailed, ruleName),
						ex);
				}
			}
			Trace.WriteLine("AddWindowsFirewallRuleStep:Rollback ends");
		}
	}
}
