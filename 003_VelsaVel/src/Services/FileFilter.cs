namespace VelsaVel.Services;

/// <summary>
/// One entry of a file dialog's type list: a name and the extensions it shows, e.g. "Settings (*.ini)|*.ini".
/// </summary>
public sealed class FileFilter
{
    public FileFilter(string name, params string[] extensions)
    {
        Name = name ?? throw new ArgumentNullException(nameof(name));
        if (extensions is null || extensions.Length == 0) throw new ArgumentException("At least one extension is needed.", nameof(extensions));
        Patterns = string.Join(";", extensions.Select(e => "*." + e.TrimStart('*', '.')));
    }

    public string Name { get; }

    /// <summary>The extensions as patterns, e.g. "*.mdb;*.accdb".</summary>
    public string Patterns { get; }

    public override string ToString() => Name + " (" + Patterns + ")|" + Patterns;
}
