namespace Obrotro.ICA.GraphicsPolicies
{
    /// <summary>
    /// Numbers rise with compression strength, from None at zero to High at three.
    /// </summary>
    public enum TwainCompressionLevelOption
    {
        /// No compression
        None = 0,
        /// Low compression
        Low = 1,
        /// Medium compression
        Medium = 2,
        /// High compression
        High = 3,
    }
}
