using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Management.Automation;
using System.ServiceProcess;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
	/// <summary>
	///   Base for Get/Start/Stop-DSService
	/// </summary>
	public abstract class DsServiceBase : DSCmdletBase
	{
		protected const string ParameterSetInstance = "Instance";
		protected const string ParameterSetGuid = "Guid";
		protected const string ParameterSetNamed = "Named";
		protected const string DsServiceNoun = "DSService";

		[Parameter(Position = 0, Mandatory = true, ParameterSetName = ParameterSetGuid)]
		[ValidateNotNullOrEmpty]
		public Guid[] FeatureInstanceIds { get; set; }


		[Parameter(Position = 0, Mandatory = true, ParameterSetName = ParameterSetInstance, ValueFromPipeline = true)]
		[ValidateNotNull]
		public IFeatureInstance FeatureInstance { get; set; }


		[Parameter(Position = 0, Mandatory = true, ParameterSetName = ParameterSetNamed, ValueFromPipeline = true)]
		[ValidateNotNullOrEmpty]
		public string Name { get; set; }

		[Parameter(Mandatory = false, ParameterSetName = ParameterSetNamed)]
		// if the switch is specified, the dependent services are included as well
		public SwitchParameter Dependents { get; set; }


		/// <summary>
		///   Virtual method applied to each service instance
		/// </summary>
		/// <param name="serviceInstance">The service instance</param>
		protected virtual void ServiceAction(IFeatureInstance serviceInstance)
		{
			// Derived cmdlets override only the overloads they support; reaching this base version
			// means a parameter set has no handler.
			throw new NotSupportedException();
		}

		/// <summary>
		///   Virtual method applied to each service instance
		/// </summary>
		/// <param name="serviceName">Service Name</param>
		/// <param name="includeDependents">Include Dependant services</param>
		protected virtual void ServiceAction(string serviceName, bool includeDependents)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// This function should be used to get/start/stop - the service or specified services
		/// (a feature instance).
		/// </summary>
		protected void ProcessServices()
		{
			TraceLine("DSServiceBase: ProcessServices - Processing services");

			// Stays null only for the Named parameter set; the null check after ShouldProcess
			// relies on this to pick the by-name overload.
			ReadOnlyCollection<IFeatureInstance> features = null;

			string actionTarget;
			// Checks run in order instance, ids, name, then all services; with no parameters bound
			// every Windows service instance is targeted.
			if (FeatureInstance != null)
			{
				features = new ReadOnlyCollection<IFeatureInstance>(new List<IFeatureInstance> {FeatureInstance});

				actionTarget = FeatureInstance.Id.ToString();
			}
			else if (FeatureInstanceIds != null)
			{
				// Ids that do not match a Windows service instance are silently dropped, so the
				// count in the prompt can be smaller than the ids given.
				features = GetDsServices(FeatureInstanceIds);

				actionTarget =
					string.Format(Properties.Resources.ServiceFeaturesConfirmation, features.Count);
			}
			else if (Name != null)
			{
				actionTarget = Name;
			}
			else
			{
				features = GetDsServices();

				actionTarget =
					string.Format(Properties.Resources.ServiceFeaturesConfirmation, features.Count);
			}

			// One confirmation covers the whole batch; declining skips every service in this
			// record.
			if (!ShouldProcess(actionTarget)) return;
			if (features == null)
			{
				ServiceAction(Name, Dependents.IsPresent);
				return;
			}

			// Actions run sequentially and an exception from one service stops the rest of the
			// list.
			features.ToList().ForEach(ServiceAction);
		}


		/// <summary>
		///   Get the DS feature instances that have windows service type
		/// </summary>
		/// <returns>Feature instances of the ws type</returns>
		private static ReadOnlyCollection<IFeatureInstance> GetDsServices()
		{
			TraceLine("DSServiceBase: GetDSServices - Get all services");

			IFrameworkController fc = DSRegistry.GetRegistry().FrameworkController;

			ReadOnlyCollection<IFeatureInstance> serviceInstances = fc.GetWindowsServiceInstances();

			return serviceInstances;
		}


		/// <summary>
		///   Given a set of instance IDs, return a collection of the corresponding windows service instances
		/// </summary>
		/// <param name="instanceId">The instance IDs</param>
		/// <returns>Collection of the corresponding instances</returns>
		private static ReadOnlyCollection<IFeatureInstance> GetDsServices(IEnumerable<Guid> instanceId)
		{
			TraceLine("DSServiceBase: GetDSServices - Get services");

			// Filters the full Windows service list rather than looking up each id, so duplicate
			// ids still yield each instance once.
			return new ReadOnlyCollection<IFeatureInstance>(
				GetDsServices().Where(inst => instanceId.Contains(inst.Id)).ToList());
		}
	}

	/// <summary>
	///   Cmdlet to get DS Services
	/// </summary>
	[Cmdlet(VerbsCommon.Get, DsServiceNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
	public class GetDsService : DsServiceBase
	{
		// keep this dictionary of service names and current status
		private readonly Dictionary<IFeatureInstance, ServiceControllerStatus> serviceStatus =
			new Dictionary<IFeatureInstance, ServiceControllerStatus>();

		/// <summary>
		/// Each record writes a new dictionary holding only the statuses gathered for that
		/// record.
		/// </summary>
		protected override void ProcessRecord()
		{
			using (CmdletTracer tracer = CreateCmdletTracer())
				try
				{
					Trace.WriteLine("Get-DSService:ProcessRecord starts using Parameter set " + ParameterSetName);

					// For the Named set this reaches the base by-name overload, which this cmdlet
					// does not override, so Get by name reports NotSupportedException.
					serviceStatus.Clear();
					ProcessServices();

					WriteObject(new Dictionary<IFeatureInstance, ServiceControllerStatus>(serviceStatus));
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex);
					var error = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
					WriteError(error);
				}
		}


		/// <summary>
		///  Get the status for the specified service instance
		/// </summary>
		/// <param name="serviceInstance">the specified service instance</param>
		protected override void ServiceAction(IFeatureInstance serviceInstance)
		{
			GetServiceState(serviceInstance);
		}


		/// <summary>
		/// Gets the Status of the specified service feature instance
		/// </summary>
		/// <param name="serviceInstance">service feature instance</param>
		private void GetServiceState(IFeatureInstance serviceInstance)
		{
			Trace.WriteLine("Get-DSService:GetService");

			// get windows service name
			string sname = serviceInstance.ReadOnlyData["WindowsServiceName"];

			try
			{
				var service = ServiceUtilities.GetService(sname);
				if (service != null)
				{
					// Add throws if the same instance is processed twice within one record,
					// because the dictionary is cleared only at the start of each record.
					serviceStatus.Add(serviceInstance, service.Status);
				}
				else
				{
					Trace.WriteLine(string.Format("No Service found for name: {0}. No further action possible.", sname));
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(string.Format("The service {0} could not have the status requested: {1}", sname, e));
				// Rethrown so the whole record is reported through ProcessRecord's error handling
				// after tracing.
				throw;
			}

			Trace.WriteLine("Get-DSService:GetServiceState ends");
		}
	}

	/// <summary>
	///   CmdLet to start a DS Service
	/// </summary>
	[Cmdlet(VerbsLifecycle.Start, DsServiceNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
	public class StartDsService : DsServiceBase
	{
		protected override void ProcessRecord()
		{
			using (CmdletTracer tracer = CreateCmdletTracer())
				try
				{
					TraceLine("{0}-{1}: ProcessRecord starts using Parameter set {2}", VerbsLifecycle.Start, DsServiceNoun,
						ParameterSetName);

					ProcessServices();
				}
				catch (Exception ex)
				{
					TraceLine("Exception: {0}", ex);
					var error = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
					WriteError(error);
				}
		}


		/// <summary>
		///   Start a named service
		/// </summary>
		/// <param name="serviceName">the named service</param>
		/// <param name="includeDependents">
		///   flag to indicate that the dependant services should be started
		/// </param>
		protected override void ServiceAction(string serviceName, bool includeDependents)
		{
			// Only this by-name overload honours the Dependents switch; instance-based starts
			// ignore it.
			ServiceUtilities.StartService(serviceName, includeDependents);
		}

		/// <summary>
		///  Attempt to start the specified service
		/// </summary>
		/// <param name="serviceInstance"></param>
		protected override void ServiceAction(IFeatureInstance serviceInstance)
		{
			// Requires the WindowsServiceName key; a missing key aborts the remaining services in
			// the batch.
			string sname = serviceInstance.ReadOnlyData["WindowsServiceName"];
			ServiceUtilities.StartService(sname);
		}
	}

	/// <summary>
	///   CmdLet to Stop a DS Service
	/// </summary>
	[Cmdlet(VerbsLifecycle.Stop, DsServiceNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
	public class StopDsService : DsServiceBase
	{
		protected override void ProcessRecord()
		{
			using (CmdletTracer tracer = CreateCmdletTracer())
				try
				{
					TraceLine("{0}-{1}: ProcessRecord starts using Parameter set {2}", VerbsLifecycle.Stop, DsServiceNoun,
						ParameterSetName);

					ProcessServices();
				}
				catch (Exception ex)
				{
					TraceLine("Exception: {0}", ex);
					var error = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
					WriteError(error);
				}
		}


		/// <summary>
		///  Stop the named service
		/// </summary>
		/// <param name="serviceName">name of the service to stop</param>
		/// <param name="includeDependents">flag to indicate that the dependant services should be stopped</param>
		protected override void ServiceAction(string serviceName, bool includeDependents)
		{
			// Dependents is forwarded only for the Named parameter set.
			ServiceUtilities.StopService(serviceName, includeDependents);
		}


		/// <summary>
		///   Given a service feature instance, stop the service based on its windows service name
		/// </summary>
		/// <param name="serviceInstance"></param>
		protected override void ServiceAction(IFeatureInstance serviceInstance)
		{
			// Same key requirement as Start; instance-based stops never include dependents.
			string sname = serviceInstance.ReadOnlyData["WindowsServiceName"];
			ServiceUtilities.StopService(sname);
		}
	}
}
