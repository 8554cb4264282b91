using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.types
{
	/// <summary>
	/// Represents the assignment type of a desktop.
	/// </summary>
	public sealed class DesktopAssignmentType
	{
		/// <summary>
		/// Declared before the constants so that it exists when their constructors register into
		/// it; moving it below them would leave it null during static initialisation.
		/// </summary>
		private static readonly Dictionary<string, DesktopAssignmentType> ALL_INSTANCES = new Dictionary<string, DesktopAssignmentType>();
		
		/// <summary>
		/// When the workstation is shared, multiple users that have access to the desktop, may use the workstation at the same time
		/// </summary>
		public static readonly DesktopAssignmentType SHARED = new DesktopAssignmentType("shared");

		/// <summary>
		/// When the workstation is assigned to user, only that specific assigned user can access the desktop.
		/// </summary>
		public static readonly DesktopAssignmentType ASSIGNED = new DesktopAssignmentType("assigned");

		/// <summary>
		/// When the workstation is assigned on first use, users that are specified in the desktop entitlement can access it.
		/// Only the user that has first used the workstation can use it from this point forward.
		/// </summary>
		public static readonly DesktopAssignmentType ASSIGN_ON_FIRST_USE = new DesktopAssignmentType("assign-on-first-use");
		
		/// <summary>
		/// The assignment type.
		/// </summary>
		private readonly string assignmentType;

		/// <summary>
		/// Private constructor for a static assignment type, such as one of the constants SHARED, ASSIGNED or ASSIGN_ON_FIRST_USE.
		/// Note that this constructor is made private to prevent the creation of arbitrary assignment types.
		/// The set of assignment types is considered to be fixed.
		/// The constructor is private also to ensure that the constant AssignmentTypes defined as static fields above
		/// can be directly compared using == - that each instance that is created is unique.
		/// </summary>
		private DesktopAssignmentType(string assignmentType)
		{
			this.assignmentType = assignmentType;
			// Keys are lower-cased so fromString can look up regardless of case; a second type
			// with the same lower-cased name would replace the first.
			ALL_INSTANCES[assignmentType.ToLower()] = this;
		}


		/// <summary>
		/// Get the string representation of this assignment type object.
		/// </summary>
		/// <returns>The string representation of this assignment type object.</returns>
		public override string ToString()
		{
			return assignmentType;
		}

		/// <summary>
		/// Convert the specified string to a assignment type (one of the pre-defined instances), ignoring case.
		/// </summary>
		/// <param name="str">The string to be converted.</param>
		/// <returns>The converted assignment type instance, or <c>null</c> if the string is null or unknown.</returns>
		public static DesktopAssignmentType fromString(string str)
		{
			// A null str returns null here rather than throwing, unlike the similar lookups in
			// ProxyType and MultiFarmAuthMode.
			return str == null ? null : ALL_INSTANCES.GetOrDefault(str.ToLower());
		}
	}
}
