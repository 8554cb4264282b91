/*
 * Two serializable holders for session calls: one carries a session id, the other a result string.
 */
using System;

namespace Obrotro.Web.StoreProxy.Models.Json
{
    [Serializable]
    public class JSonSessionDto
    {
        public string SessionId { get; set; }
    }

    [Serializable]
    public class JSonSessionResult
    {
        public string Result { get; set; }
    }
}
