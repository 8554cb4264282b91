namespace Obrotro.DeliveryServices.Wcf.Configuration.Abstractions
{
    /// <summary>
    /// Refer <a href="../Security/throttling.html"> Configuring Throttling</a>
    /// </summary>
    public class ThrottlingSettings
    {
        /// <summary>
        /// Gets or sets the value of the MaxConcurrentCalls attribute
        /// </summary>
        public int? MaxConcurrentCalls { get; set; }
        /// <summary>
        /// Gets or sets the value of the MaxConcurrentInstances attribute
        /// </summary>
        public int? MaxConcurrentInstances { get; set; }
        /// <summary>
        /// Gets or sets the value of the MaxConcurrentSessions attribute
        /// </summary>
        public int? MaxConcurrentSessions { get; set; }

        /// <summary>
        /// Retrieves a ThrottlingSettings instance containing the supplied parameters.
        /// </summary>
        public static ThrottlingSettings BuildThrottlingSettings(int maxConcurrentCalls,
          int maxConcurrentInstances, int maxConcurrentSessions)
        {

            // Values below 1 mean "not set". If all three are below 1, null is returned so no
            // throttling behaviour is applied; for example (0, 16, -1) yields only
            // MaxConcurrentInstances = 16.
            if (maxConcurrentCalls >= 1 ||
                maxConcurrentInstances >= 1 ||
                maxConcurrentSessions >= 1)
            {
                // return throttling settings whose properties are set to a number greater than 0
                return new ThrottlingSettings
                {
                    MaxConcurrentCalls = maxConcurrentCalls >= 1 ? maxConcurrentCalls : null,
                    MaxConcurrentInstances = maxConcurrentInstances >= 1 ? maxConcurrentInstances : null,
                    MaxConcurrentSessions = maxConcurrentSessions >= 1 ? maxConcurrentSessions : null
                };
            }

            return null;
        }
    }
}
