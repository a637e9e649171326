/*
 * Starts the PlantBatch Windows Forms application. Main first registers assembly-resolution
 * folders; this reads the saved AutoCAD version to choose version-specific library folders and
 * prepends them to PATH. It then hands control to the bootstrapper, which configures log4net,
 * parses command-line options, applies a DevExpress skin and runs the main form. With arguments,
 * the options are applied to the form and an automatic run is scheduled. A help request or parse
 * errors show a dialog and exit with code 0 or 1. Exceptions that reach Main or Run are written to
 * text files in the temp folder, because logging may not be working.
 */
using FenroNor.PlantTools.AssemblyResolution;
using FenroNor.PlantToolsCommon;
using FenroNor.PlantToolsCommon.AutoCADVersions;
using FenroNor.PlantToolResources;
using FenroNor.PlantToolLogger;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using log4net;
using log4net.Repository;
using PlantBatch.Models;
using PlantBatch.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace PlantBatch
{
    static class Program
    {
        /// <summary>
        /// Machine-wide library root under CommonApplicationData. The per-user settings file sits
        /// under ApplicationData instead.
        /// </summary>
        public static string GeneralDllPath = Path.Combine(
            new[] {Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "FenroNor",
                "PlantTools", "General", "Libraries"});

        public static string CurrentVersionDisplay { get; set; }

        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                // Resolution is set up first, so the AssemblyResolve handler is registered before
                // Run touches logger, skin and form types that the runtime may not find next to
                // the executable.
                AssemblyResolutionManager.Initialize();
                ApplicationBootstrapper.Run(args);
            }
            catch (Exception ex)
            {
                try
                {
                    // The exception is written with a round-trip ("O") timestamp. The empty catch
                    // keeps a failed write from ending the process with a second exception.
                    File.WriteAllText(Path.Combine(Path.GetTempPath(), "PlantBatch_startup_error.txt"), $"{DateTime.Now:O}{Environment.NewLine}{ex}{Environment.NewLine}");
                }
                catch
                {
                }
            }
        }

        static class ApplicationBootstrapper
        {
            private static ILog Log => LogHelper.Log();
            private static ILoggerRepository _loggingRepository;



            public static void Run(string[] args)
            {
                try
                {
                    // Logging is configured before the first Log call, so the start and end
                    // messages go to the configured repository.
                    ConfigureLogging("PlantBatch.log4net.xml");

                    Log.Info("[Base Initialize] - PlantBatch ... start");
                    AppDomain.CurrentDomain.ProcessExit += OnApplicationExit;
                    InitializeVisualStyles();

                    // LaunchApplication blocks inside Application.Run until the main form closes,
                    // so the end message is logged at shutdown.
                    LaunchApplication(args);
                    Log.Info("[Base Initialize] - PlantBatch ... end");
                }
                catch (Exception ex)
                {
                    try
                    {
                        File.WriteAllText(Path.Combine(Path.GetTempPath(), "PlantBatch_run_error.txt"), $"{DateTime.Now:O}{Environment.NewLine}{ex}{Environment.NewLine}");
                    }
                    catch
                    {
                    }

                    // Logging is wrapped in its own try because the failure may have come from the
                    // logging setup itself.
                    try { Log.Error("[Base Initialize] - PlantBatch ... error", ex); } catch { }
                    // A caller of a command-line run must see the failure.
                    Environment.ExitCode = 1;
                }
            }

            private static void InitializeVisualStyles()
            {
                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            }

            private static void LaunchApplication(string[] args)
            {
                // A null argument array is treated as no arguments.
                var argv = args ?? Array.Empty<string>();
                var hasCmdLineArgs = argv.Length > 0;
                var parseErrors = new List<string>();
                CommandLineOptions cmdLineOptions = new CommandLineOptions();
                // Without arguments, messages stay enabled. With arguments, they are turned off
                // when either Hidden or NoMessages is set.
                bool sysTrayMsgs = true;
                if (hasCmdLineArgs)
                {
                    var parser = new CommandLineParser();
                    cmdLineOptions = parser.Parse(argv, out parseErrors);
                    sysTrayMsgs = !cmdLineOptions.Hidden && !cmdLineOptions.NoMessages;
                }

                // Help is checked before validation, so a help request exits with 0 even when
                // other arguments would fail validation.
                if (cmdLineOptions.Help)
                {
                    ShowHelpDialog();
                    Environment.Exit(0);
                    return;
                }

                if (hasCmdLineArgs)
                {
                    // Validation adds its errors to the parser's list, so both kinds appear
                    // together in one dialog.
                    cmdLineOptions.ValidateAndNormalize(parseErrors);

                    if (parseErrors.Any())
                    {
                        ShowErrorDialog(parseErrors);
                        Environment.Exit(1);
                        return;
                    }
                }

                // Form skins are enabled before any form is created, so the main form picks them
                // up.
                SkinManager.EnableFormSkins();
                SkinManager.EnableMdiFormSkins();

                string prefSkin = SkinStyleManager.Instance.PreferedSkin;

                // A null or empty preferred skin falls back to the DevExpress style.
                if (!string.IsNullOrEmpty(prefSkin))
                {
                    UserLookAndFeel.Default.SetSkinStyle(prefSkin);
                }
                else
                {
                    UserLookAndFeel.Default.SetSkinStyle(SkinStyle.DevExpress);
                }

                FenroNor.PlantToolsAllModule.AllModuleSettings.IsPlantBatchEXELoaded = true;
                // No application form exists yet at this point, so the language is applied without
                // refreshing open forms.
                LanguageManager.Instance.UpdateLanguage(refreshForms: false);

                MainForm mainForm = new MainForm();

                if (hasCmdLineArgs)
                {
                    // Options are applied and the automatic run is scheduled before
                    // Application.Run, so both take effect once the message loop starts.
                    mainForm.ApplyCommandLineOptions(cmdLineOptions);
                    mainForm.ScheduleAutoExecute(sysTrayMsgs);
                }

                if (cmdLineOptions.Hidden)
                {
                    // Hiding is deferred to the Shown event because Application.Run finishes showing
                    // the form after Load. Visible goes last, since turning ShowInTaskbar off rebuilds
                    // the window, which can show it again.
                    mainForm.Shown += (_, _) =>
                    {
                        mainForm.ShowInTaskbar = false;
                        mainForm.WindowState = System.Windows.Forms.FormWindowState.Minimized;
                        mainForm.Visible = false;
                    };
                }


                System.Windows.Forms.Application.Run(mainForm);
            }

            private static void ShowHelpDialog()
            {
                AppDialogs.ShowHelpDialog();
            }

            private static void ShowErrorDialog(List<string> parseErrors)
            {
                AppDialogs.ShowCommandLineErrorDialog(parseErrors);
            }

            /// <summary>
            /// Sets up the log4net repository named after the executing assembly, or "PlantBatch"
            /// if that name is null. Any exception is swallowed, so a logging failure never stops
            /// startup.
            /// </summary>
            private static void ConfigureLogging(string logFileName)
            {
                try
                {
                    var repoName = Assembly.GetExecutingAssembly().GetName().Name ?? "PlantBatch";

                    try
                    {
                        // An empty marker file named after the repository is created in the temp
                        // folder if it is missing. Failure to create it is ignored.
                        var markerPath = Path.Combine(Path.GetTempPath(), repoName + ".IsMainLogResource");
                        if (!File.Exists(markerPath))
                        {
                            using (File.Create(markerPath)) { }
                        }
                    }
                    catch
                    {
                    }

                    LogHelper.CreateRepository(Assembly.GetExecutingAssembly(), true);

                    // An existing repository with the same name is reused; otherwise one is
                    // created.
                    _loggingRepository = LogManager.GetAllRepositories().FirstOrDefault(r => r.Name == repoName)
                        ?? LogManager.CreateRepository(repoName);

                    string baseDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    // Assembly.Location is empty for single-file bundles, so the application base
                    // directory is used instead.
                    if (string.IsNullOrEmpty(baseDir))
                        baseDir = AppContext.BaseDirectory;
                    string configPath = Path.Combine(baseDir, logFileName);
                    // Without the config file, the repository is left unconfigured.
                    if (File.Exists(configPath))
                    {
                        log4net.Config.XmlConfigurator.Configure(_loggingRepository, new FileInfo(configPath));
                    }
                }
                catch (Exception)
                {
                }
            }

            private static void OnApplicationExit(object? sender, EventArgs e)
            {
            }
        }


        static class AssemblyResolutionManager
        {
            /// <summary>
            /// Ordered list of folders handed to the resolver. It is created on first access.
            /// </summary>
            private static List<string>? _moduleDirectories;

            public static List<string> ModuleDirectories
            {
                get => _moduleDirectories ??= new List<string>();
                set => _moduleDirectories = value;
            }

            public static void Initialize()
            {
                // These three folders are appended in this order. AddAutoCADPaths later inserts
                // version folders at index 0, placing them before these.
                AddModuleDirectory(Path.Combine(GeneralDllPath, "NetCore"));
                AddModuleDirectory(Path.Combine(GeneralDllPath, "FrameWork"));
                AddModuleDirectory(GeneralDllPath);

                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
                AppDomain.CurrentDomain.AssemblyLoad += AssemblyLoadEventHandler;

                AddAutoCADPaths();
            }

            private static void AddAutoCADPaths()
            {
                try
                {
                    // The first read of this setting loads the settings file.
                    var autocadVersion = PlantBatchSettings.AutoCADVersion;
                    // The leading 'v' is stripped from the enum name, so v2027 becomes the folder
                    // "2027".
                    var versionFolder = autocadVersion.ToString().TrimStart('v');

                    var autocadDllPath = Path.Combine(GeneralDllPath, versionFolder);
                    AddModuleDirectory(autocadDllPath, 0);

                    var versions = new InstalledAutocadPlantVersions();
                    var versionDef = versions[autocadVersion, Language.English];

                    // Collects the same folders, in order, as candidates for PATH.
                    var pathDirs = new List<string> { autocadDllPath };

                    if (versionDef != null)
                    {
                        // Each non-empty location is inserted at index 0, so the final list order
                        // is reversed. The order becomes PlantLocation, AcadLocation,
                        // PlantLanguageLocation, AcadLanguageLocation, the version folder, then
                        // NetCore, FrameWork and the library root.
                        var additionalPaths = new[] { versionDef.AcadLanguageLocation, versionDef.PlantLanguageLocation,
                            versionDef.AcadLocation, versionDef.PlantLocation };

                        foreach (var path in additionalPaths)
                        {
                            if (!string.IsNullOrEmpty(path))
                            {
                                AddModuleDirectory(path, 0);
                                pathDirs.Add(path);
                            }
                        }
                    }

                    // For any version other than 2027, the 2027 folder is appended at the end of
                    // both the module list and the PATH candidates.
                    if (versionFolder != "2027")
                    {
                        var fallback2027 = Path.Combine(GeneralDllPath, "2027");
                        AddModuleDirectory(fallback2027);
                        pathDirs.Add(fallback2027);
                    }

                    PrependToPath(pathDirs);
                }
                catch
                {
                }
            }

            /// <summary>
            /// Changes PATH for this process only. Each folder is placed in front of the PATH built
            /// so far, so later folders end up first. For example, existing folders [A, B] turn
            /// "old" into "B;A;old".
            /// </summary>
            private static void PrependToPath(List<string> directories)
            {
                var currentPath = Environment.GetEnvironmentVariable("PATH") ?? "";
                foreach (var dir in directories)
                {
                    // A folder is skipped if it does not exist. It is also skipped if its text
                    // already appears anywhere in PATH, compared without regard to case.
                    if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir) &&
                        !currentPath.Contains(dir, StringComparison.OrdinalIgnoreCase))
                    {
                        currentPath = dir + ";" + currentPath;
                    }
                }
                Environment.SetEnvironmentVariable("PATH", currentPath);
            }

            /// <summary>
            /// Blank paths and exact duplicates, compared case-sensitively by List.Contains, are
            /// ignored. A position of -1 appends the path; any other position inserts it at that
            /// index.
            /// </summary>
            public static void AddModuleDirectory(string modulePath, int position = -1)
            {
                if (string.IsNullOrWhiteSpace(modulePath)) return;

                if (!ModuleDirectories.Contains(modulePath))
                {
                    if (position > -1)
                    {
                        ModuleDirectories.Insert(position, modulePath);
                    }
                    else
                    {
                        ModuleDirectories.Add(modulePath);
                    }
                }
            }

            private static Assembly? CurrentDomain_AssemblyResolve(object? sender, ResolveEventArgs args)
            {
                // The shared list is passed on each call, so folders added after registration are
                // included in later resolutions.
                return PlantToolsAssemblyResolver.ResolveViaAppDomain(args, ModuleDirectories);
            }

            private static void AssemblyLoadEventHandler(object? sender, AssemblyLoadEventArgs args)
            {
            }
        }
    }
}
