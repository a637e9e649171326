/*
 * Reads drawing data from a SQLite project database and provides helpers that turn it into display
 * names, file paths and comparison keys. LoadDrawingRecords fits its query to whether the optional
 * PlantTools_PPM_NodeDisplay column exists and keeps only rows with a known drawing type and a
 * GUID. It throws when the table is empty or no row is usable. LoadIsoDrawingMetadata separately
 * collects the isotype and linenumber custom properties keyed by drawing GUID. Each loader opens
 * and disposes its own connection. The Normalize methods give upper-cased strings with one slash
 * style, so values compare regardless of case.
 */
using System.Data.SQLite;
using System.IO;
using PlantBatch.Models;
using FenroNor.PlantToolResources.Resources;

namespace PlantBatch.Services
{
    using log4net;
    using FenroNor.PlantToolLogger;
    using System.Windows.Forms;
    using System.Collections.Generic;

    public class DrawingProvider
    {
        private static ILog Log => LogHelper.Log();
        /// <summary>
        /// Returns records in the order of the query's ORDER BY; throws InvalidOperationException
        /// if PnPDrawings has no rows or no row can be mapped.
        /// </summary>
        public List<DrawingRecord> LoadDrawingRecords(string databasePath)
        {
            var drawings = new List<DrawingRecord>();
            using (var connection = new SQLiteConnection($"Data Source={databasePath}"))
            {
                connection.Open();
                // The column is probed first because a query that names a missing column fails in
                // SQLite; without it NodeDisplay is selected as NULL.
                var hasNodeDisplayColumn = ColumnExists(connection, "PnPDrawings", "PlantTools_PPM_NodeDisplay");
                var nodeDisplaySelect = hasNodeDisplayColumn ? "[PlantTools_PPM_NodeDisplay] AS NodeDisplay," : "NULL AS NodeDisplay,";
                // NULLIF turns an empty NodeDisplay into NULL, so such rows sort by their relative
                // path instead.
                var orderByExpression = hasNodeDisplayColumn ? "COALESCE(NULLIF([PlantTools_PPM_NodeDisplay], ''), PnPRelativePath)" : "PnPRelativePath";

                using (var command = connection.CreateCommand())
                {
                    command.CommandText = $@"SELECT PnPDrawingGuid,
                                            PnPParentGuid,
                                            PnPType,
                                            {nodeDisplaySelect}
                                            [Dwg Name] AS DwgName,
                                            Title,
                                            [Path] AS FilePath,
                                            PnPRelativePath,
                                            PnPUnc
                                     FROM PnPDrawings
                                     ORDER BY {orderByExpression}";

                    using (var reader = command.ExecuteReader())
                    {
                        // Two flags tell an empty table apart from a table whose rows were all
                        // skipped, and each case gets its own error.
                        var hasRows = false;
                        var foundMappableDrawings = false;
                        while (reader.Read())
                        {
                            hasRows = true;
                            var pnPType = reader["PnPType"]?.ToString()?.Trim();
                            if (string.IsNullOrWhiteSpace(pnPType)) continue;

                            // Types that DrawingTypeExtensions cannot map come back as Unknown and
                            // are skipped like blank ones.
                            var drawingType = DrawingTypeExtensions.FromString(pnPType);
                            if (drawingType == DrawingType.Unknown) continue;

                            var drawingGuid = reader["PnPDrawingGuid"]?.ToString();
                            if (string.IsNullOrWhiteSpace(drawingGuid)) continue;

                            foundMappableDrawings = true;
                            var nodeDisplay = reader["NodeDisplay"]?.ToString();
                            var relativePath = reader["PnPRelativePath"]?.ToString();
                            var dwgName = reader["DwgName"]?.ToString();
                            var title = reader["Title"]?.ToString();
                            var displayName = GetDrawingDisplayName(nodeDisplay, relativePath, dwgName, title, hasNodeDisplayColumn);
                            // NodeDisplay if set, else the relative path if non-empty, else the
                            // display name; for example, a blank NodeDisplay with relative path
                            // "Iso\A-100.dwg" gives "Iso\A-100.dwg".
                            var displayPath = string.IsNullOrWhiteSpace(nodeDisplay) ? (string.IsNullOrEmpty(relativePath) ? displayName : relativePath) : nodeDisplay;

                            drawings.Add(new DrawingRecord(
                                drawingGuid,
                                reader["PnPParentGuid"]?.ToString(),
                                drawingType,
                                displayName,
                                reader["FilePath"]?.ToString(),
                                relativePath,
                                reader["PnPUnc"]?.ToString(),
                                dwgName,
                                displayPath));
                        }

                        if (!hasRows)
                        {
                            // Thrown only after the whole reader is consumed, with separate
                            // messages for no rows and no usable rows.
                            throw new InvalidOperationException(PlantToolsResources.PB_ErrorPnPDrawingsNoRows);
                        }

                        if (!foundMappableDrawings)
                        {
                            throw new InvalidOperationException(PlantToolsResources.PB_ErrorPnPDrawingsMissingValues);
                        }

                        return drawings;
                    }
                }
            }
        }

        /// <summary>
        /// Keys are GUIDs compared without case; a drawing with only one of the two properties
        /// still gets an entry, with the other left unset.
        /// </summary>
        public Dictionary<string, IsoDrawingMetadata> LoadIsoDrawingMetadata(string databasePath)
        {
            var metadataByGuid = new Dictionary<string, IsoDrawingMetadata>(StringComparer.OrdinalIgnoreCase);

            using (var connection = new SQLiteConnection($"Data Source={databasePath}"))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = @"SELECT PnPDrawingGuid,
                                           Name,
                                           Value
                                    FROM PnPDrawingCustomProperties
                                    WHERE Name IN ('isotype', 'linenumber')";

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var drawingGuid = reader["PnPDrawingGuid"]?.ToString();
                            if (string.IsNullOrWhiteSpace(drawingGuid)) continue;

                            var propertyName = reader["Name"]?.ToString();
                            var propertyValue = reader["Value"]?.ToString();

                            // The metadata object is created on the first row for a GUID and
                            // shared by the rows that follow, so both properties land on one
                            // object.
                            if (!metadataByGuid.TryGetValue(drawingGuid, out var metadata))
                            {
                                metadata = new IsoDrawingMetadata();
                                metadataByGuid[drawingGuid] = metadata;
                            }

                            if (string.Equals(propertyName, "isotype", StringComparison.OrdinalIgnoreCase))
                            {
                                // If the same property appears twice for a drawing, the later row
                                // overwrites the earlier value.
                                metadata.IsoType = propertyValue;
                            }
                            else if (string.Equals(propertyName, "linenumber", StringComparison.OrdinalIgnoreCase))
                            {
                                metadata.LineNumber = propertyValue;
                            }
                        }

                        return metadataByGuid;
                    }
                }
            }
        }

        /// <summary>
        /// Null, empty and whitespace-only values all become "Unknown"; any other value is returned
        /// as is, without trimming.
        /// </summary>
        public string NormalizeIsoValue(string value)
        {
            return string.IsNullOrWhiteSpace(value)
                ? "Unknown"
                : value;
        }

        /// <summary>
        /// Tries in order: project directory plus relative path, stored path, UNC path, then
        /// FileName joined to the project directory or returned alone; for example, relative path
        /// "Iso\A.dwg" with directory "C:\P" gives "C:\P\Iso\A.dwg". Returns null when all are
        /// blank.
        /// </summary>
        public string? GetDrawingFullPath(DrawingRecord drawing, string? projectDirectory)
        {
            if (!string.IsNullOrWhiteSpace(drawing.RelativePath) && !string.IsNullOrWhiteSpace(projectDirectory))
            {
                // Path.Combine returns the second part unchanged when it is already rooted.
                return Path.Combine(projectDirectory!, drawing.RelativePath!);
            }

            if (!string.IsNullOrWhiteSpace(drawing.Path))
            {
                return drawing.Path;
            }

            if (!string.IsNullOrWhiteSpace(drawing.UncPath))
            {
                return drawing.UncPath;
            }

            if (!string.IsNullOrWhiteSpace(drawing.FileName))
            {
                return !string.IsNullOrWhiteSpace(projectDirectory)
                    ? Path.Combine(projectDirectory!, drawing.FileName!)
                    : drawing.FileName;
            }

            return null;
        }

        /// <summary>
        /// Gives a case- and slash-insensitive key: " c:/Proj/Dwg/ " becomes "C:\PROJ\DWG"; null or
        /// blank gives an empty string.
        /// </summary>
        public string NormalizeDrawingPath(string? path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return string.Empty;
            }

            return path
                .Replace('/', '\\')
                .Trim()
                .TrimEnd('\\')
                .ToUpperInvariant();
        }

        /// <summary>
        /// Drops every '&amp;' and upper-cases the rest, so "Piping &amp; Instr" becomes "PIPING
        /// INSTR" with the two spaces kept.
        /// </summary>
        public string NormalizeCategoryName(string category)
        {
            return category
                .Replace("&", string.Empty, StringComparison.OrdinalIgnoreCase)
                .ToUpperInvariant();
        }

        /// <summary>
        /// Picks the first non-blank of NodeDisplay, relative path file name (only when the
        /// NodeDisplay column exists), dwg name, title, then relative path file name; without the
        /// column, "Iso\A.dwg" with dwg name "A-01" gives "A-01", but with the column it gives "A".
        /// </summary>
        private static string GetDrawingDisplayName(
            string? nodeDisplay,
            string? relativePath,
            string? dwgName,
            string? title,
            bool hasNodeDisplayColumn)
        {
            if (!string.IsNullOrWhiteSpace(nodeDisplay))
            {
                return nodeDisplay!;
            }

            if (hasNodeDisplayColumn && !string.IsNullOrWhiteSpace(relativePath))
            {
                return Path.GetFileNameWithoutExtension(relativePath!)!;
            }

            if (!string.IsNullOrWhiteSpace(dwgName))
            {
                return dwgName!;
            }

            if (!string.IsNullOrWhiteSpace(title))
            {
                return title!;
            }

            return !string.IsNullOrWhiteSpace(relativePath)
                ? Path.GetFileNameWithoutExtension(relativePath!)!
                : string.Empty;
        }

        private static bool ColumnExists(SQLiteConnection connection, string tableName, string columnName)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = $"PRAGMA table_info({tableName})";
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var currentColumnName = reader["name"]?.ToString();
                        if (string.Equals(currentColumnName, columnName, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }

                    return false;
                }
            }
        }

    }
}
