using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PlantBatch.Services
{
    /// <summary>
    /// Background watchdog thread. Polls a counter file and kills AutoCAD when the counter reaches 0,
    /// or immediately when the counter file reads "kill".
    ///
    ///   The counter is polled every second. Once it is 0 or below, the watchdog waits
    ///   KillDelaySeconds, then force-kills acad.exe. If acad.exe was seen and is gone again, the
    ///   watchdog exits without killing. After the timeout, acad.exe is killed regardless.
    ///
    /// Work directory (absolute, never configurable):
    ///   C:\PT-Batch\           &#x2013; own scratch directory.
    ///
    /// Files:
    ///   counter file (PlantBatchCounter.txt, in the given folder or the work directory) &#x2013; cleared on start.
    ///   &lt;projectFolder&gt;\PlantBatchStatus.txt     &#x2013; tracker file.
    ///
    /// Files written by the watchdog (diagnostic, in its own scratch directory):
    ///   C:\PT-Batch\pt-watchdog.log             &#x2013; one line per logged poll plus a single KILL line
    ///
    /// Diagnostics of the monitoring thread go to pt-watchdog.log, not to the app log.
    /// </summary>
    public sealed class BatchWatchdog : IDisposable
    {
        public const string WorkDirectory      = @"C:\PT-Batch";
        public const string CounterFileName    = "PlantBatchCounter.txt";
        public const string StatusFileName     = "PlantBatchStatus.txt";
        public const string LogFileName        = "pt-watchdog.log";

        private const string ProcessName = "acad";
        private const int PollSeconds = 1;
        private const int TimeoutMinutes = 240;        // 4 hours absolute max

        private int _killDelaySeconds = 10;

        private CancellationTokenSource _cts;
        private Task _monitorTask;
        private string _counterFilePath;

        private static log4net.ILog Log => FenroNor.PlantToolLogger.LogHelper.Log();


        public string CounterFilePath => _counterFilePath
            ?? Path.Combine(WorkDirectory, CounterFileName);
        public string LogFilePath => Path.Combine(WorkDirectory, LogFileName);

        /// <summary>
        /// Start the watchdog thread.
        /// counterFilePath = full path to the counter file; defaults to the work directory.
        /// </summary>
        public void Start(int killDelaySeconds, string counterFilePath = null)
        {
            // Negative delays are clamped to 0, which means kill without waiting.
            _killDelaySeconds = Math.Max(0, killDelaySeconds);
            _counterFilePath = string.IsNullOrWhiteSpace(counterFilePath)
                ? Path.Combine(WorkDirectory, CounterFileName)
                : counterFilePath;
            // Always created because the watch log lives here even when the counter file is
            // elsewhere.
            Directory.CreateDirectory(WorkDirectory);

            // Ensure the counter's folder also exists (it may differ from WorkDirectory).
            string counterDir = Path.GetDirectoryName(_counterFilePath);
            if (!string.IsNullOrEmpty(counterDir)) Directory.CreateDirectory(counterDir);

            // Pre-clear the counter and log files.
            File.WriteAllText(_counterFilePath, string.Empty);
            File.WriteAllText(LogFilePath, string.Empty);

            _cts = new CancellationTokenSource();
            var ct = _cts.Token;
            _monitorTask = Task.Run(() => Monitor(ct), ct);

            Log.Info("Batch watchdog started. Counter file '" + CounterFilePath + "'.");
            WriteWatchLog($"watchdog start; counter={CounterFilePath} kill-delay={_killDelaySeconds}s poll={PollSeconds}s timeout={TimeoutMinutes}min");
        }

        public void Stop()
        {
            // After the first call _cts is null, so repeated Stop or Dispose calls return here.
            if (_cts == null) return;
            try
            {
                _cts.Cancel();
                // Bounded wait. Cancellation wakes any pending WaitOne in Monitor, so the wait
                // normally ends quickly.
                _monitorTask?.Wait(TimeSpan.FromSeconds(5));
            }
            catch (AggregateException) { }
            catch (Exception ex) { Log.Warn("Error stopping batch watchdog: " + ex.Message, ex); }
            finally
            {
                _cts.Dispose();
                _cts = null;
                _monitorTask = null;
            }
        }

        public void Dispose() => Stop();

        // ----------------------------------------------------------------

        private void Monitor(CancellationToken ct)
        {
            // Absolute deadline of 240 minutes from the start of monitoring, whatever the counter
            // says.
            DateTime timeoutAt = DateTime.Now.AddMinutes(TimeoutMinutes);
            bool sawAcad = false;
            int pollNumber = 0;

            while (!ct.IsCancellationRequested && DateTime.Now < timeoutAt)
            {
                // WaitOne returns true on cancellation, which ends monitoring without a kill.
                if (ct.WaitHandle.WaitOne(PollSeconds * 1000)) return;   // cancelled

                pollNumber++;

                // Track acad lifecycle so we don't kill a non-existent process later.
                Process[] procs = Process.GetProcessesByName(ProcessName);
                try
                {
                    if (procs.Length > 0)
                    {
                        // Logs only the first detection; later polls with acad running stay
                        // silent.
                        if (!sawAcad) { sawAcad = true; WriteWatchLog($"poll #{pollNumber} - {ProcessName}.exe detected (PID {procs[0].Id})"); }
                    }
                    else if (sawAcad)
                    {
                        WriteWatchLog($"poll #{pollNumber} - {ProcessName}.exe gone, exiting");
                        return;
                    }
                }
                finally
                {
                    foreach (var p in procs) p.Dispose();
                }

                // Read counter. Missing / empty / non-numeric = keep waiting.
                if (!File.Exists(CounterFilePath)) continue;

                string raw;
                try { raw = File.ReadAllText(CounterFilePath).Trim(); }
                catch (IOException) { continue; }   // locked momentarily

                if (string.IsNullOrWhiteSpace(raw)) continue;

                // Early-kill signal: kill immediately without waiting for the delay.
                if (string.Equals(raw, "kill", StringComparison.OrdinalIgnoreCase))
                {
                    WriteWatchLog($"poll #{pollNumber} - counter='kill', killing immediately");
                    KillAcad("counter='kill'");
                    return;
                }

                if (!int.TryParse(raw, out int counter))
                {
                    // Throttled logging: an unparsable value is logged every 30th poll (about 30 s
                    // at 1 s polls), a numeric counter every 10th.
                    if (pollNumber % 30 == 0) WriteWatchLog($"poll #{pollNumber} - counter unparsable: '{raw}'");
                    continue;
                }
                if (pollNumber % 10 == 0) WriteWatchLog($"poll #{pollNumber} - counter={counter}");

                if (counter <= 0)
                {
                    WriteWatchLog($"poll #{pollNumber} - counter={counter}, waiting {_killDelaySeconds}s before kill");
                    if (_killDelaySeconds > 0)
                    {
                        // Cancellation during the kill delay abandons the kill.
                        if (ct.WaitHandle.WaitOne(_killDelaySeconds * 1000)) return;
                    }
                    KillAcad($"counter={counter}");
                    return;
                }
            }

            // The loop also ends on cancellation; this check kills only when the deadline, not a
            // cancel, ended it.
            if (DateTime.Now >= timeoutAt)
            {
                WriteWatchLog("timeout reached");
                KillAcad($"timeout ({TimeoutMinutes}min)");
            }
        }

        private void KillAcad(string reason)
        {
            WriteWatchLog($"KILL triggered: {reason}");
            Process[] procs = Process.GetProcessesByName(ProcessName);
            if (procs.Length == 0)
            {
                WriteWatchLog("  no acad.exe process found");
                return;
            }
            foreach (var p in procs)
            {
                try
                {
                    int pid = p.Id;
                    p.Kill(true);   // entire process tree
                    WriteWatchLog($"  killed PID {pid}");
                }
                catch (Exception ex)
                {
                    WriteWatchLog($"  FAILED to kill PID {p.Id}: {ex.Message}");
                }
                finally
                {
                    p.Dispose();
                }
            }
        }

        // Diagnostics are intentionally NOT routed through log4net - see class doc.
        private void WriteWatchLog(string msg)
        {
            try
            {
                File.AppendAllText(LogFilePath,
                    $"{DateTime.Now:HH:mm:ss.fff}  {msg}{Environment.NewLine}");
            }
            catch { /* swallow - diagnostics must never break the app */ }
        }
    }
}
