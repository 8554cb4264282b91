/*
 * Shares the cmdlet noun and the class GUID that the Add cmdlet reports.
 */
using System; 
namespace Obrotro.DeliveryServices.StoreServiceRecordFeature.Installer 
{
	public class StringConstants
	{
		public const string Noun = "StoreServiceRecordFeature";
		public static readonly Guid ClassId = new Guid("F5A32A8A-A40D-46FC-8F95-022DAE3331B9");
	}
}
