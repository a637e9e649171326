namespace PlantBatch.Models
{
    /// <summary>
    /// Defines the supported PlantBatch project sources.
    /// </summary>
    internal enum ProjectType
    {
        /// <summary>
        /// Local project file.
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Autodesk Construction Cloud (ACC) project.
        /// </summary>
        Cloud = 1,

        /// <summary>
        /// Vault project.
        /// </summary>
        Vault = 2
    }
}
