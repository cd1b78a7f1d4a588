#pragma warning disable 1591

namespace VelsaVel
{
    /// <summary>
    /// Build-time constants describing the source control state the assembly was built from; every
    /// member is a compile-time constant.
    /// </summary>
    internal class ThisAssembly
    {
        public ThisAssembly()
        {
        }
        /// <summary>
        /// Provides access to Git related build properties.
        /// </summary>
        public class Git
        {
            /// <summary>
            /// Whether the current commit is dirty, or pristine.
            /// </summary>
            public const bool IsDirty = false;
            /// <summary>
            /// String form of IsDirty, for contexts that need the text rather than the bool.
            /// </summary>
            public const string IsDirtyString = "false";
            /// <summary>
            /// SCM URI.
            /// </summary>
            public const string RepositoryUrl = "https://localhost";
            /// <summary>
            /// SCM branch.
            /// </summary>
            public const string Branch = "master";
            /// <summary>
            /// Git commit.
            /// </summary>
            public const string Commit = "10ede5d3";
            /// <summary>
            /// Git sha.
            /// </summary>
            public const string Sha = "10ede5d359e73f6f689c2c3e285df3e1f8f341c4";
            /// <summary>
            /// Git commit date.
            /// </summary>
            public const string CommitDate = "2026-07-31T12:01:47-04:00";
            /// <summary>
            /// Number of current commits.
            /// </summary>
            public const string Commits = "218";
            /// <summary>
            /// Git tag.
            /// </summary>
            public const string Tag = "release-1.3.1-218-g10ede5d3";
            /// <summary>
            /// Most recent git tag in the commit history.
            /// </summary>
            public const string BaseTag = "release-1.3.1";

            public Git()
            {
            }
            /// <summary>
            /// Provides access to base version related Git properties.
            /// </summary>
            public class BaseVersion
            {
                /// <summary>
                /// BaseVersion holds the numbers parsed from BaseTag, as strings.
                /// </summary>
                public const string Major = "1";
                public const string Minor = "3";
                public const string Patch = "1";

                public BaseVersion()
                {
                }
            }
            /// <summary>
            /// Provides access to semantic version related Git properties.
            /// </summary>
            public class SemVer
            {
                public const string Major = "1";
                public const string Minor = "3";
                /// <summary>
                /// Patch here is the base patch plus the commit count since BaseTag: 1 + 218 = 219.
                /// </summary>
                public const string Patch = "219";
                public const string Label = "release";
                public const string DashLabel = "-release";
                /// <summary>
                /// Tag means the version was derived from the most recent tag rather than a branch
                /// or a file.
                /// </summary>
                public const string Source = "Tag";
                public SemVer()
                {
                }
            }
        }
    }
}
