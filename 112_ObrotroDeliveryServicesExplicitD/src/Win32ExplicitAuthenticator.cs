/*
 * Authenticates users against Windows and changes their passwords through advapi32 and netapi32
 * calls. Authenticate tries a network logon. On failure it maps the Win32 error to an
 * AuthenticationStatus; on success it copies the account's security identifier and groups into the
 * caller's UserInfo and adds password information. That information comes from the domain
 * controller that NetGetDCName finds. ReadBuffer reads the account flags and the domain policy,
 * copying each netapi32 buffer into a struct and then freeing it. An optional tracer receives
 * verbose lines.
 */
using System;
using System.Runtime.InteropServices;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Explicit.Delegated.Server.Diagnostics;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Native;

namespace Obrotro.DeliveryServices.Explicit.Delegated.Server.Win32
{
	/// <summary>
	/// Checks a user name and password with a Windows network logon (LogonUser) and, when asked,
	/// works out when the password expires from the account (NetUserGetInfo) and the domain's
	/// maximum password age (NetUserModalsGet), both read from the domain's controller; changes
	/// passwords with NetUserChangePassword.
	/// </summary>
	public class Win32ExplicitAuthenticator : IExplicitAuthenticator, IAuthenticationTracerHolder
	{
		#region Win32

		private const int Logon32LogonNetwork = 3;
		private const int Logon32ProviderDefault = 0;

		private const int ErrorAccessDenied = 5;
		private const int ErrorInvalidPassword = 86;
		private const int ErrorLogonFailure = 1326;
		private const int ErrorAccountRestriction = 1327;
		private const int ErrorInvalidLogonHours = 1328;
		private const int ErrorInvalidWorkstation = 1329;
		private const int ErrorPasswordExpired = 1330;
		private const int ErrorAccountDisabled = 1331;
		private const int ErrorNoSuchDomain = 1355;
		private const int ErrorAccountExpired = 1793;
		private const int ErrorPasswordMustChange = 1907;
		private const int ErrorAccountLockedOut = 1909;
		private const int NerrPasswordTooShort = 2245;

		private const int UfPasswdCantChange = 0x40;
		private const int UfDontExpirePasswd = 0x10000;
		private const uint TimeqForever = 0xFFFFFFFF;
		private const int SecondsPerDay = 24 * 60 * 60;

		/// <summary>
		/// Field order and types follow the level 1 user record that NetUserGetInfo returns.
		/// PtrToStructure reads it by position, so reordering the fields breaks the read.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct UserInfo1
		{
			public string Name;
			public string Password;
			public int PasswordAge;
			public int Privilege;
			public string HomeDirectory;
			public string Comment;
			public int Flags;
			public string ScriptPath;
		}

		/// <summary>
		/// The level 0 user modals record; its password ages are in seconds.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct UserModalsInfo0
		{
			public int MinimumPasswordLength;
			public uint MaximumPasswordAge;
			public uint MinimumPasswordAge;
			public uint ForceLogoff;
			public int PasswordHistoryLength;
		}

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool LogonUser(string username, string domain, string password, int logonType, int logonProvider, out SafeCloseHandle token);

		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		private static extern int NetGetDCName(string serverName, string domainName, out IntPtr buffer);

		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		private static extern int NetUserGetInfo(string serverName, string userName, int level, out IntPtr buffer);

		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		private static extern int NetUserModalsGet(string serverName, int level, out IntPtr buffer);

		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		private static extern int NetUserChangePassword(string domainName, string userName, string oldPassword, string newPassword);

		[DllImport("netapi32.dll")]
		private static extern int NetApiBufferFree(IntPtr buffer);

		#endregion

		public Tracer AuthenticationTracer { get; set; }

		public AuthenticationResult Authenticate(UserInfo userInfo, bool obtainExpiryInformation)
		{
			SafeCloseHandle token;
			// A user principal name goes as the whole identity; otherwise the plain user name is
			// paired with the domain.
			if (!LogonUser(userInfo.IsUserPrincipalName ? userInfo.UserIdentity : userInfo.Username, userInfo.Domain, userInfo.Password, Logon32LogonNetwork, Logon32ProviderDefault, out token))
			{
				// Read straight after the call, before any other call can overwrite the last
				// error.
				int error = Marshal.GetLastWin32Error();
				token.Dispose();
				Trace("LogonUser failed for user: {0} with error: {1}", userInfo.UserIdentity, error);

				var status = GetFailureStatus(error);
				// Set on the caller's UserInfo, which the result carries back. It is true only for
				// the two expiry codes.
				userInfo.PasswordExpired = status == AuthenticationStatus.PasswordExpired;
				return new AuthenticationResult { AuthenticationStatus = status, WindowsErrorCode = error, UserInfo = userInfo };
			}

			using (token)
			{
				// Only the identifier and the groups are taken from the token. The handle closes
				// when the block ends, before the password lookup.
				var account = token.GetSuccessAuthenticationResult().UserInfo;
				userInfo.UserSecurityIdentifier = account.UserSecurityIdentifier;
				userInfo.Groups = account.Groups;
			}

			return new AuthenticationResult
				{
					AuthenticationStatus = AuthenticationStatus.Success,
					UserInfo = userInfo,
					PasswordInfo = GetPasswordInfo(userInfo, obtainExpiryInformation)
				};
		}

		public ChangePasswordResult ChangePassword(UserInfo userInfo, string oldPassword, string newPassword)
		{
			// With a user principal name, the suffix serves as the domain and the part before the
			// @ as the user.
			int error = NetUserChangePassword(GetDomainName(userInfo), GetUserName(userInfo), oldPassword, newPassword);
			Trace("NetUserChangePassword for user: {0} returned: {1}", userInfo.UserIdentity, error);

			// On success the returned UserInfo carries the new password and is no longer marked
			// expired.
			if (error == 0)
			{
				userInfo.Password = newPassword;
				userInfo.PasswordExpired = false;
			}

			return new ChangePasswordResult { ChangePasswordStatus = GetChangePasswordStatus(error), UserInfo = userInfo };
		}

		/// <summary>
		/// Whether the user may change the password and, when expiry information is asked for and
		/// the password expires, the days until it does.
		/// </summary>
		private UserPasswordInfo GetPasswordInfo(UserInfo userInfo, bool obtainExpiryInformation)
		{
			// Allows a change by default; the caller gets this default whenever a lookup below
			// fails.
			var passwordInfo = new UserPasswordInfo { CanChangePassword = true };
			IntPtr controller;
			// Without a controller no account data can be read, so the defaults are returned.
			if (NetGetDCName(null, GetDomainName(userInfo), out controller) != 0)
			{
				Trace("No domain controller was found for user: {0}", userInfo.UserIdentity);
				return passwordInfo;
			}

			try
			{
				string server = Marshal.PtrToStringUni(controller);
				UserInfo1 account;
				int error = ReadBuffer((out IntPtr buffer) => NetUserGetInfo(server, GetUserName(userInfo), 1, out buffer), out account);
				if (error == ErrorAccessDenied)
				{
					Win32Logger.LogUserAccountAccessDenied();
					return passwordInfo;
				}

				if (error != 0)
				{
					Trace("NetUserGetInfo for user: {0} returned: {1}", userInfo.UserIdentity, error);
					return passwordInfo;
				}

				passwordInfo.CanChangePassword = (account.Flags & UfPasswdCantChange) == 0;
				// Expiry is skipped when it is not asked for or when the account's password never
				// expires; CanChangePassword is already set.
				if (!obtainExpiryInformation || (account.Flags & UfDontExpirePasswd) != 0)
				{
					return passwordInfo;
				}

				UserModalsInfo0 policy;
				error = ReadBuffer((out IntPtr buffer) => NetUserModalsGet(server, 0, out buffer), out policy);
				if (error != 0)
				{
					Win32Logger.ErrorLookingUpPasswordRestrictions(error);
					return passwordInfo;
				}

				// A maximum age of forever means passwords do not expire, so no warning is made.
				if (policy.MaximumPasswordAge != TimeqForever)
				{
					// A uint minus an int is evaluated as long, so it does not wrap, and integer
					// division drops part days. E.g. a maximum of 3,628,800 s (42 days) and an age
					// of 3,456,000 s (40 days) leave 172,800 s, a warning of 2 days. A password
					// older than the maximum gives a negative count.
					long secondsLeft = policy.MaximumPasswordAge - account.PasswordAge;
					passwordInfo.PasswordExpiryWarning = new PasswordExpiryWarning((int)(secondsLeft / SecondsPerDay));
				}

				return passwordInfo;
			}
			finally
			{
				// Frees the controller name on every path once NetGetDCName has succeeded,
				// including the early returns.
				NetApiBufferFree(controller);
			}
		}

		/// <summary>
		/// Lets ReadBuffer run any netapi32 call that hands back a buffer through an out parameter.
		/// </summary>
		private delegate int NetBufferCall(out IntPtr buffer);

		/// <summary>
		/// Runs a call that answers in a buffer of the network management library, reads the
		/// structure from it and frees it.
		/// </summary>
		private static int ReadBuffer<T>(NetBufferCall call, out T value) where T : struct
		{
			IntPtr buffer;
			int error = call(out buffer);
			// The structure is copied out before the buffer is freed. On an error the value is
			// left at default, and the caller checks the returned code.
			value = error == 0 ? (T)Marshal.PtrToStructure(buffer, typeof(T)) : default(T);
			// Freed whenever the call returned a buffer, even on an error.
			if (buffer != IntPtr.Zero)
			{
				NetApiBufferFree(buffer);
			}

			return error;
		}

		private void Trace(string format, params object[] args)
		{
			// With no tracer set, the line is dropped.
			if (AuthenticationTracer != null)
			{
				AuthenticationTracer.WriteVerbose(format, args);
			}
		}

		/// <summary>
		/// The account name in its domain: the user name of DOMAIN\user, the part before the @ of a
		/// user principal name.
		/// </summary>
		private static string GetUserName(UserInfo userInfo)
		{
			// E.g. "user@domain" gives "user"; a name without an @ comes back whole.
			return userInfo.Username.Split('@')[0];
		}

		private static string GetDomainName(UserInfo userInfo)
		{
			return userInfo.IsUserPrincipalName ? userInfo.UpnSuffix : userInfo.Domain;
		}

		private static AuthenticationStatus GetFailureStatus(int error)
		{
			// Unlisted codes, like the logon failure and account restriction codes, map to a bad
			// user name or password.
			switch (error)
			{
				case ErrorPasswordExpired:
				case ErrorPasswordMustChange:
					return AuthenticationStatus.PasswordExpired;
				case ErrorAccountDisabled:
					return AuthenticationStatus.AccountDisabled;
				case ErrorAccountLockedOut:
					return AuthenticationStatus.AccountLockedOut;
				case ErrorAccountExpired:
					return AuthenticationStatus.AccountExpired;
				case ErrorInvalidLogonHours:
					return AuthenticationStatus.AccountInvalidLogonHours;
				case ErrorInvalidWorkstation:
					return AuthenticationStatus.WorkstationRestriction;
				case ErrorNoSuchDomain:
					return AuthenticationStatus.InvalidDomain;
				case ErrorAccountRestriction:
				case ErrorLogonFailure:
				default:
					return AuthenticationStatus.BadUsernameOrPassword;
			}
		}

		private static ChangePasswordStatus GetChangePasswordStatus(int error)
		{
			// Only zero is success; unlisted codes are a generic failure.
			switch (error)
			{
				case 0:
					return ChangePasswordStatus.Success;
				case ErrorInvalidPassword:
					return ChangePasswordStatus.OldPasswordIncorrect;
				case NerrPasswordTooShort:
					return ChangePasswordStatus.NewPasswordMustMeetComplexityRequirements;
				case ErrorAccessDenied:
					return ChangePasswordStatus.NotAllowed;
				default:
					return ChangePasswordStatus.FailedChangePassword;
			}
		}
	}
}
