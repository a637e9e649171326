/*
 * Wraps cloud check-out work for one project behind a readiness flag. If the session was built as
 * not ready, or a call gets an empty list, every operation returns at once, and check-out then
 * reports all the given drawings as usable. Each public method passes the stored app id and
 * project path to CloudCliConsole and handles drawings in list order. Failures are logged and not
 * rethrown, so callers carry on with partial results. CheckoutResult separates drawings this
 * session checked out from ones already held or refused, so each group can be handled differently
 * afterwards.
 */
using FenroNor.DevExpressUtils;
using FenroNor.PlantToolLogger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Windows.Forms;
using FenroNor.PlantToolResources.Resources;
using FenroNor.PlantToolsCommon.Cloud;
using log4net;

namespace PlantBatch.Services;

internal sealed class CloudSession : IAsyncDisposable
{
    private readonly int _appId;
    private readonly string _projectPath;
    private readonly Form _owner;
    /// <summary>
    /// Set only when the console was started for this session; DisposeAsync closes the console only
    /// in that case, so one opened elsewhere keeps running.
    /// </summary>
    private readonly bool _startedConsole;

    private static ILog Log => LogHelper.Log();

    internal CloudSession(int appId, string projectPath, Form owner, bool startedConsole, bool isReady)
    {
        _appId = appId;
        _projectPath = projectPath;
        _owner = owner;
        _startedConsole = startedConsole;
        // Fixed at construction; every operation checks it first and does nothing against the
        // server when it is false.
        IsReady = isReady;
    }

    public bool IsReady { get; }

    public async Task DownloadAsync(List<string> drawings)
    {
        if (!IsReady || drawings.Count == 0)
            return;

        // Only drawings with no local file are requested; for example, of three paths where one
        // already exists on disk, two are passed to the download.
        var toDownload = drawings.Where(d => !File.Exists(d)).ToArray();
        if (toDownload.Length == 0)
            return;

        // The wait form is closed in the finally block, so it also goes away when the download
        // throws.
        WaitFormHelper.ShowWaitForm(_owner, string.Format(PlantToolsResources.DownloadingProgress, PlantToolsResources.Drawings));
        try
        {
            await CloudCliConsole.DownloadFiles(_appId, _projectPath, toDownload, true);
        }
        catch (Exception ex)
        {
            // The error is swallowed, so the caller cannot tell from this method whether the files
            // arrived.
            Log.Error("Failed to download cloud files.", ex);
        }
        finally
        {
            WaitFormHelper.CloseWaitForm();
        }
    }

    /// <summary>
    /// Puts each drawing into exactly one of Usable or Blocked, keeping input order; CheckedOutByPB
    /// lists only the drawings this call checked out itself, a subset of Usable.
    /// </summary>
    public async Task<CheckoutResult> CheckOutAsync(List<string> drawings, IProgress<string>? progress = null)
    {
        var result = new CheckoutResult();
        if (!IsReady || drawings.Count == 0)
        {
            // Not ready or nothing given: every drawing counts as usable and the server is never
            // contacted.
            result.Usable.AddRange(drawings);
            return result;
        }

        for (var i = 0; i < drawings.Count; i++)
        {
            var drawing = drawings[i];
            // Prefixes a 1-based counter, e.g. "(2/5) " for the second of five drawings.
            progress?.Report($"({i + 1}/{drawings.Count}) " + string.Format(PlantToolsResources.IDS_PROGRESS_CHECKOUT_FORMAT_STRING, Path.GetFileName(drawing)));
            try
            {
                // A drawing already checked out by this user is usable but is not added to
                // CheckedOutByPB.
                if (await CloudCliConsole.IsFileCheckedOutByMe(_appId, _projectPath, drawing))
                {
                    result.Usable.Add(drawing);
                    continue;
                }

                // Drawings that cannot be checked out, for example because someone else holds
                // them, are blocked and skipped.
                if (!await CloudCliConsole.AvailableForCheckOut(_appId, _projectPath, drawing))
                {
                    result.Blocked.Add(drawing);
                    continue;
                }

                await CloudCliConsole.CheckOutFile(_appId, _projectPath, drawing);
                result.Usable.Add(drawing);
                result.CheckedOutByPB.Add(drawing);
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to check out drawing: {drawing}", ex);
                // Any failure in the checks or the check-out marks the drawing blocked, so a
                // failed drawing never ends up in Usable.
                result.Blocked.Add(drawing);
            }
        }

        return result;
    }

    public async Task CheckInAsync(List<string> drawings)
    {
        if (!IsReady || drawings.Count == 0)
            return;

        try
        {
            // One call checks in the whole list, so a failure is logged once for the batch rather
            // than per drawing.
            await CloudCliConsole.CheckInFiles(_appId, _projectPath, drawings.ToArray(), false, false);
        }
        catch (Exception ex)
        {
            Log.Error("Failed to check in drawings.", ex);
        }
    }

    public async Task UndoCheckOutAsync(List<string> drawings, IProgress<string>? progress = null)
    {
        if (!IsReady || drawings.Count == 0)
        {
            return;
        }

        for (var i = 0; i < drawings.Count; i++)
        {
            var drawing = drawings[i];
            progress?.Report($"({i + 1}/{drawings.Count}) " + string.Format(PlantToolsResources.PB_BatchProgress_UndoCheckout, Path.GetFileName(drawing)));
            try
            {
                // Acad may have undone the checkout when the sheet set closed. Skip undo for any
                // sheet that is no longer checked out by us so the cloud server isn't asked to
                // undo a checkout that no longer exists.
                if (!await CloudCliConsole.IsFileCheckedOutByMe(_appId, _projectPath, drawing))
                {
                    Log.Info($"Skip undo (acad already undid checkout): {drawing}");
                    continue;
                }
                await CloudCliConsole.UndoCheckOutFile(_appId, _projectPath, drawing, false);
            }
            catch (Exception ex)
            {
                // A failure is logged for that drawing only and the loop goes on with the next
                // one.
                Log.Error($"Failed to undo checkout: {drawing}", ex);
            }
        }
    }

    /// <summary>
    /// Does its work synchronously and returns an already completed ValueTask.
    /// </summary>
    public ValueTask DisposeAsync()
    {
        if (_startedConsole)
        {
            CloudCliConsole.Close(_appId);
        }

        return default;
    }
}

/// <summary>
/// Filled by CheckOutAsync; the lists are get-only and are changed in place.
/// </summary>
internal sealed class CheckoutResult
{
    public List<string> Usable { get; } = new();
    public List<string> CheckedOutByPB { get; } = new();
    public List<string> Blocked { get; } = new();
}
