namespace Obrotro.ICA.GraphicsPolicies
{
    /// <summary>
    /// Numbers rise with compression strength, so numeric order matches strength order.
    /// </summary>
    public enum LossyCompressionLevelOption
    {
        // Lossless
        None = 0,
        // Lowest lossy compression
        Low = 1,
        // Medium lossy compression
        Medium = 2,
        // Highest lossy compression
        High = 3
    }
}
