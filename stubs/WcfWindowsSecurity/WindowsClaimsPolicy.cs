// Stand-in for the Windows transport security of WCF (net.tcp) under Mono: the claims that a
// Windows logon of the caller would carry, in the form WCF gives them (an identity claim and
// possess-property claims for the user's SID and each group SID).
using System;
using System.Collections.Generic;
using System.IdentityModel.Claims;
using System.IdentityModel.Policy;
using System.Linq;
using System.Security.Principal;

namespace WcfWindowsSecurity
{
    public class WindowsClaimsPolicy : IAuthorizationPolicy
    {
        private readonly ClaimSet claims;

        public WindowsClaimsPolicy(CallerAccount caller)
        {
            var user = new SecurityIdentifier(caller.UserSid);
            var list = new List<Claim> { new Claim(ClaimTypes.Sid, user, Rights.Identity), Claim.CreateWindowsSidClaim(user) };
            list.AddRange(caller.GroupSids.Select(sid => Claim.CreateWindowsSidClaim(new SecurityIdentifier(sid))));
            this.claims = new DefaultClaimSet(ClaimSet.System, list);
        }

        public string Id { get; } = Guid.NewGuid().ToString();

        public ClaimSet Issuer
        {
            get { return ClaimSet.System; }
        }

        public bool Evaluate(EvaluationContext evaluationContext, ref object state)
        {
            evaluationContext.AddClaimSet(this, this.claims);
            return true;
        }
    }
}
