/*
 * Remembers which repair order keys were created and when, in a dictionary and in an append-only
 * text file. LoadAsync replaces the dictionary with the file's contents, AddAsync records a key in
 * both, and TruncateAsync drops entries older than a cut-off and rewrites the whole file from
 * memory. One semaphore serialises these three so their file access never overlaps; IsCreated
 * reads only the dictionary.
 */
using System.Globalization;
using System.IO;
using System.Threading;

using VelsaVel.Services.RepairOrderTracking;

namespace VelsaVel.Services;

/// <summary>
/// <see cref="ICreatedLogService"/> kept in a text file in the user's local application data: one
/// line per repair order, "UTC time (round-trip format) TAB primary key".
/// </summary>
public sealed class FileCreatedLogService : ICreatedLogService
{
    private readonly string filePath;
    /// <summary>
    /// Ordinal comparison: keys match only when identical, case included.
    /// </summary>
    private readonly Dictionary<string, DateTime> created = new(StringComparer.Ordinal);
    private readonly SemaphoreSlim fileLock = new(1, 1);

    public FileCreatedLogService()
        : this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VelsaVel", "CreatedLog.txt"))
    {
    }

    public FileCreatedLogService(string filePath)
    {
        this.filePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
    }

    public async Task LoadAsync()
    {
        await fileLock.WaitAsync().ConfigureAwait(false);
        try
        {
            created.Clear();
            if (!File.Exists(filePath)) return;

            using var reader = new StreamReader(filePath);
            string? line;
            while ((line = await reader.ReadLineAsync().ConfigureAwait(false)) != null)
            {
                // A line with no tab, a tab at index 0 or an unparsable time is skipped; a key
                // seen twice keeps the time from its later line, which overwrites the earlier one.
                int tab = line.IndexOf('\t');
                if (tab > 0 && DateTime.TryParse(line.Substring(0, tab), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime when))
                {
                    created[line.Substring(tab + 1)] = when;
                }
            }
        }
        finally
        {
            fileLock.Release();
        }
    }

    public async Task AddAsync(string primaryKey)
    {
        if (primaryKey is null) throw new ArgumentNullException(nameof(primaryKey));

        await fileLock.WaitAsync().ConfigureAwait(false);
        try
        {
            DateTime now = DateTime.UtcNow;
            // Overwriting keeps one entry per key in memory while the file gains another line; on
            // the next load the last such line wins.
            created[primaryKey] = now;
            _ = Directory.CreateDirectory(Path.GetDirectoryName(filePath)!);
            using var writer = new StreamWriter(filePath, append: true);
            await writer.WriteLineAsync(FormatLine(primaryKey, now)).ConfigureAwait(false);
        }
        finally
        {
            fileLock.Release();
        }
    }

    public bool IsCreated(string primaryKey) => primaryKey != null && created.ContainsKey(primaryKey);

    public async Task<int> TruncateAsync(DateTime truncateRecordsBeforeThis)
    {
        // Converted to UTC because stored times are UTC; ToUniversalTime treats a Local or
        // Unspecified input as local time.
        DateTime before = truncateRecordsBeforeThis.ToUniversalTime();
        await fileLock.WaitAsync().ConfigureAwait(false);
        try
        {
            List<string> old = created.Where(kv => kv.Value < before).Select(kv => kv.Key).ToList();
            foreach (string key in old) created.Remove(key);

            _ = Directory.CreateDirectory(Path.GetDirectoryName(filePath)!);
            // append: false empties the file first, so duplicate lines left by AddAsync collapse
            // to one per key.
            using var writer = new StreamWriter(filePath, append: false);
            foreach (var kv in created)
            {
                await writer.WriteLineAsync(FormatLine(kv.Key, kv.Value)).ConfigureAwait(false);
            }
            return old.Count;
        }
        finally
        {
            fileLock.Release();
        }
    }

    private static string FormatLine(string primaryKey, DateTime utc)
        => utc.ToString("o", CultureInfo.InvariantCulture) + "\t" + primaryKey;
}
