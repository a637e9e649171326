// Stand-in for the ACC/Vault cloud console that a cloud-capable AutoCAD provides
// (FenroNor.PlantToolsCommon.Cloud.CloudCliConsole). It serves projects from the local folder that the
// environment variable PLANTBATCH_CLOUD_FOLDER names; without that folder no cloud-capable AutoCAD
// counts as installed. The served folder is laid out as:
//   <root>/ACC/<hub>/<accProject>/<plantProject>/                  ACC hubs, ACC projects and Plant projects
//   <root>/Vault/<server>/<database>/<vaultFolder...>/<project>/   the Vault (its first server and database,
//                                                                 by name); a project folder is one that
//                                                                 holds DocumentServer.slnk; the file
//                                                                 EnforcedWorkingFolder.txt in <database>,
//                                                                 if there, names the working folder the
//                                                                 Vault enforces
// A served project folder holds its project .xml, DocumentServer.slnk, the .dcf files, the drawings and
// "Related Files"; CheckOuts.txt in it keeps the check-outs, one line "<relative path>|<user>" per file.
// Downloading a project copies it into a local working folder (ACC:
// <LocalApplicationData>/CloudCliConsole/ACC/<hub>/<accProject>/<plantProject>; Vault: the workspace the
// caller gives) without drawings and Related Files, which are downloaded on demand; the file
// CloudCliConsole.served there names the served folder it came from. A started console keeps a profile
// folder <temp>/CloudCliConsole/<appId> until it is closed.
using System.Diagnostics;
using System.Globalization;
using System.Threading.Tasks;

namespace FenroNor.PlantToolsCommon.Cloud
{
    /// <summary>Which PlantTools files under a project's Related Files are downloaded with it.</summary>
    public enum PtDownloadScope
    {
        None,
        /// <summary>The PlantTools configuration package for AutoCAD (PlantTools.zip), as the older yes/no setting did.</summary>
        AutoCadConfig,
        ZipOnly,
        /// <summary>PlantTools.zip and the other PlantTools files directly in Related Files.</summary>
        ZipAndDirectPt,
        All
    }

    public static class CloudCliConsole
    {
        private const string FolderVariable = "PLANTBATCH_CLOUD_FOLDER";
        private const string CheckOutsFileName = "CheckOuts.txt";
        private const string ServedLinkFileName = "CloudCliConsole.served";
        private const string SlnkFileName = "DocumentServer.slnk";
        private const string RelatedFilesFolder = "Related Files";
        private const string EnforcedWorkingFolderFileName = "EnforcedWorkingFolder.txt";
        private const string PlantToolsZip = "PlantTools.zip";

        /// <summary>Icon and skin of the console's file watcher window; the project dialogs take the icon.</summary>
        public static Icon? CLIFileWatcherIcon { get; set; }
        public static string? CLIFileWatcherSkin { get; set; }

        private static string? Root
        {
            get
            {
                var root = Environment.GetEnvironmentVariable(FolderVariable);
                return !string.IsNullOrWhiteSpace(root) && Directory.Exists(root) ? root : null;
            }
        }

        private static string ProfilesFolder => Path.Combine(Path.GetTempPath(), "CloudCliConsole");

        private static string ProfileFolder(int appId) => Path.Combine(ProfilesFolder, appId.ToString(CultureInfo.InvariantCulture));

        private static string UserName => Environment.UserName;

        public static bool IsCloudSupportingAutoCADInstalled() => Root != null;

        public static Task Start(int appId, AutoCADVersion version)
        {
            if (Root == null)
                throw new InvalidOperationException($"No cloud-capable AutoCAD is installed ({FolderVariable} names no folder).");
            var profile = ProfileFolder(appId);
            Directory.CreateDirectory(profile);
            File.WriteAllText(Path.Combine(profile, "AutoCAD.txt"), version.ToString());
            return Task.CompletedTask;
        }

        public static bool IsReady(int appId) => Root != null && Directory.Exists(ProfileFolder(appId));

        public static void Close(int appId) => DeleteProfile(ProfileFolder(appId));

        /// <summary>Removes the profiles of consoles whose application is no longer running.</summary>
        public static void CleanOrphanedTempProfiles()
        {
            if (!Directory.Exists(ProfilesFolder))
                return;
            foreach (var profile in Directory.GetDirectories(ProfilesFolder))
            {
                if (int.TryParse(Path.GetFileName(profile), NumberStyles.None, CultureInfo.InvariantCulture, out var appId) && !IsRunning(appId))
                    DeleteProfile(profile);
            }
        }

        public static Task EnsureProjectLoggedIn(int appId, string projectPath) => Run(appId, () =>
        {
            ServedFolderOf(projectPath);
            return true;
        });

        public static Task LoadProject(int appId, string projectPath) => Run(appId, () =>
        {
            if (!File.Exists(Local(projectPath)))
                throw new FileNotFoundException("The project file is not in the local working folder.", projectPath);
            var served = ServedFolderOf(projectPath);
            if (!File.Exists(Path.Combine(served, Path.GetFileName(Local(projectPath)))))
                throw new FileNotFoundException("The project is no longer served.", projectPath);
            return true;
        });

        public static Task<string[]> GetA360Hubs(int appId) => Run(appId, () => SubFolders(Path.Combine(Root!, "ACC")));

        public static Task<string[]> GetA360Projects(int appId, string hub) => Run(appId, () => SubFolders(Served("ACC hub", "ACC", hub)));

        public static Task<string[]> GetDocProjects(int appId, string hub, string accProject) =>
            Run(appId, () => SubFolders(Served("ACC project", "ACC", hub, accProject)));

        /// <summary>Downloads the Plant project into its local working folder; returns the project .xml.</summary>
        public static Task<string> DownloadProject(int appId, string hub, string accProject, string docProject) => Run(appId, () =>
        {
            var served = Served("Plant project", "ACC", hub, accProject, docProject);
            var local = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "CloudCliConsole", "ACC", hub, accProject, docProject);
            return CopyProject(served, local);
        });

        /// <summary>
        /// Lines "SERVER||name", "DATABASE||name", "ENFORCED_WORKING_FOLDER||folder" when the Vault enforces one, then "name||description||modified||vaultFolderPath" for
        /// each project of the Vault.
        /// </summary>
        public static Task<string[]> GetVaultProjects(int appId) => Run(appId, () =>
        {
            var database = VaultDatabase();
            var lines = new List<string>
            {
                "SERVER||" + Path.GetFileName(Path.GetDirectoryName(database)),
                "DATABASE||" + Path.GetFileName(database)
            };
            var enforced = Path.Combine(database, EnforcedWorkingFolderFileName);
            if (File.Exists(enforced))
                lines.Add("ENFORCED_WORKING_FOLDER||" + File.ReadAllText(enforced).Trim());
            foreach (var project in VaultProjectFolders(database))
            {
                var projectFile = FindProjectFile(project);
                var modified = File.GetLastWriteTime(projectFile ?? project).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
                var vaultPath = "$/" + project.Substring(database.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
                lines.Add($"{Path.GetFileName(project)}||{ReadDescription(projectFile)}||{modified}||{vaultPath}");
            }
            return lines.ToArray();
        });

        /// <summary>Downloads the Vault project into the local workspace given; returns the project .xml.</summary>
        public static Task<string> DownloadVaultProject(int appId, string projectName, string localWorkspacePath, string vaultFolderPath) => Run(appId, () =>
        {
            var parts = vaultFolderPath.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries).Where(p => p != "$").ToArray();
            var served = Path.Combine(new[] { VaultDatabase() }.Concat(parts).ToArray());
            if (!File.Exists(Path.Combine(served, SlnkFileName)) || !string.Equals(Path.GetFileName(served), projectName, StringComparison.OrdinalIgnoreCase))
                throw new DirectoryNotFoundException($"Vault project '{projectName}' not found at '{vaultFolderPath}'.");
            return CopyProject(served, Local(localWorkspacePath));
        });

        public static Task DownloadFiles(int appId, string projectPath, string[] files, bool overwrite) => Run(appId, () =>
        {
            var served = ServedFolderOf(projectPath);
            var notServed = files.Where(f => !File.Exists(Path.Combine(served, RelativePath(projectPath, f)))).ToList();
            foreach (var file in files.Except(notServed))
                Download(served, projectPath, file, overwrite);
            if (notServed.Count > 0)
                throw new FileNotFoundException("Not served: " + string.Join(", ", notServed));
            return true;
        });

        /// <summary>Downloads the project's PlantTools files under Related Files that the scope chooses.</summary>
        public static Task DownloadAllPTFiles(int appId, string projectPath, PtDownloadScope scope) => Run(appId, () =>
        {
            var served = ServedFolderOf(projectPath);
            var related = Path.Combine(served, RelatedFilesFolder);
            if (scope == PtDownloadScope.None || !Directory.Exists(related))
                return true;
            var localFolder = Path.GetDirectoryName(Local(projectPath))!;
            foreach (var file in Directory.GetFiles(related, "*", SearchOption.AllDirectories))
            {
                var name = Path.GetFileName(file);
                var direct = string.Equals(Path.GetDirectoryName(file), related, StringComparison.OrdinalIgnoreCase);
                var isZip = direct && string.Equals(name, PlantToolsZip, StringComparison.OrdinalIgnoreCase);
                var chosen = scope switch
                {
                    PtDownloadScope.AutoCadConfig or PtDownloadScope.ZipOnly => isZip,
                    PtDownloadScope.ZipAndDirectPt => direct && name.StartsWith("PlantTools", StringComparison.OrdinalIgnoreCase),
                    _ => true
                };
                if (chosen)
                    CopyFile(file, Path.Combine(localFolder, file.Substring(served.Length + 1)));
            }
            return true;
        });

        public static Task<bool> IsFileCheckedOutByMe(int appId, string projectPath, string file) => Run(appId, () =>
        {
            var served = ServedFolderOf(projectPath);
            return string.Equals(CheckedOutBy(served, RelativePath(projectPath, file)), UserName, StringComparison.OrdinalIgnoreCase);
        });

        /// <summary>True when the file is served and nobody has it checked out.</summary>
        public static Task<bool> AvailableForCheckOut(int appId, string projectPath, string file) => Run(appId, () =>
        {
            var served = ServedFolderOf(projectPath);
            var relative = RelativePath(projectPath, file);
            return File.Exists(Path.Combine(served, relative)) && CheckedOutBy(served, relative) == null;
        });

        /// <summary>Checks the file out to the current user and brings its served version into the working folder.</summary>
        public static Task CheckOutFile(int appId, string projectPath, string file) => Run(appId, () =>
        {
            var served = ServedFolderOf(projectPath);
            var relative = RelativePath(projectPath, file);
            var owner = CheckedOutBy(served, relative);
            if (owner != null && !string.Equals(owner, UserName, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException($"'{relative}' is checked out by {owner}.");
            Download(served, projectPath, file, overwrite: owner == null);
            SetCheckOut(served, relative, UserName);
            return true;
        });

        /// <summary>Uploads the user's checked-out files and releases them unless they are to stay checked out.</summary>
        public static Task CheckInFiles(int appId, string projectPath, string[] files, bool keepCheckedOut, bool removeLocalCopy) => Run(appId, () =>
        {
            var served = ServedFolderOf(projectPath);
            foreach (var file in files)
            {
                var relative = RelativePath(projectPath, file);
                if (!string.Equals(CheckedOutBy(served, relative), UserName, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidOperationException($"'{relative}' is not checked out by {UserName}.");
                CopyFile(Local(file), Path.Combine(served, relative));
                if (!keepCheckedOut)
                    SetCheckOut(served, relative, null);
                if (removeLocalCopy)
                    File.Delete(Local(file));
            }
            return true;
        });

        /// <summary>Releases the user's check-out; the local copy goes back to the served version unless kept.</summary>
        public static Task UndoCheckOutFile(int appId, string projectPath, string file, bool keepLocalCopy) => Run(appId, () =>
        {
            var served = ServedFolderOf(projectPath);
            var relative = RelativePath(projectPath, file);
            if (!string.Equals(CheckedOutBy(served, relative), UserName, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException($"'{relative}' is not checked out by {UserName}.");
            SetCheckOut(served, relative, null);
            if (!keepLocalCopy)
                Download(served, projectPath, file, overwrite: true);
            return true;
        });

        private static Task<T> Run<T>(int appId, Func<T> work)
        {
            if (!IsReady(appId))
                throw new InvalidOperationException("The cloud console is not started.");
            return Task.Run(work);
        }

        /// <summary>A path as given by the caller, with Windows separators read on any system.</summary>
        private static string Local(string path) => Path.GetFullPath(path.Replace('\\', Path.DirectorySeparatorChar));

        private static string Served(string what, params string[] parts)
        {
            var folder = Path.Combine(new[] { Root! }.Concat(parts).ToArray());
            if (!Directory.Exists(folder))
                throw new DirectoryNotFoundException($"{what} '{parts.Last()}' not found.");
            return folder;
        }

        private static string[] SubFolders(string folder) => Directory.Exists(folder)
            ? Directory.GetDirectories(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToArray()
            : Array.Empty<string>();

        private static string VaultDatabase()
        {
            var server = SubFolders(Path.Combine(Root!, "Vault")).FirstOrDefault()
                ?? throw new DirectoryNotFoundException("No Vault server is served.");
            var database = SubFolders(Path.Combine(Root!, "Vault", server)).FirstOrDefault()
                ?? throw new DirectoryNotFoundException($"Vault server '{server}' has no database.");
            return Path.Combine(Root!, "Vault", server, database);
        }

        private static IEnumerable<string> VaultProjectFolders(string folder)
        {
            foreach (var child in Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.OrdinalIgnoreCase))
            {
                if (File.Exists(Path.Combine(child, SlnkFileName)))
                    yield return child;
                else
                    foreach (var project in VaultProjectFolders(child))
                        yield return project;
            }
        }

        private static string? FindProjectFile(string folder) =>
            Directory.GetFiles(folder, "*.xml").OrderBy(f => f, StringComparer.OrdinalIgnoreCase).FirstOrDefault();

        /// <summary>The project file's Description element or attribute, without the separator the lines use.</summary>
        private static string ReadDescription(string? projectFile)
        {
            if (projectFile == null)
                return string.Empty;
            try
            {
                var root = System.Xml.Linq.XDocument.Load(projectFile).Root;
                var value = root?.DescendantsAndSelf().Select(e => (string?)e.Element("Description") ?? (string?)e.Attribute("Description")).FirstOrDefault(v => v != null);
                return (value ?? string.Empty).Replace("||", " ").Trim();
            }
            catch (System.Xml.XmlException)
            {
                return string.Empty;
            }
        }

        /// <summary>Copies the served project, less drawings, Related Files and check-outs, into the local folder.</summary>
        private static string CopyProject(string served, string local)
        {
            foreach (var file in Directory.GetFiles(served, "*", SearchOption.AllDirectories))
            {
                var relative = file.Substring(served.Length + 1);
                if (relative.StartsWith(RelatedFilesFolder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(relative, CheckOutsFileName, StringComparison.OrdinalIgnoreCase)
                    || file.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase))
                    continue;
                CopyFile(file, Path.Combine(local, relative));
            }
            File.WriteAllText(Path.Combine(local, ServedLinkFileName), served);
            return Path.Combine(local, Path.GetFileName(FindProjectFile(served)
                ?? throw new FileNotFoundException("The served project has no project file.", served)));
        }

        private static void CopyFile(string source, string target)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(source, target, overwrite: true);
        }

        private static void Download(string served, string projectPath, string file, bool overwrite)
        {
            var target = Local(file);
            var source = Path.Combine(served, RelativePath(projectPath, file));
            if (!File.Exists(source))
                throw new FileNotFoundException("The file is not served.", file);
            if (overwrite || !File.Exists(target))
                CopyFile(source, target);
        }

        private static string ServedFolderOf(string projectPath)
        {
            var link = Path.Combine(Path.GetDirectoryName(Local(projectPath))!, ServedLinkFileName);
            if (!File.Exists(link))
                throw new InvalidOperationException($"'{projectPath}' was not downloaded from a cloud or Vault project.");
            var served = File.ReadAllText(link).Trim();
            if (!Directory.Exists(served))
                throw new DirectoryNotFoundException($"The served project '{served}' no longer exists.");
            return served;
        }

        /// <summary>The file's path under the project folder, with '/' separators, as kept in CheckOuts.txt.</summary>
        private static string RelativePath(string projectPath, string file)
        {
            var folder = Path.GetDirectoryName(Local(projectPath))! + Path.DirectorySeparatorChar;
            var full = Local(file);
            if (!full.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException($"'{file}' is not in the project folder.", nameof(file));
            return full.Substring(folder.Length).Replace(Path.DirectorySeparatorChar, '/');
        }

        private static List<KeyValuePair<string, string>> ReadCheckOuts(string served)
        {
            var path = Path.Combine(served, CheckOutsFileName);
            return File.Exists(path)
                ? File.ReadAllLines(path).Select(l => l.Split('|')).Where(p => p.Length == 2)
                    .Select(p => new KeyValuePair<string, string>(p[0].Trim().Replace('\\', '/'), p[1].Trim())).ToList()
                : new List<KeyValuePair<string, string>>();
        }

        private static string? CheckedOutBy(string served, string relative) =>
            ReadCheckOuts(served).Where(c => string.Equals(c.Key, relative, StringComparison.OrdinalIgnoreCase)).Select(c => c.Value).FirstOrDefault();

        private static void SetCheckOut(string served, string relative, string? user)
        {
            var checkOuts = ReadCheckOuts(served);
            checkOuts.RemoveAll(c => string.Equals(c.Key, relative, StringComparison.OrdinalIgnoreCase));
            if (user != null)
                checkOuts.Add(new KeyValuePair<string, string>(relative, user));
            File.WriteAllLines(Path.Combine(served, CheckOutsFileName), checkOuts.Select(c => c.Key + "|" + c.Value));
        }

        private static bool IsRunning(int processId)
        {
            try
            {
                using var process = Process.GetProcessById(processId);
                return !process.HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        private static void DeleteProfile(string profile)
        {
            try
            {
                if (Directory.Exists(profile))
                    Directory.Delete(profile, recursive: true);
            }
            catch (IOException)
            {
                // A profile still in use is left for the next clean-up.
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
