namespace VelsaVel.Services;

/// <summary>
/// A file dialog's type list, in the dialog's Filter syntax; "All files" comes last.
/// </summary>
public sealed class FileFilters
{
    private FileFilters(IReadOnlyList<FileFilter> filters)
    {
        Filters = filters;
    }

    public IReadOnlyList<FileFilter> Filters { get; }

    public static FileFilters Create(params FileFilter[] filters)
    {
        if (filters is null) throw new ArgumentNullException(nameof(filters));
        return new FileFilters(filters.Concat(new[] { new FileFilter("All files", "*") }).ToList());
    }

    /// <summary>The value for a Win32 file dialog's Filter property.</summary>
    public override string ToString() => string.Join("|", Filters);
}
