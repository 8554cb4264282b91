/*
 * An auth point whose getters report, as fixed constants, that it carries identity but is not
 * federated.
 */
namespace com.obrotro.wi.config.auth
{
    /// <summary>
    /// Represents Native Web Server authentication point.
    /// </summary>
    public class WebServerAuthPoint : AuthPoint
    {
        public override bool HasIdentity
        {
            get
            {
                return true;
            }
        }

        public override bool IsFederated
        {
            get
            {
                return false;
            }
        }
    }
}
