using System.Collections.Generic;

namespace PlantBatch.Models
{
    /// <summary>
    /// Represents a saved PlantBatch execution sequence.
    /// </summary>
    public class BatchConfiguration
    {
        /// <summary>
        /// Gets the friendly configuration name.
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Gets a value indicating whether the generated batch file should be removed.
        /// </summary>
        public bool RemoveBatchFile { get; set; }

        /// <summary>
        /// Gets the ordered list of execution steps.
        /// </summary>
        public List<BatchStep> Steps { get; set; } = new();

        /// <summary>
        /// Default delay in seconds used before terminating executables when requested.
        /// </summary>
        public const int DefaultKillDelaySeconds = 10;

        /// <summary>
        /// Gets a value indicating whether executables should be terminated after a delay.
        /// </summary>
        public bool KillExecutableWithDelay { get; set; }

        /// <summary>
        /// Number of seconds to wait before terminating executables when delayed termination is enabled.
        /// </summary>
        public int KillDelaySeconds { get; set; } = DefaultKillDelaySeconds;

        /// <summary>
        /// Gets a value indicating whether the Vault "Undo Checkout" dialog should be dismissed automatically.
        /// </summary>
        public bool DismissVaultUndoCheckoutDialog { get; set; }

        /// <summary>
        /// Gets a value indicating whether a dialog should be presented before executing scripts.
        /// </summary>
        public bool ShowDialogBeforeExecutingScript { get; set; }
    }

    /// <summary>
    /// Represents a single execution entry within a <see cref="BatchConfiguration"/>.
    /// </summary>
    public class BatchStep
    {
        /// <summary>
        /// Gets the friendly description for the step.
        /// </summary>
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// Gets the executable path to run.
        /// </summary>
        public string Executable { get; set; } = string.Empty;

        /// <summary>
        /// Gets the command line arguments.
        /// </summary>
        public string Arguments { get; set; } = string.Empty;

        /// <summary>
        /// Gets a value indicating whether the step should be launched in a separate command line window.
        /// </summary>
        public bool ExecuteSeparately { get; set; }

        /// <summary>
        /// Gets the optional pre-execution script.
        /// </summary>
        public string PreScript { get; set; } = string.Empty;

        /// <summary>
        /// Gets the main execution script block.
        /// </summary>
        public string ExecScript { get; set; } = string.Empty;

        /// <summary>
        /// Gets the optional post-execution script.
        /// </summary>
        public string PostScript { get; set; } = string.Empty;

        /// <summary>
        /// Gets a value indicating whether the batch engine should attempt to execute the step in hidden mode.
        /// </summary>
        public bool RunInHiddenMode { get; set; } = true;

        /// <summary>
        /// Creates a shallow copy of the current step.
        /// </summary>
        public BatchStep Clone()
        {
            // All copied members are strings and bools, so the copy shares no mutable state with
            // the original.
            return new BatchStep
            {
                Description = this.Description,
                Executable = this.Executable,
                Arguments = this.Arguments,
                ExecuteSeparately = this.ExecuteSeparately,
                PreScript = this.PreScript,
                ExecScript = this.ExecScript,
                PostScript = this.PostScript,
                RunInHiddenMode = this.RunInHiddenMode
            };
        }
    }
}
