/// <summary>
/// Build-time version constants. Every value is a compile-time const, so code in other assemblies
/// that references one keeps the value it was built with until that assembly is rebuilt.
/// </summary>
internal class ThisAssembly {
  /// <summary>Provides access to Git-related information for this source code.</summary>
  public class Git {
    /// <summary>Indicates whether <see cref="IsDirtyString"/> is true.</summary>
    public const bool IsDirty = false;
    /// <summary>Indicates if the repository has uncommitted changes.</summary>
    public const string IsDirtyString = "false";
    /// <summary>The repository origin url at the time of building.</summary>
    public const string RepositoryUrl = "https://localhost";
    /// <summary>The branch at the time of build.</summary>
    public const string Branch = "master";
    /// <summary>The commit at the time of build.</summary>
    public const string Commit = "10ede5d3";
    /// <summary>The full sha at the time of build.</summary>
    public const string Sha = "10ede5d359e73f6f689c2c3e285df3e1f8f341c4";
    /// <summary>The date of the commit at the time of build.</summary>
    public const string CommitDate = "2026-07-31T12:01:47-04:00";
    /// <summary>The number of commits to this point.</summary>
    public const string Commits = "218";
    /// <summary>The complete git version information.</summary>
    public const string Tag = "release-1.3.1-218-g10ede5d3";
    /// <summary>The base tag from which the git version information was computed.</summary>
    public const string BaseTag = "release-1.3.1";

    /// <summary>Computes a partial version from the git tag.</summary>
    public class BaseVersion {
      /// <summary>SemVer major version.</summary>
      public const string Major = "1";
      /// <summary>SemVer minor version.</summary>
      public const string Minor = "3";
      /// <summary>SemVer patch version.</summary>
      public const string Patch = "1";
    }

    /// <summary>Computes a semantic version information from the git tag.</summary>
    public class SemVer {
      /// <summary>SemVer major version.</summary>
      public const string Major = "1";
      /// <summary>SemVer minor version.</summary>
      public const string Minor = "3";
      /// <summary>SemVer patch version.</summary>
      public const string Patch = "219";
      /// <summary>SemVer label. Same as -<see cref="DashLabel"/> but without the dash character.</summary>
      public const string Label = "release";
      /// <summary>SemVer dash label. Same as <see cref="Label"/> but with the dash character as a prefix.</summary>
      public const string DashLabel = "-release";
      /// <summary>Indicates how version information was computed.</summary>
      public const string Source = "Tag";
    }
  }
}
