using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Automation;

namespace PlantBatch.Services;

/// <summary>
/// Auto-dismisses Vault's "Undo Checkout" and "Check In" modals and the
/// "File is not checked out" popup that appear in acad.exe instances started
/// during the batch.
///
/// A snapshot of pre-existing acad.exe instances is taken at Enable() time so
/// user-owned sessions are never touched. Each dialog window is handled once.
/// </summary>
public sealed class VaultDialogDismisser : IDisposable
{
    /// <summary>
    /// The name is given without ".exe", as Process.GetProcessesByName expects.
    /// </summary>
    private const string ProcessName = "acad";

    private static readonly string[] DialogTitles =
    {
        // English and German dialog titles.
        "Undo Check Out",
        "Undo Checkout",
        "Auschecken rückgängig",
        "Check In",
        "Einchecken"
    };

    /// <summary>
    /// These are matched as name prefixes, so a label with extra trailing text still matches.
    /// </summary>
    private static readonly string[] TargetOptionTexts =
    {
        // Stored without the keyboard-accelerator "&"; matched by name prefix.
        "Undo Checkout and Close Drawing Without Saving",
        "Auschecken rückgängig und Zeichnung ohne zu speichern schließen"
    };

    private static readonly string[] ErrorPopupMarkers =
    {
        // English and German fragments of Vault's "file is not checked out" popup.
        "File is not checked out",
        "Datei ist nicht ausgecheckt"
    };

    private static readonly string[] CheckInPromptMarkers =
    {
        // Vault's "Check In ..." modal when the drawing was checked out by the
        // current user. These accompany the "Check In" dialog title.
        "is checked out to you",
        "ist von Ihnen ausgecheckt"
    };

    // Literal "No" labels as Vault/.NET echo them; "&"-prefixed variants are
    // the same buttons with the keyboard accelerator (AutomationElement.Name
    // strips "&" in practice but include both for safety).
    private static readonly string[] NoButtonNames =
    {
        "No",
        "&No",
        "Nein",
        "&Nein"
    };

    /// <summary>
    /// This is replaced on every Enable. Only acad instances that start after that call are acted
    /// on.
    /// </summary>
    private HashSet<int> _preExistingAcadPids = new();
    /// <summary>
    /// Access is locked in the event handler, because UI Automation raises events on its own
    /// threads, possibly several at once.
    /// </summary>
    private readonly HashSet<IntPtr> _handledWindows = new();

    private AutomationEventHandler? _handler;
    private bool _enabled;

    private static log4net.ILog Log => FenroNor.PlantToolLogger.LogHelper.Log();

    public void Enable()
    {
        if (_enabled)
        {
            return;
        }

        // Any acad.exe running at this moment is excluded for the whole enabled period.
        _preExistingAcadPids = new HashSet<int>(
            Process.GetProcessesByName(ProcessName).Select(p => p.Id));
        _handledWindows.Clear();

        _handler = OnWindowOpened;
        try
        {
            // Registered on the desktop root with a subtree scope, so every window opened by any
            // process raises the event. Filtering happens in OnWindowOpened.
            Automation.AddAutomationEventHandler(
                WindowPattern.WindowOpenedEvent,
                AutomationElement.RootElement,
                TreeScope.Children | TreeScope.Subtree,
                _handler);
            // This is set only after registration succeeds. If Enable fails it can be called
            // again, and Disable does nothing.
            _enabled = true;
            Log.Info($"VaultDialogDismisser enabled. Pre-existing {ProcessName}.exe PIDs: [{string.Join(",", _preExistingAcadPids)}]");
        }
        catch (Exception ex)
        {
            // Registration failure is logged, not thrown, so the batch runs on without
            // auto-dismissal.
            Log.Warn("Could not install VaultDialogDismisser automation handler: " + ex.Message, ex);
            _handler = null;
        }
    }

    public void Disable()
    {
        if (!_enabled || _handler is null)
        {
            return;
        }

        try
        {
            Automation.RemoveAutomationEventHandler(
                WindowPattern.WindowOpenedEvent,
                AutomationElement.RootElement,
                _handler);
        }
        catch (Exception ex)
        {
            Log.Warn("Error removing VaultDialogDismisser handler: " + ex.Message, ex);
        }
        finally
        {
            // State is reset even if removal throws, so a later Enable registers a fresh handler.
            _handler = null;
            _enabled = false;
            _handledWindows.Clear();
            Log.Info("VaultDialogDismisser disabled.");
        }
    }

    public void Dispose() => Disable();

    private void OnWindowOpened(object sender, AutomationEventArgs e)
    {
        // Any exception in this handler is caught and logged. Nothing propagates back into the UI
        // Automation event thread.
        if (sender is not AutomationElement element)
        {
            return;
        }

        try
        {
            string title;
            int pid;
            IntPtr hwnd;
            try
            {
                title = element.Current.Name ?? string.Empty;
                pid = element.Current.ProcessId;
                hwnd = new IntPtr(element.Current.NativeWindowHandle);
            }
            catch (ElementNotAvailableException)
            {
                return; // Window closed before we could read its props.
            }

            // The title must equal one of the known titles exactly, ignoring case. A title with
            // any extra text is ignored.
            if (!DialogTitles.Any(t => string.Equals(t, title, StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }

            // Confirm the new window really belongs to a fresh acad.exe instance
            // (i.e. our batch, not a foreground human session that was already
            // open when the batch started).
            string procName;
            // The process may already have exited. Any failure to look it up drops the event.
            try { using var p = Process.GetProcessById(pid); procName = p.ProcessName; }
            catch { return; }

            if (!string.Equals(procName, ProcessName, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (_preExistingAcadPids.Contains(pid))
            {
                return;
            }

            lock (_handledWindows)
            {
                // A window handle is acted on at most once, even if UI Automation reports it more
                // than once.
                if (!_handledWindows.Add(hwnd))
                {
                    return; // Already handled this window instance.
                }
            }

            Log.Info($"VaultDialogDismisser: matched '{title}' in {ProcessName}.exe PID {pid}; invoking first option.");
            InvokeFirstOption(element, title);
        }
        catch (Exception ex)
        {
            Log.Warn("VaultDialogDismisser.OnWindowOpened: " + ex.Message, ex);
        }
    }

    private static void InvokeFirstOption(AutomationElement dialog, string dialogTitle)
    {
        // Check In prompts are detected via the "is checked out to you" line;
        // for those the "No" button is clicked.
        if (LooksLikeCheckInPrompt(dialog))
        {
            if (TryClickNamedButton(dialog, NoButtonNames, dialogTitle))
            {
                return;
            }
            DumpDescendantsForDiagnostics(dialog, dialogTitle);
            Log.Warn($"VaultDialogDismisser: detected Check In prompt '{dialogTitle}' but couldn't click No.");
            return;
        }

        // The "File is not checked out" popup is confirmed with its button.
        if (LooksLikeCheckoutErrorPopup(dialog))
        {
            // Here the first button in tree order is clicked, whatever its label.
            if (TryClickOkButton(dialog, dialogTitle))
            {
                return;
            }
            DumpDescendantsForDiagnostics(dialog, dialogTitle);
            Log.Warn($"VaultDialogDismisser: detected error popup '{dialogTitle}' but couldn't click OK.");
            return;
        }

        // English is tried before German. The first option that can be invoked or selected ends
        // the search.
        foreach (var text in TargetOptionTexts)
        {
            var target = FindDescendantByNamePrefix(dialog, text);
            if (target is null)
            {
                continue;
            }

            if (TryInvokeOrSelect(target, SafeName(target), dialogTitle))
            {
                return;
            }
        }

        // A diagnostic dump is written whenever nothing could be acted on, so the dialog's actual
        // structure appears in the log.
        DumpDescendantsForDiagnostics(dialog, dialogTitle);
        Log.Warn($"VaultDialogDismisser: dialog '{dialogTitle}' matched but target option not found.");
    }

    private static bool LooksLikeCheckInPrompt(AutomationElement dialog)
        => ContainsMarkerText(dialog, CheckInPromptMarkers);

    private static bool TryClickNamedButton(AutomationElement dialog, string[] buttonNames, string dialogTitle)
    {
        // Buttons are searched among all descendants of the dialog by name prefix; other
        // elements, such as a label starting with "No", are passed over.
        foreach (var name in buttonNames)
        {
            var match = FindDescendantByNamePrefix(dialog, name, new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.Button));
            if (match is not null && TryInvokeOrSelect(match, name, dialogTitle))
            {
                return true;
            }
        }
        return false;
    }

    private static bool ContainsMarkerText(AutomationElement dialog, string[] markers)
    {
        try
        {
            var all = dialog.FindAll(TreeScope.Descendants, System.Windows.Automation.Condition.TrueCondition);
            foreach (AutomationElement child in all)
            {
                var name = SafeName(child);
                if (string.IsNullOrEmpty(name)) continue;
                foreach (var marker in markers)
                {
                    // This is a case-insensitive substring match on any descendant's name, not
                    // only on static text.
                    if (name.IndexOf(marker, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        return true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // A failed scan counts as "no marker found", so the caller moves on to the next kind
            // of dialog.
            Log.Warn($"VaultDialogDismisser: marker scan failed: {ex.Message}");
        }
        return false;
    }

    private static bool LooksLikeCheckoutErrorPopup(AutomationElement dialog)
        => ContainsMarkerText(dialog, ErrorPopupMarkers);

    private static bool TryClickOkButton(AutomationElement dialog, string dialogTitle)
    {
        try
        {
            var okButton = dialog.FindFirst(
                TreeScope.Descendants,
                new PropertyCondition(
                    AutomationElement.ControlTypeProperty,
                    ControlType.Button));
            if (okButton is null)
            {
                return false;
            }
            return TryInvokeOrSelect(okButton, SafeName(okButton), dialogTitle);
        }
        catch (Exception ex)
        {
            Log.Warn($"VaultDialogDismisser: TryClickOkButton failed: {ex.Message}");
            return false;
        }
    }

    /// <summary>
    /// Vault's Undo Check Out dialog renders its options as WinForms
    /// RadioButtons without Invoke support; SelectionItemPattern.Select is the
    /// right way to click "Undo Checkout and Close Drawing Without Saving".
    /// </summary>
    private static bool TryInvokeOrSelect(AutomationElement target, string label, string dialogTitle)
    {
        try
        {
            // Invoke is tried first. SelectionItem covers radio-button options that expose no
            // Invoke.
            if (target.TryGetCurrentPattern(InvokePattern.Pattern, out var invokeObj)
                && invokeObj is InvokePattern invokePattern)
            {
                invokePattern.Invoke();
                Log.Info($"VaultDialogDismisser: invoked '{label}' in dialog '{dialogTitle}'.");
                return true;
            }

            if (target.TryGetCurrentPattern(SelectionItemPattern.Pattern, out var selectObj)
                && selectObj is SelectionItemPattern selectPattern)
            {
                selectPattern.Select();
                Log.Info($"VaultDialogDismisser: selected '{label}' in dialog '{dialogTitle}'.");
                return true;
            }

            Log.Warn($"VaultDialogDismisser: element '{label}' supports neither Invoke nor SelectionItem.");
        }
        catch (Exception ex)
        {
            Log.Warn($"VaultDialogDismisser: invoke '{label}' failed: {ex.Message}", ex);
        }

        return false;
    }

    /// <summary>
    /// Descendant search whose Name begins with the supplied prefix
    /// (case-insensitive). Vault/.NET UIA echoes RadioButton names with the
    /// keyboard-accelerator "&" stripped, so we match by prefix rather than
    /// strict equality to be resilient to that quirk. A condition, when given, limits the
    /// search to the descendants that meet it.
    /// </summary>
    private static AutomationElement? FindDescendantByNamePrefix(AutomationElement root, string prefix, System.Windows.Automation.Condition? condition = null)
    {
        try
        {
            // All descendants are scanned, not only direct children.
            var all = root.FindAll(TreeScope.Descendants, condition ?? System.Windows.Automation.Condition.TrueCondition);
            foreach (AutomationElement child in all)
            {
                var name = SafeName(child);
                // The first descendant in tree order whose name starts with the prefix is
                // returned. Elements with empty names are never matched.
                if (!string.IsNullOrEmpty(name) &&
                    name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    return child;
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn($"VaultDialogDismisser: prefix scan failed: {ex.Message}");
        }

        return null;
    }

    private static void DumpDescendantsForDiagnostics(AutomationElement dialog, string dialogTitle)
    {
        try
        {
            var all = dialog.FindAll(TreeScope.Descendants, System.Windows.Automation.Condition.TrueCondition);
            Log.Info($"VaultDialogDismisser: DUMP descendants of '{dialogTitle}' ({all.Count} elements):");
            int n = 0;
            foreach (AutomationElement d in all)
            {
                var name = SafeName(d);
                var ct = SafeControlTypeName(d);
                Log.Info($"  [{n}] ControlType={ct} Name='{name}'");
                n++;
                // At most 51 entries (indices 0 to 50) are logged, then the total count.
                if (n > 50)
                {
                    Log.Info($"  (truncated at 50; total={all.Count})");
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn($"VaultDialogDismisser: dump failed: {ex.Message}");
        }
    }

    /// <summary>
    /// Any failure to read the name, such as an element that has already closed, yields an empty
    /// string. Callers then skip that element.
    /// </summary>
    private static string SafeName(AutomationElement el)
    {
        try
        {
            var info = el.Current;
            return info.Name ?? string.Empty;
        }
        catch
        {
            return string.Empty;
        }
    }

    private static string SafeControlTypeName(AutomationElement el)
    {
        try
        {
            var info = el.Current;
            return info.ControlType?.ProgrammaticName ?? string.Empty;
        }
        catch
        {
            return string.Empty;
        }
    }
}
