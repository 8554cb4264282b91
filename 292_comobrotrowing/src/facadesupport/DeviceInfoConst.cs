using System;

namespace com.obrotro.wing.facadesupport
{
    public static class DeviceInfoConst
    {
        /// <summary>
        /// The client name and device id of a device until its own are known; a valid client
        /// name, so it can be sent to a farm.
        /// </summary>
        public static readonly String DEFAULT_NAME = "Default";
    }
}
