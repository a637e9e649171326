namespace PlantBatch.Models
{
    /// <summary>
    /// Represents the type of an item displayed in a drawing tree.
    /// </summary>
    public enum DrawingType
    {
        /// <summary>
        /// Unknown or unsupported item.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// A folder node.
        /// </summary>
        Folder = 1,
        /// <summary>
        /// A drawing node.
        /// </summary>
        Drawing = 2
    }

    /// <summary>
    /// Extension helpers for <see cref="DrawingType"/>.
    /// </summary>
    public static class DrawingTypeExtensions
    {
        /// <summary>
        /// Converts a string value to the corresponding <see cref="DrawingType"/>.
        /// </summary>
        public static DrawingType FromString(string value) => value.ToUpperInvariant() switch
        {
            "FOLDER" => DrawingType.Folder,
            "DWG" => DrawingType.Drawing,
            _ => DrawingType.Unknown
        };
    }

    /// <summary>
    /// Representation of a drawing item discovered by traversing platform-specific project roots.
    /// </summary>
    public sealed record DrawingRecord(
        string DrawingGuid,
        string ParentGuid,
        DrawingType Type,
        string DisplayName,
        string Path,
        string RelativePath,
        string UncPath,
        string FileName,
        string SortKey
    );
}
