/*
 * Pairs an optional AddressCondition with the proxy specification to use when that condition
 * accepts an address; ClientProxyPolicy checks these rules in list order.
 */
using System;
using com.obrotro.wing.types;

namespace com.obrotro.wing.config
{
    public sealed class ClientProxyRule
    {
        private ProxySpecification result = new SimpleProxySpecification(ProxyType.AUTO);

        /// <summary>
        /// Leaves Condition null and Result as AUTO, so the rule matches no address until a
        /// condition is assigned.
        /// </summary>
        public ClientProxyRule()
        {
        }

        /// <summary>
        /// Condition may be null here; only the result is checked.
        /// </summary>
        public ClientProxyRule(AddressCondition condition, ProxySpecification result)

        {
            if (result == null)
            {
                throw new ArgumentException("The result must be non-null");
            }
            this.Condition = condition;
            this.result = result;
        }

        public AddressCondition Condition { get; set; }


        public ProxySpecification Result
        {
            get { return this.result; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException("ClientProxyRule result must be non-null");
                }
                this.result = value;
            }
        }

        public bool matches(string toTest)
        {
            //a rule without a condition matches no address
            if (this.Condition == null)
            {
                return false;
            }

            return this.Condition.test(toTest);
        }

        public override bool Equals(Object o)
        {
            ClientProxyRule that = o as ClientProxyRule;
            if (that == null)

            {
                return false;
            }
            bool conditionEqual = (this.Condition == null)
                ? (that.Condition == null)
                : this.Condition.Equals(that.Condition);
            return (conditionEqual
                && this.result.Equals(that.result));
        }

        /// <summary>
        /// The condition's hash is mixed in only when a condition is present, consistent with
        /// Equals, which treats two null conditions as equal.
        /// </summary>
        public override int GetHashCode()
        {
            int result = 0;
            if (this.Condition != null)
            {
                result ^= this.Condition.GetHashCode();
            }
            return result ^ this.result.GetHashCode();
        }
    }
}
