namespace Obrotro.IconConverter {
    /// <summary>
    /// How a frame is chosen from an icon for a requested size and colour depth.
    /// </summary>
    public enum ConversionMode {
        /// <summary>The frame nearest in size, then in colour depth; null only for an empty icon.</summary>
        Closest,
        /// <summary>A frame of exactly the requested size with the deepest colour depth not above the requested one, or null.</summary>
        SameResolutionLowerColorDepth,
        /// <summary>The closest frame, which ConvertIcon then renders at the requested size.</summary>
        Resize
    }
}
