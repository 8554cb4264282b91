/*
 * An auth point whose getters always report that it carries identity and that it is federated.
 */
namespace com.obrotro.wi.config.auth
{
    public class ThirdPartyAuthPoint : AuthPoint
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
                return true;
            }
        }
    }
}
