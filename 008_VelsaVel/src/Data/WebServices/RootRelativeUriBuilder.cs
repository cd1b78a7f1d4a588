using System;
using System.Collections.Generic;
using System.Linq;

namespace VelsaVel.Data.WebServices;

/// <summary>
/// Builds a relative URL (a path with no leading slash, plus a query string) to be resolved against an API's
/// base address, e.g. "api/v1/tenants/3/vehicles?page=1&amp;per_page=50".
/// </summary>
public sealed class RootRelativeUriBuilder
{
    private readonly string path;
    private readonly List<KeyValuePair<string, string>> query = new();

    public RootRelativeUriBuilder(string rootRelativePath)
    {
        if (rootRelativePath is null) throw new ArgumentNullException(nameof(rootRelativePath));
        this.path = rootRelativePath.TrimStart('/');
    }

    /// <summary>Adds a query parameter; with <paramref name="replaceExistingOccurences"/> any earlier values of the same name are removed first.</summary>
    public RootRelativeUriBuilder AddQueryParameter(string name, string value, bool replaceExistingOccurences = false)
    {
        if (string.IsNullOrEmpty(name)) throw new ArgumentException("A query parameter name is required.", nameof(name));
        if (replaceExistingOccurences) this.query.RemoveAll(p => p.Key == name);
        this.query.Add(new KeyValuePair<string, string>(name, value ?? string.Empty));
        return this;
    }

    public override string ToString()
        => this.query.Count == 0
            ? this.path
            : this.path + "?" + string.Join("&", this.query.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
}
