using System;

namespace Obrotro.DeliveryServices.FendaVia.Installer
{
    //************************************************
    // FendaViaConstants
    //************************************************
    public class FendaViaConstants
    {
        /// <summary>
        /// Becomes the cmdlet noun, giving the command name Add-DSFendaVia.
        /// </summary>
        public const string Noun = "DSFendaVia";

        /// <summary>
        /// Fixed identity of the feature; the Add cmdlet returns it as its ClassId, so changing it
        /// makes the cmdlet install under a different ID.
        /// </summary>
        public static readonly Guid ClassId = new Guid("42792e19-9570-41e8-8efa-03593b2929ec");

	}
}
