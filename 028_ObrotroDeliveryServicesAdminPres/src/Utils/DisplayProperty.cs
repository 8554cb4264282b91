/*
 * Pairs a reflected property with the name shown for it; both are fixed at construction.
 */
using System.Reflection;

namespace Obrotro.DeliveryServices.Admin.Presentation.Utils
{
	internal class DisplayProperty
	{
		public DisplayProperty(PropertyInfo propertyInfo, string displayName)
		{
			PropertyInfo = propertyInfo;
			DisplayName = displayName;
		}

		public PropertyInfo PropertyInfo { get; private set; }
		public string DisplayName { get; private set; }
	}
}
