internal partial class ThisAssembly
{
    public partial class Git
    {
        /// <summary>
        /// IsDirty and IsDirtyString carry the same flag, once as a bool and once as text.
        /// </summary>
        public const bool IsDirty = false;
        public const string IsDirtyString = "false";
        public const string RepositoryUrl = "https://localhost";
        public const string Branch = "master";
        /// <summary>
        /// Commit is the first eight characters of Sha.
        /// </summary>
        public const string Commit = "10ede5d3";
        public const string Sha = "10ede5d359e73f6f689c2c3e285df3e1f8f341c4";
        public const string CommitDate = "2026-07-31T12:01:47-04:00";
        /// <summary>
        /// Commits counts the commits since BaseTag.
        /// </summary>
        public const string Commits = "218";
        /// <summary>
        /// Tag joins BaseTag, the Commits count and "g" plus Commit with dashes.
        /// </summary>
        public const string Tag = "release-1.3.1-218-g10ede5d3";
        public const string BaseTag = "release-1.3.1";

        public partial class BaseVersion
        {
            public const string Major = "1";
            public const string Minor = "3";
            public const string Patch = "1";
        }

        public partial class SemVer
        {
            public const string Major = "1";
            public const string Minor = "3";
            /// <summary>
            /// The patch value is the base patch plus Commits: 1 + 218 = 219.
            /// </summary>
            public const string Patch = "219";
            public const string Label = "release";
            /// <summary>
            /// DashLabel is Label with a leading dash.
            /// </summary>
            public const string DashLabel = "-release";
            public const string Source = "Tag";
        }
    }
}
