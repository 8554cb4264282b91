/*
 * Pairs the wrapped resources found by an enumeration with the kind of enumeration that produced
 * them.
 */
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using com.obrotro.wing.core;
using com.obrotro.wing.types;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
	public class ResourcesEnumerationResult
	{
		public Collection<ResourceWrapper> Resources { get; set; }
		public EnumerationType EnumerationType { get; set; }
	}
}
