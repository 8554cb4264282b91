namespace com.obrotro.wing.types
{
	/// <summary>
	/// Data object encapsulating the outcome of a change-password operation.
	/// </summary>
	/// <remarks>
	/// Valid values are:
	/// <list type="bullet">
	/// <item><see cref="SUCCESS">SUCCESS</see></item>
	/// <item><see cref="USER_OR_OLD_INVALID">USER_OR_OLD_INVALID</see></item>
	/// <item><see cref="NEW_INVALID">NEW_INVALID</see></item>
	/// <item><see cref="NOT_SUPPORTED">NOT_SUPPORTED</see></item>
	/// <item><see cref="FAILED_CONSISTENCY_CHECK">FAILED_CONSISTENCY_CHECK</see></item>
	/// <item><see cref="UNKNOWN_FAILURE">UNKNOWN_FAILURE</see></item>
	/// </list>
	/// </remarks>
	/// <seealso cref="com.obrotro.wing.types.PasswordInput">com.obrotro.wing.types.PasswordInput</seealso>
	/// <seealso cref="com.obrotro.wing.types.AccountAdaptor">com.obrotro.wing.types.AccountAdaptor</seealso>
	/// <seealso cref="com.obrotro.wing.types.ChangePasswordResult">com.obrotro.wing.types.ChangePasswordResult</seealso>
	public sealed class ChangePasswordResult
	{

		/// <summary>
		/// Indicates that a change password operation completed successfully.
		/// </summary>
		public static readonly ChangePasswordResult SUCCESS = new ChangePasswordResult("success");
		/// <summary>
		/// Indicates that a change password operation failed because the provided user name does not exist, or the provided old password is not the
		/// correct old password.
		/// </summary>
		public static readonly ChangePasswordResult USER_OR_OLD_INVALID = new ChangePasswordResult("user-or-old-invalid");
		/// <summary>
		/// Indicates that a change password operation failed because the proposed new password is not a password that can be set for the user (e.g. it contains
		/// an invalid character or does not meet the password complexity requirements).
		/// </summary>
		public static readonly ChangePasswordResult NEW_INVALID = new ChangePasswordResult("new-invalid");
		/// <summary>
		/// Indicates that a change password operation failed because changing the password is not supported on the server containing the requested user
		/// account (e.g. an LDAP server that does not support such operations).
		/// </summary>
		public static readonly ChangePasswordResult NOT_SUPPORTED = new ChangePasswordResult("not-supported");
		/// <summary>
		/// Indicates that a change password operation failed because the request for a new password failed according to the consistency checks the server
		/// has been configured to conduct for all password change actions.  For example, a company may require passwords are at least 6 characters if this
		/// result occurs.
		/// </summary>
		public static readonly ChangePasswordResult FAILED_CONSISTENCY_CHECK = new ChangePasswordResult("failed-consistency-check");
		/// <summary>
		/// Indicates that a change password operation failed but the reason is unknown.
		/// </summary>
		public static readonly ChangePasswordResult UNKNOWN_FAILURE = new ChangePasswordResult("unknown-failure");

		/// <summary>
		/// printable form of this ChangePasswordResult typesafe enum.
		/// </summary>
		private readonly string text;

		/// <summary>
		/// Constructs a newly allocated object representing the given change password result.
		/// </summary>
		/// <param name="text">Printable form of the change password result.</param>
		private ChangePasswordResult(string text)
		{
			// The constructor is private, so the six static fields are the only instances. Results
			// compare correctly by reference even though Equals is not overridden.
			this.text = text;
		}

		/// <summary>
		/// Returns a string representation of this object which corresponds directly to the constructor argument passed
		/// to the constructor.  
		/// </summary>
		/// <returns>Non-empty string representing this operation result.</returns>
		public override string ToString()
		{
			// Returns the lower-case hyphenated text, such as "user-or-old-invalid" or
			// "failed-consistency-check". Code that stores or compares this text depends on those
			// exact spellings.
			return text;
		}
	}
}
