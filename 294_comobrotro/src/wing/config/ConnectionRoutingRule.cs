namespace com.obrotro.wing.config
{
    /// <summary>
    /// The route for clients whose address meets the condition.
    /// </summary>
    public sealed class ConnectionRoutingRule
    {
        public AddressCondition Condition { get; set; }

        public ConnectionRoute Result { get; set; }

        public bool matches(string address)
        {
            return Condition != null && Condition.test(address);
        }
    }
}
