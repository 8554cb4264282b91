/*
 * Callback type that reports the validity of a given access token.
 */
using com.obrotro.authentication.tokens;

namespace com.obrotro.wing.facadesupport
{
    public delegate AccessTokenValidity MultiFarmDelegate(AccessToken token);
}
