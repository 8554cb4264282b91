using System;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.Core;

namespace Obrotro.DeliveryServices.Install.Trolley.Tasks
{
	/// <summary>
	/// Helper tasks for registry access.
	/// </summary>
	public static class RegistryHelper
	{

		// [PDE_BEG] Velbelia_RegistryHelper_GetValue

		/// <summary>
		/// Registry key path property key.
		/// </summary>
		public const string RegistryKeyPropertyKey = "RegistryHelper.KeyName";

		/// <summary>
		/// Registry value name property key.
		/// </summary>
		public const string RegistryValuePropertyKey = "RegistryHelper.ValueName";

		/// <summary>
		/// Result property key.
		/// </summary>
		public const string ResultPropertyKey = "RegistryHelper.Result";

		/// <summary>
		/// Failure return property key.
		/// </summary>
		public const string FailurePropertyKey = "RegistryHelper.Failure";

		/// <summary>
		/// Get a registry key value.
		/// </summary>
		/// <param name="engine">Trolley master engine providing DataStore access.</param>
		public static void GetValue(Engine engine)
		{
			#region Fetch properties

			string keyName = engine.PropertyStore[RegistryKeyPropertyKey];
			string regValueName = engine.PropertyStore[RegistryValuePropertyKey];

			#endregion

			string resultOut;
			// The failure string and the result are written back even when null, so values left by
			// an earlier call are cleared.
			string failure = GetValue(keyName, regValueName, out resultOut);

			#region Write results

			engine.PropertyStore[ResultPropertyKey] = resultOut;
			engine.PropertyStore[FailurePropertyKey] = failure;

			#endregion
		}

		/// <summary>
		/// Get a registry key value.
		/// </summary>
		/// <param name="keyName">Registry key name to read</param>
		/// <param name="valueName">Value (named) to read</param>
		/// <param name="returnValue">The value read from the key</param>
		/// <returns>Result. Null if no problems, otherwise the message to show.</returns>
		internal static string GetValue(string keyName, string valueName, out string returnValue)
		{
			string failureMessage = null;
			returnValue = null;

			// The key's existence is checked before the try, so a missing key returns a message
			// without reaching the exception path.
			IRegistry velbeliaRegistry = Velbelia.Common.ServiceLocator.GetService<IRegistry>();
			if (!velbeliaRegistry.KeyExists(keyName))
			{
				failureMessage = String.Format("Registry key '{0}' not found", keyName);
				VelbeliaLog.Instance.Write(
						LogCategory.Error,
						"[RegistryHelper::GetValue] {0}",
						failureMessage);
				return failureMessage;
			}

			try
			{
				object regValue = velbeliaRegistry.GetValue(keyName, valueName, null);
				// A value that is absent (null) gives a null result and a null failure, so callers
				// cannot tell it apart from an unread value without checking the result.
				if (regValue != null)
				{
					// Only string values are accepted; a DWORD or binary value is reported as "No
					// value found" even though something is there.
					if (regValue is string)
					{
						returnValue = (string) regValue;
						VelbeliaLog.Instance.Write(
							LogCategory.Debug,
							"[RegistryHelper::GetValue] Found '{0}'",
							returnValue);
					}
					else
					{
						failureMessage = String.Format("No value found at '{0}[{1}]'", keyName, valueName);
						VelbeliaLog.Instance.Write(
						LogCategory.Error,
						"[RegistryHelper::GetValue] {0}",
						failureMessage);
						return failureMessage;
					}
				}
			}
			catch (Exception e)
			{
				VelbeliaLog.Instance.Write(
						LogCategory.Error,
						"[RegistryHelper::GetValue] Exception caught attempting to read '{0}[{1}]':{2}{3}{4}{5}",
						keyName, valueName, Environment.NewLine, e.Message, Environment.NewLine, e.StackTrace);
				// Only the exception message reaches the caller; the stack trace goes only to the
				// log.
				failureMessage = e.Message;
			}

			return failureMessage;

		}

		// [PDE_END] Velbelia_RegistryHelper_GetValue

	}
}
