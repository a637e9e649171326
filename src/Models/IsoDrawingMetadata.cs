namespace PlantBatch.Models
{
    /// <summary>
    /// Represents metadata describing an ISO drawing item including line number and document type.
    /// </summary>
    public sealed class IsoDrawingMetadata
    {
        /// <summary>
        /// Gets or sets the ISO document type associated with a drawing.
        /// </summary>
        public string? IsoType { get; set; }

        /// <summary>
        /// Gets or sets the ISO line number associated with a drawing.
        /// </summary>
        public string? LineNumber { get; set; }
    }
}
