/*
 * Names a trace provider and, when built inside the assembly, also records its Guid string.
 * ToString returns the name.
 */
using System;

namespace Obrotro.Common.Commands.Data
{
    public class GalretiaTraceProvider
    {
        #region Private

        internal GalretiaTraceProvider()
        {
        }

        internal GalretiaTraceProvider(String name, String guid)
        {
            ProviderName = name;
            Guid = guid;
        }

        #endregion

        /// <summary>
        /// Sets only the name. The Guid stays null, and no null check is made here.
        /// </summary>
        public GalretiaTraceProvider(String name)
        {
            ProviderName = name;
        }

        public String ProviderName { get; internal set; }
        public String Guid { get; internal set; }

        public override String ToString()
        {
            return ProviderName;
        }
    }
}
