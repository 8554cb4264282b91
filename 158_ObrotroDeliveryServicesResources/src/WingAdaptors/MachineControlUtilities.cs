/*
 * Runs power-off and assign-on-first-use operations on a desktop resource and turns any exception
 * thrown by the desktop control into a result object. Each public operation first asks a private
 * gate whether the resource is enabled and supports the operation. If it does not, the operation
 * returns an unavailable result without calling the control. Failures are traced and, where
 * possible, given an error id. Power-off first looks for an id on a nested XML client exception
 * and otherwise maps a transaction status exception through its table. Assign uses only its own
 * table. Both tables are static and read-only and are shared by every call.
 */
#region "Using"

using System;
using System.Collections.Generic;
using System.Linq;

using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.types;

using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.WING.Adaptors;

using InternalAPI.MPSSourceApi;

#endregion

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
	public static class MachineControlUtilities
	{
		#region "Constants"

		private static readonly Tracer Tracer = TraceHelper.Tracer;

		/// <summary>
		/// Translates transaction error ids into the ids reported for a failed power-off.
		/// GetErrorId passes the raw id as the fallback, so "ServerTimedOut" becomes the DTD's
		/// timed-out id, while an id missing from the table is expected to come back unchanged.
		/// </summary>
		private static readonly Dictionary<string, string> MACHINE_POWER_OFF_STATUS_EXCEPTION_MAPPED_ERROR_IDS = new Dictionary<string, string>
		{
			{
				"CharlotteErrorUnspecified",
				"unspecified"
			},
			{
				"WorkstationInMaintenancePowerOff",
				com.obrotro.wing.core.xmlclient.transactions.machinecontrol.MachineControlDtd.ErrorId_in_maintenance_mode
			},
			{
				"NoMachineFoundForUser",
				com.obrotro.wing.core.xmlclient.transactions.machinecontrol.MachineControlDtd.ErrorId_no_machine
			},
			{
				"OperationNotSupported",
				com.obrotro.wing.core.xmlclient.transactions.machinecontrol.MachineControlDtd.ErrorId_not_supported
			},
			{
				"OperationInProgress",
				com.obrotro.wing.core.xmlclient.transactions.machinecontrol.MachineControlDtd.ErrorId_operation_in_progress
			},
			{
				"ServerTimedOut",
				com.obrotro.wing.core.xmlclient.transactions.machinecontrol.MachineControlDtd.ErrorId_timed_out
			},
			{
				"WorkspaceControlNotTrusted",
				"not-trusted"
			},
			{
				"unspecified",
				"unspecified"
			}
		};

		/// <summary>
		/// Plays the same role for assignment failures but holds only assignment-related ids, so
		/// power-off ids such as "ServerTimedOut" are not translated here.
		/// </summary>
		private static readonly Dictionary<string, string> ASSIGN_DESKTOP_STATUS_EXCEPTION_MAPPED_ERROR_IDS = new Dictionary<string, string>
		{
			{
				"CharlotteErrorUnspecified",
				"unspecified"
			},
			{
				"unspecified",
				"unspecified"
			},
			{
				"NoAvailableWorkstation",
				"no-available-workstation"
			},
			{
				"ConnectionRefused",
				"connection-refused"
			},
			{
				"ResourceUnavailable",
				"resource-unavailable"
			}
		};

		#endregion

		#region "PowerOff Helpers"

		/// <summary>
		/// True only when the resource is non-null, enabled, flagged as able to power off, and
		/// returns a non-null desktop control.
		/// </summary>
		public static Boolean SupportsMachinePowerOff(this Resource resource)
		{
			return (GetDesktopControlForPowerOff(resource) != null);
		}

		/// <summary>
		/// Convenience overload for callers that do not need the error id; the id is computed and
		/// then discarded.
		/// </summary>
		public static MachinePowerOffResult PowerOff(IRequestWrapper request,
			Resource resource,
			Obrotro.DeliveryServices.ResourcesCommon.Models.MachinePowerOff.MachinePowerOffSettings powerOffSettings)
		{
			String xmlErrorId;
			return PowerOff(request, resource, powerOffSettings, out xmlErrorId);
		}

		public static MachinePowerOffResult PowerOff(IRequestWrapper request,
			Resource resource,
			Obrotro.DeliveryServices.ResourcesCommon.Models.MachinePowerOff.MachinePowerOffSettings powerOffSettings,
			out String xmlErrorId)
		{
			if (request == null)
				throw new ArgumentNullException("request");
			if (resource == null)
				throw new ArgumentNullException("resource");

			// Set first so the out parameter is null both on the early unavailable return and on
			// success.
			xmlErrorId = null;

			// Read once so every catch branch can name the resource in its trace message.
			String resourceId = resource.GetId();

			var desktopControl = GetDesktopControlForPowerOff(resource);
			if (desktopControl == null)
				return MachinePowerOffResult.CreateUnavailable();

			try
			{
				desktopControl.powerOff(request.Context);
				return MachinePowerOffResult.CreateSuccessful();
			}
			catch (AccessTokenException ate)
			{
				// Security failures, unavailable resources and missing resources all report as
				// unavailable, but the error id is still recovered so the caller can see why.
				xmlErrorId = GetMachinePowerOffErrorId(ate);
				Tracer.WriteInformation("Failed to perform poweroff operation on resource {0} due to security problem: {1}",
					resourceId,
					ate.Message);
				return MachinePowerOffResult.CreateUnavailable();
			}
			catch (SourceIOException sie)
			{
				Tracer.WriteInformation("Failed to perform poweroff operation on resource {0} due to farm failure: {1}",
					resourceId,
					sie.Message);
				// Farm failures and desktop-unavailable failures are expected to wrap the
				// transaction status exception as their inner exception, so the failed result and
				// its id are built from that inner exception.
				return GetResultFromTransactionStatusException(sie.InnerException, out xmlErrorId);
			}
			catch (DesktopUnavailableException due)
			{
				Tracer.WriteInformation("Failed to perform poweroff operation on resource {0} as unavailable: {1}",
					resourceId,
					due.Message);
				return GetResultFromTransactionStatusException(due.InnerException, out xmlErrorId);
			}
			catch (ResourceUnavailableException rue)
			{
				xmlErrorId = GetMachinePowerOffErrorId(rue);
				Tracer.WriteInformation("Failed to perform poweroff operation on resource {0} as unavailable: {1}",
					resourceId,
					rue.Message);
				return MachinePowerOffResult.CreateUnavailable();
			}
			catch (NoSuchResourceException ns)
			{
				xmlErrorId = GetMachinePowerOffErrorId(ns);
				Tracer.WriteInformation("Failed to perform poweroff operation on resource {0} as missing/deleted/not-allowed: {1}",
					resourceId,
					ns.Message);
				return MachinePowerOffResult.CreateUnavailable();
			}
			catch (Exception ex)
			{
				// Any other exception gives a failed result carrying whatever id can be recovered,
				// which may be null.
				xmlErrorId = GetMachinePowerOffErrorId(ex);
				Tracer.WriteInformation("Failed to perform poweroff operation on resource {0} duie to unexpected error: {1}",
					resourceId,
					ex.Message);
				return MachinePowerOffResult.CreateFailed(xmlErrorId);
			}
		}

		#endregion

		#region "Assign Helpers"

		public static Boolean SupportsAssign(this Resource resource)
		{
			return (GetDesktopControlForAssign(resource) != null);
		}

		public static DesktopAssignmentResult Assign(IRequestWrapper request,
			Resource resource,
			Obrotro.DeliveryServices.ResourcesCommon.Models.DesktopAssignment.DesktopAssignmentSettings settings)
		{
			if (request == null)
				throw new ArgumentNullException("request");
			if (resource == null)
				throw new ArgumentNullException("resource");

			String resourceId = resource.GetId();

			var desktopControl = GetDesktopControlForAssign(resource);
			if (desktopControl == null)
				return DesktopAssignmentResult.CreateUnavailable();

			try
			{
				// Client name and address go into the request context before the assign call reads
				// that context. When settings is null, the context is left as it is.
				if (settings != null)
					UpdateClientDeviceInfo(request, settings.ClientName, settings.ClientAddress);

				String assignedDesktopId = desktopControl.assign(request.Context);
				return DesktopAssignmentResult.CreateSuccessful(assignedDesktopId);
			}
			catch (AccessTokenException ate)
			{
				// Unlike power-off, assignment carries no error id for security, unavailable or
				// missing-resource failures; these only become unavailable results.
				Tracer.WriteInformation("Failed to perform assignment operation on resource {0} due to security problem: {1}",
					resourceId,
					ate.Message);
				return DesktopAssignmentResult.CreateUnavailable();
			}
			catch (SourceIOException sie)
			{
				Tracer.WriteInformation("Failed to perform assignment operation on resource {0} due to farm failure: {1}",
					resourceId,
					sie.Message);
				return GetDesktopAssignmentResultFromTransactionStatusException(sie.InnerException);
			}
			catch (DesktopUnavailableException due)
			{
				Tracer.WriteInformation("Failed to perform assignment operation on resource {0} as unavailable: {1}",
					resourceId,
					due.Message);
				return GetDesktopAssignmentResultFromTransactionStatusException(due.InnerException);
			}
			catch (ResourceUnavailableException rue)
			{
				Tracer.WriteInformation("Failed to perform assignment operation on resource {0} as unavailable: {1}",
					resourceId,
					rue.Message);
				return DesktopAssignmentResult.CreateUnavailable();
			}
			catch (NoSuchResourceException ns)
			{
				Tracer.WriteInformation("Failed to perform assignment operation on resource {0} as missing/deleted/not-allowed: {1}",
					resourceId,
					ns.Message);
				return DesktopAssignmentResult.CreateUnavailable();
			}
			catch (Exception ex)
			{
				Tracer.WriteInformation("Failed to perform assignment operation on resource {0} duie to unexpected error: {1}",
					resourceId,
					ex.Message);
				// Unexpected assignment failures always report the literal id "unspecified", with
				// no mapping.
				return DesktopAssignmentResult.CreateFailed("unspecified");
			}
		}

		/// <summary>
		/// Only non-empty values overwrite the context, so an empty name or address keeps whatever
		/// the context already holds.
		/// </summary>
		private static void UpdateClientDeviceInfo(IRequestWrapper request, string clientName, string clientAddress)
		{
			if (!string.IsNullOrEmpty(clientName))
			{
				request.Context.ClientDeviceInfo.ClientName = clientName;
			}
			if (!string.IsNullOrEmpty(clientAddress))
			{
				request.Context.ClientDeviceInfo.setSuppliedAddress(clientAddress);
			}
		}
		#endregion

		#region "Common Helpers"

		/// <summary>
		/// The id is null when the exception neither nests an XmlClientException with an id nor is
		/// itself a TransactionStatusException. That case is traced as an error, but a failed
		/// result is still returned with a null id.
		/// </summary>
		private static MachinePowerOffResult GetResultFromTransactionStatusException(Exception exception, out string errorId)
		{
			errorId = GetMachinePowerOffErrorId(exception);
			if (errorId != null)
			{
				Tracer.WriteInformation("MachinePowerOff failed with errorId: '{0}' from {1}",
					errorId,
					exception);
			}
			else
			{
				Tracer.WriteError("Unexpected MachinePowerOff transaction exception: {0}",
					exception);
			}

			return MachinePowerOffResult.CreateFailed(errorId);
		}

		private static String GetMachinePowerOffErrorId(Exception exception)
		{
			// An id from a nested XmlClientException takes precedence; the power-off table is
			// consulted only when no such id is found.
			return GetXmlErrorId(exception) ?? GetErrorId(exception, MACHINE_POWER_OFF_STATUS_EXCEPTION_MAPPED_ERROR_IDS);
		}

		/// <summary>
		/// Searches the exception and its nested exceptions for an XmlClientException; null means
		/// none was found.
		/// </summary>
		private static string GetXmlErrorId(System.Exception exception)
		{
			var xmlClientException = exception.GetNestedExceptionOfType<com.obrotro.wing.core.xmlclient.types.XmlClientException>(true);
			if (xmlClientException == null)
			{
				return null;
			}
			return xmlClientException.XmlErrorId;
		}

		/// <summary>
		/// Maps only through the assignment table, with no XML error id lookup, so any wrapper
		/// other than a direct TransactionStatusException yields a null id.
		/// </summary>
		private static DesktopAssignmentResult GetDesktopAssignmentResultFromTransactionStatusException(Exception exception)
		{
			string errorId = GetErrorId(exception,
				ASSIGN_DESKTOP_STATUS_EXCEPTION_MAPPED_ERROR_IDS);
			if (errorId != null)
			{
				Tracer.WriteInformation("Desktop assignment failed with errorId: '{0}' from {1}",
					errorId,
					exception);
			}
			else
			{
				Tracer.WriteError("Unexpected Desktop assignment transaction exception: {0}",
					exception);
			}

			return DesktopAssignmentResult.CreateFailed(errorId);
		}

		private static String GetErrorId(Exception exception, Dictionary<string, string> errorCodeDictionary)
		{
			// Only a direct TransactionStatusException is mapped; a wrapped one returns null. For
			// example, ErrorId "NoAvailableWorkstation" against the assignment table gives
			// "no-available-workstation".
			var transactionException = exception as com.obrotro.wing.core.xmlclient.types.TransactionStatusException;
			if (transactionException == null)
			{
				return null;
			}

			String errorId = errorCodeDictionary.GetOrDefault(transactionException.ErrorId,
				transactionException.ErrorId);
			Tracer.WriteInformation("Machine control failed with errorId: '{0}' (from underlying transaction errorId: '{1}')",
				errorId,
				transactionException.ErrorId);
			return errorId;
		}

		private static com.obrotro.wing.core.mpssource.MPSDesktopControl GetDesktopControlForPowerOff(Resource resource)
		{
			// Returns null, meaning the operation is not supported, unless the resource passes the
			// power-off check.
			if (!IsPowerOffAllowed(resource))
				return null;

			var desktopControl = resource.GetDesktopControl();
			return desktopControl;
		}

		private static Boolean IsPowerOffAllowed(Resource resource)
		{
			// The null check short-circuits, so a null resource gives false instead of throwing.
			Boolean isEnabled = (resource != null) && resource.GetEnabled();
			return isEnabled && resource.GetDesktopCanPowerOff();
		}

		private static com.obrotro.wing.core.mpssource.MPSDesktopControl GetDesktopControlForAssign(Resource resource)
		{
			if (!IsAssignAllowed(resource))
				return null;

			var desktopControl = resource.GetDesktopControl();
			return desktopControl;
		}

		private static Boolean IsAssignAllowed(Resource resource)
		{
			Boolean isEnabled = (resource != null) && resource.GetEnabled();
			// Assignment is offered only for enabled resources whose desktops are assigned on
			// first use.
			return isEnabled && (resource.GetDesktopAssignmentType() == DesktopAssignmentType.ASSIGN_ON_FIRST_USE);
		}

		#endregion
	}
}
