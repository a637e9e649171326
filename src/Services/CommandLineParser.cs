/*
 * Turns an argument array into CommandLineOptions and gathers every problem it finds into an error
 * list instead of stopping at the first one. Each argument must start with a slash. Its value
 * comes either inline after the first '=' or from the next argument, when that one does not start
 * with a slash. Keys match without regard to case. List values are split on commas by ParseList,
 * where a backslash escapes a comma. The options object is returned even when errors exist, so the
 * caller must check the list.
 */
using System.Linq;
using PlantBatch.Models;
using FenroNor.PlantToolResources.Resources;

namespace PlantBatch.Services;

using log4net;
using FenroNor.PlantToolLogger;

/// <summary>
/// Parses CLI arguments for PlantBatch in fail-fast mode.
/// Any invalid/unknown switch yields an error so the caller can display help or exit.
/// </summary>
internal sealed class CommandLineParser
{
    /// <summary>
    /// Options that are allowed at most once. Repeating a single-value key is a user error because the
    /// last occurrence would silently overwrite earlier ones.
    /// </summary>
    private static readonly HashSet<string> AllowedSingleUseKeys = new(StringComparer.OrdinalIgnoreCase)
    {
        "CATEGORIES",
        "DWGS"
    };

    private static ILog Log => LogHelper.Log();

    /// <summary>
    /// Always returns an options object; errors is a new list on each call and is empty only when
    /// every argument was accepted.
    /// </summary>
    public CommandLineOptions Parse(string[] args, out List<string> errors)
    {
        errors = new List<string>();
        var options = new CommandLineOptions();
        // Holds only the single-use keys met so far, to catch repeats.
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        Log.Info($"Parsing command line arguments. Count={args.Length}.");

        for (var i = 0; i < args.Length; i++)
        {
            var arg = args[i];
            // A bare value such as "plant.dwg" that was not taken by a preceding switch is
            // reported, and parsing continues.
            if (!arg.StartsWith("/", StringComparison.Ordinal))
            {
                errors.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, PlantToolsResources.PB_CommandLineErrorUnrecognizedArgumentFormat, arg));
                continue;
            }

            string? inlineValue = null;
            var raw = arg[1..];
            // Only the first '=' splits, so "/CONFIG=a=b" gives key CONFIG and value "a=b".
            var separatorIndex = raw.IndexOf('=');
            string key;
            if (separatorIndex >= 0)
            {
                key = raw[..separatorIndex];
                inlineValue = raw[(separatorIndex + 1)..];
            }
            else
            {
                key = raw;
            }

            // Catches "/" on its own and forms such as "/=x", which leave an empty key.
            if (string.IsNullOrWhiteSpace(key))
            {
                errors.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, PlantToolsResources.PB_CommandLineErrorInvalidArgument, arg));
                continue;
            }

            // Surrounding spaces are trimmed only after the blank check, so "/ DWGS " still
            // matches DWGS.
            key = key.Trim();
            // seen records the key even if its value later turns out to be missing, so a second
            // attempt at the same key is reported as a duplicate.
            if (AllowedSingleUseKeys.Contains(key) && !seen.Add(key))
            {
                errors.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, PlantToolsResources.PB_CommandLineErrorDuplicateKeyProvided, key));
                continue;
            }

            switch (key.ToUpperInvariant())
            {
                case "PLATFORM":
                    // An inline value wins; only without one is the next argument consumed.
                    inlineValue ??= GetNextValue(args, ref i);
                    if (string.IsNullOrWhiteSpace(inlineValue))
                    {
                        errors.Add(PlantToolsResources.PB_CommandLineErrorMissingPlatformValue);
                        // With no value Platform is left unchanged and the loop moves to the next
                        // argument.
                        continue;
                    }
                    // An unrecognized name both adds an error and sets Platform to Unknown.
                    options.Platform = ParsePlatform(TrimQuotes(inlineValue), errors);
                    break;
                case "ACCHUB":
                    // Keys outside the single-use set may repeat; each occurrence reassigns the
                    // option, to null when its value is missing.
                    options.AccHub = RequireValue("/ACCHUB", ref inlineValue, args, ref i, errors);
                    break;
                case "ACCPROJECT":
                    options.AccProject = RequireValue("/ACCPROJECT", ref inlineValue, args, ref i, errors);
                    break;
                case "VAULT":
                    options.Vault = RequireValue("/VAULT", ref inlineValue, args, ref i, errors);
                    break;
                case "PROJECT":
                    options.Project = RequireValue("/PROJECT", ref inlineValue, args, ref i, errors);
                    break;
                case "CONFIG":
                    options.Config = RequireValue("/CONFIG", ref inlineValue, args, ref i, errors);
                    break;
                case "CATEGORIES":
                    inlineValue ??= GetNextValue(args, ref i);
                    if (string.IsNullOrWhiteSpace(inlineValue))
                    {
                        errors.Add(PlantToolsResources.PB_CommandLineErrorMissingCategoriesValue);
                        continue;
                    }
                    foreach (var category in ParseList(TrimQuotes(inlineValue), "/CATEGORIES", errors))
                    {
                        // Items are appended to the Categories collection already on the options
                        // object.
                        options.Categories.Add(category);
                    }
                    break;
                case "DWGS":
                    inlineValue ??= GetNextValue(args, ref i);
                    if (string.IsNullOrWhiteSpace(inlineValue))
                    {
                        errors.Add(PlantToolsResources.PB_CommandLineErrorMissingDwgsValue);
                        continue;
                    }
                    // Dwgs is replaced by the freshly parsed list.
                    options.Dwgs = ParseList(TrimQuotes(inlineValue), "/DWGS", errors);
                    break;
                // Flag switches ignore any inline value, so "/CLOSE=no" still sets
                // CloseAfterExecution; HIDDEN also turns on NoMessages.
                case "HIDDEN":
                    options.Hidden = true;
                    options.NoMessages = true;
                    break;
                case "NOMESSAGES":
                    options.NoMessages = true;
                    break;
                case "CLOSE":
                    options.CloseAfterExecution = true;
                    break;
                case "HELP":
                    options.Help = true;
                    break;
                default:
                    // The message quotes the whole original argument, including any "=value".
                    errors.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, PlantToolsResources.PB_CommandLineErrorUnknownArgument, arg));
                    break;
            }
        }

        if (errors.Any())
        {
            // Every collected error is joined into one log line, separated by " | ".
            Log.Warn($"Command line parsing produced {errors.Count} issue(s): {string.Join(" | ", errors)}");
        }
        else
        {
            Log.Info("Command line parsing completed successfully.");
        }

        return options;
    }

    /// <summary>
    /// Matches the trimmed name in upper case, so " acc " gives Acc; the error message shows the
    /// value as received.
    /// </summary>
    private static PlatformType ParsePlatform(string value, List<string> errors)
    {
        return value.Trim().ToUpperInvariant() switch
        {
            "ACC" => PlatformType.Acc,
            "VAULT" => PlatformType.Vault,
            "NORMAL" => PlatformType.Normal,
            _ => AddAndReturnUnknown(string.Format(System.Globalization.CultureInfo.CurrentCulture, PlantToolsResources.PB_CommandLineErrorInvalidPlatformValue, value), errors)
        };
    }

    private static PlatformType AddAndReturnUnknown(string message, List<string> errors)
    {
        errors.Add(message);
        return PlatformType.Unknown;
    }

    /// <summary>
    /// Takes the value by ref so that a value pulled from the next argument is also stored in the
    /// caller's variable; returns the quote-trimmed text, or null after adding an error that names
    /// the key.
    /// </summary>
    private static string? RequireValue(string key, ref string? value, string[] args, ref int index, List<string> errors)
    {
        value ??= GetNextValue(args, ref index);
        if (string.IsNullOrWhiteSpace(value))
        {
            errors.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, PlantToolsResources.PB_CommandLineErrorMissingValueForKey, key));
            return null;
        }

        return TrimQuotes(value);
    }

    /// <summary>
    /// Advances index only when it consumes the next argument, so the main loop does not read that
    /// value again as a switch; for ["/PROJECT", "p.xml", "/CLOSE"] with index 0 it returns "p.xml"
    /// and index becomes 1.
    /// </summary>
    private static string? GetNextValue(string[] args, ref int index)
    {
        if (index + 1 < args.Length && !args[index + 1].StartsWith("/", StringComparison.Ordinal))
        {
            index++;
            return TrimQuotes(args[index]);
        }

        return null;
    }

    private static string? TrimQuotes(string? value)
    {
        // Null, empty or whitespace input is returned unchanged, not trimmed.
        if (string.IsNullOrWhiteSpace(value)) return value;
        var trimmed = value.Trim();
        // Removes one pair of outer quotes after trimming, so " \"C:\\My Dir\" " becomes C:\My
        // Dir; a lone quote character fails the length check and stays.
        if (trimmed.Length >= 2
            && trimmed.StartsWith("\"", StringComparison.Ordinal)
            && trimmed.EndsWith("\"", StringComparison.Ordinal))
        {
            return trimmed[1..^1];
        }

        return trimmed;
    }

    /// <summary>
    /// Splits on unescaped commas, for example "A, \"B\" ,C\,D" gives A, B and "C,D"; every empty
    /// item adds an error and is left out, and the remaining items are still returned.
    /// </summary>
    private static List<string> ParseList(string value, string key, List<string> errors)
    {
        var results = new List<string>();
        var current = new System.Text.StringBuilder();

        void AddCurrent()
        {
            // Each item is trimmed and has one pair of outer quotes removed before the empty
            // check.
            var item = TrimQuotes(current.ToString().Trim());
            if (string.IsNullOrWhiteSpace(item))
            {
                // The buffer is cleared here too, so the empty piece does not run into the next
                // item.
                errors.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, PlantToolsResources.PB_CommandLineErrorEmptyValueInList, key));
                current.Clear();
                return;
            }

            results.Add(item);
            current.Clear();
        }

        var isEscaped = false;
        foreach (var ch in value)
        {
            if (isEscaped)
            {
                if (ch == ',')
                {
                    current.Append(',');
                }
                else
                {
                    // A backslash before anything but a comma is kept with that character, so a
                    // path like "C:\Dwg" keeps "\D" intact.
                    current.Append('\\').Append(ch);
                }
                isEscaped = false;
                continue;
            }

            if (ch == '\\')
            {
                isEscaped = true;
                continue;
            }

            if (ch == ',')
            {
                AddCurrent();
                continue;
            }

            current.Append(ch);
        }

        // A backslash at the very end has nothing to escape and is kept as a literal.
        if (isEscaped)
        {
            current.Append('\\');
        }

        // The last item is always flushed, so empty input or a trailing comma reports an
        // empty-item error.
        AddCurrent();

        return results;
    }
}
