using System;

namespace Obrotro.DeliveryServices.Admin.Presentation.TestAttributes {
	/// <summary>
	/// UITestsIgnoreClassAttribute - when applied to a class then it will be ignored by UI Unit Tests
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class UITestsIgnoreClassAttribute: Attribute
	{
		/// <summary>
		/// AllowMultiple permits several categories on a single class.
		/// </summary>
		private readonly IgnoreCategory category;

		/// <summary>
		/// Initializes a new instance of the <see cref="UITestsIgnoreClassAttribute"/> class.
		/// </summary>
		public UITestsIgnoreClassAttribute(IgnoreCategory category)
		{
			this.category = category;
		}
		public IgnoreCategory Category
		{
			get
			{
				return category;
			}
		}
	}

	/// <summary>
	/// UITestsIgnoreMemberAttribute - when applied to a class then it will be ignored by UI Unit Tests
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class UITestsIgnoreMemberAttribute : UITestsIgnoreClassAttribute
	{
		private readonly string name;

		/// <summary>
		/// Initializes a new instance of the <see cref="UITestsIgnoreMemberAttribute"/> class.
		/// </summary>
		public UITestsIgnoreMemberAttribute(string memberName, IgnoreCategory category):base(category)
		{
			name = memberName;
		}

		public string MemberName
		{
			get
			{
				return name;
			}
		}
	}
}
