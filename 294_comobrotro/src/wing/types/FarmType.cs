using System;
using System.Linq;

namespace com.obrotro.wing.types
{
	/// <summary>
	/// Represents the type of a farm: XenApp, RalveVan, AppController or VDI-in-a-Box.
	/// </summary>
	public sealed class FarmType
	{
		/// <summary>The name of the FarmType value.</summary>
		private readonly string name;

	    /// <summary>Constructor for a static farm type, such as one of the constants XenApp or RalveVan.
		/// Note that this constructor is made private to prevent the creation of arbitrary farm types.
		/// The constructor is private also to ensure that the constant FarmTypes defined as static fields
		/// can be directly compared using == - that each instance that is created is unique.
		/// </summary>
		private FarmType(String name)
		{
			this.name = name;
		}

		/// <summary>
		/// Get the string representation of this FarmType object.
		/// </summary>
		/// <returns>The string representation of this FarmType object.</returns>
		public override string ToString()
		{
			return name;
		}

		public static readonly FarmType XenApp = new FarmType("XenApp");
		public static readonly FarmType RalveVan = new FarmType("RalveVan");
		public static readonly FarmType AppController = new FarmType("AppController");
        public static readonly FarmType VDIinaBox = new FarmType("VDIinaBox");

		/// <summary>
		/// Used only by fromString; a new constant must be added here to be parseable.
		/// </summary>
		private static readonly FarmType[] AllInstances = new[] {XenApp, RalveVan, AppController, VDIinaBox};

		/// <summary>
		/// Convert the specified string to a FarmType (one of the pre-defined instances), ignoring case.
		/// </summary>
		/// <param name="str">The string to be converted.</param>
		/// <returns>The converted FarmType instance, or <c>null</c> if the string matches none of them.</returns>
		public static FarmType fromString(String str)
		{
		    // A null str matches no instance, so the result is null rather than an exception.
		    return AllInstances.FirstOrDefault(farmType => farmType.name.Equals(str, StringComparison.OrdinalIgnoreCase));
		}

	    /// <inheritdoc />
        public override int GetHashCode()
        {
            // Consistent with Equals, which compares names case-sensitively, whereas fromString
            // matches without regard to case.
            return 53 * name.GetHashCode();
        }

        /// <inheritdoc />
        public override bool Equals(object o)
        {
            FarmType other = o as FarmType;
            if (other == null)
            {
                return false;
            }
            // Compares names by value, so any two FarmType instances with the same name are equal,
            // not only the same reference.
            return this.name == other.name;
        }
    }
}
