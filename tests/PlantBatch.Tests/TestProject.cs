using System.Data.SQLite;
using PlantBatch.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PlantBatch.Tests
{
    /// <summary>
    /// Makes a small plant project on disk: the project .xml, optional DocumentServer.slnk and one
    /// .dcf database per category, each with a folder row and its drawings.
    /// </summary>
    internal static class TestProject
    {
        /// <summary>
        /// drawingsByDcf maps a database file name (ProcessPower.dcf, Piping.dcf, Ortho.dcf, Iso.dcf)
        /// to the drawing names made in it; each drawing file is written empty under the category's folder
        /// (PID, 3D, Ortho or Iso, by the database), which is also the folder row's name.
        /// An Iso.dcf drawing gets isotype "Fab" and linenumber "L-&lt;index&gt;".
        /// Returns the project .xml path.
        /// </summary>
        public static string Create(string name, IDictionary<string, string[]> drawingsByDcf, string? slnkElement = null)
        {
            var dir = Path.Combine(Path.GetTempPath(), "PlantBatchTests", name + "_" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            var xml = Path.Combine(dir, name + ".xml");
            File.WriteAllText(xml, $"<Project><ProjectName>{name}</ProjectName></Project>");
            if (slnkElement != null)
                File.WriteAllText(Path.Combine(dir, "DocumentServer.slnk"), $"<Root>\n<{slnkElement} Name=\"{name}\" />\n</Root>");
            foreach (var pair in drawingsByDcf)
                WriteDcf(Path.Combine(dir, pair.Key), dir, pair.Value, pair.Key.StartsWith("Iso", StringComparison.OrdinalIgnoreCase));
            return xml;
        }

        private static readonly Dictionary<string, string> Folders = new(StringComparer.OrdinalIgnoreCase)
        {
            ["ProcessPower.dcf"] = "PID", ["Piping.dcf"] = "3D", ["Ortho.dcf"] = "Ortho", ["Iso.dcf"] = "Iso"
        };

        private static void WriteDcf(string dcf, string dir, string[] drawings, bool iso)
        {
            using var connection = new SQLiteConnection($"Data Source={dcf}");
            connection.Open();
            Execute(connection, "CREATE TABLE PnPDrawings (PnPDrawingGuid TEXT, PnPParentGuid TEXT, PnPType TEXT, [Dwg Name] TEXT, Title TEXT, [Path] TEXT, PnPRelativePath TEXT, PnPUnc TEXT)");
            Execute(connection, "CREATE TABLE PnPDrawingCustomProperties (PnPDrawingGuid TEXT, Name TEXT, Value TEXT)");
            var folder = Folders[Path.GetFileName(dcf)];
            Directory.CreateDirectory(Path.Combine(dir, folder));
            var folderGuid = Guid.NewGuid().ToString();
            Execute(connection, "INSERT INTO PnPDrawings VALUES (@p0, NULL, 'Folder', @p1, @p1, NULL, @p1, NULL)", folderGuid, folder);
            for (var i = 0; i < drawings.Length; i++)
            {
                var guid = Guid.NewGuid().ToString();
                var file = Path.Combine(dir, folder, drawings[i] + ".dwg");
                File.WriteAllText(file, "");
                Execute(connection, "INSERT INTO PnPDrawings VALUES (@p0, @p1, 'Dwg', @p2, @p3, @p4, @p5, NULL)",
                    guid, folderGuid, drawings[i] + ".dwg", drawings[i], file, folder + "\\" + drawings[i] + ".dwg");
                if (iso)
                {
                    Execute(connection, "INSERT INTO PnPDrawingCustomProperties VALUES (@p0, 'isotype', 'Fab')", guid);
                    Execute(connection, "INSERT INTO PnPDrawingCustomProperties VALUES (@p0, 'linenumber', @p1)", guid, "L-" + i);
                }
            }
        }

        private static void Execute(SQLiteConnection connection, string sql, params object[] values)
        {
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            for (var i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("@p" + i, values[i]);
            command.ExecuteNonQuery();
        }
    }

    /// <summary>Puts the shared configurations file (and its .bak) back as a test found it.</summary>
    internal sealed class ConfigurationsFileKept : IDisposable
    {
        private readonly Dictionary<string, byte[]?> _files = new[] { BatchConfigurationStorage.ConfigurationPath, BatchConfigurationStorage.ConfigurationPath + ".bak" }
            .ToDictionary(f => f, f => File.Exists(f) ? File.ReadAllBytes(f) : null);

        public void Dispose()
        {
            foreach (var file in _files)
                if (file.Value != null) File.WriteAllBytes(file.Key, file.Value);
                else if (File.Exists(file.Key)) File.Delete(file.Key);
        }
    }
}
