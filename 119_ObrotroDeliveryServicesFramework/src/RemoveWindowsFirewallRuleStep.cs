using System;
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
	/// <summary>
	/// Removes a Firewall Rule
	/// </summary>		
	public class RemoveWindowsFirewallRuleStep : DeploymentStep
	{
		#region Members
		private readonly string ruleName;
		private NetFwTypeLib.INetFwRule savedRule;
		#endregion
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">name of the rule</param>
		/// <exception cref="ArgumentOutOfRangeException">thrown if name parameter is not set</exception>		
		public RemoveWindowsFirewallRuleStep(string name)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentOutOfRangeException("name");
		
			ruleName = name;
		}

		/// <summary>
		/// Prerequisites for the execution of this step, in the absence of succesful pre-requesite execution then this step
		/// will not execute and forces the framework to rollback
		/// verifies that the rule exists
		/// </summary>
		public override void CheckPrerequisites()
		{
			if(!WindowsFirewall.NamedRuleExists(ruleName))
			{				
				Trace.WriteLine(string.Format("RemoveWindowsFirewallRuleStep: a rule named {0} could not be found", ruleName));
			}
			else
			{
				// The rule is captured before Execute removes it, because rollback can only
				// recreate a rule that was saved here.
				savedRule = WindowsFirewall.GetRuleByName(ruleName);
				Trace.WriteLine(string.Format("RemoveWindowsFirewallRuleStep: a rule named {0} was found", ruleName));
			}
		}

		/// <summary>
		/// remove the Firewall Rule
		/// </summary>
		/// <param name="notUsed"></param>
		public override void Execute(IDictionary<string, object> notUsed)
		{
			Trace.WriteLine("RemoveWindowsFirewallRuleStep:Execute starts");
			// The removal is attempted whether or not the prerequisite check found the rule.
			WindowsFirewall.RemoveRuleByName(ruleName);			
			Trace.WriteLine("RemoveWindowsFirewallRuleStep:Execute ends");
		}

		/// <summary>
		/// restores rule that was removed via this step
		/// note that we don't bother nulling out the savedRule, as this object will be disposed at the end of the
		/// deployment
		/// </summary>
		public override void RollBack()
		{
			Trace.WriteLine("RemoveWindowsFirewallRuleStep:Rollback starts");
			// Without a saved rule, there is nothing to restore.
			if (null != savedRule)
			{
				try
				{
					// An existing rule with the same name is kept rather than duplicated.
					if (WindowsFirewall.NamedRuleExists(ruleName))
					{
						Trace.WriteLine(string.Format("RemoveWindowsFirewallRuleStep: a rule named {0} already exists", ruleName));
					}
					else
					{
						// The rule is recreated as an allow-program rule from name, description
						// and application only. Other properties of the saved rule are not carried
						// over.
						WindowsFirewall.AddAllowProgramRule(savedRule.Name, savedRule.Description, savedRule.ApplicationName);
						Trace.WriteLine(string.Format("RemoveWindowsFirewallRuleStep: re-added rule named {0}", ruleName));
					}
				}
				catch (Exception ex)
				{
					Trace.WriteLine(string.Format("RemoveWindowsFirewallRuleStep:Rollback exception {0}", ex));
					// A restore failure is rethrown with the rule name in the message and the
					// cause as the inner exception.
					throw new FirewallRuleException(
						string.Format(FrameworkStepsResources.FirewallRuleRemoveRollbackFailed, ruleName),
						ex);
				}
			}
			Trace.WriteLine("RemoveWindowsFirewallRuleStep:Rollback ends");
		}
	}
}
