/*
 * Holds build metadata about the Git repository and commit as compile-time constants, grouped into
 * nested classes: repository state, commit identifiers, tag details, the base version from the
 * base tag, and the semantic version.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Dalrevo.Welnerex.Dtos;
using VelsaVel.Data;

internal class ThisAssembly
{
    public class Git
    {
        /// <summary>
        /// IsDirty and IsDirtyString carry the same flag, once as a bool and once as text, so both
        /// must agree.
        /// </summary>
        public const System.Boolean IsDirty = false;
        public const System.String IsDirtyString = "false";
        public const System.String RepositoryUrl = "https://localhost";
        public const System.String Branch = "master";
        public const System.String Commit = "10ede5d3";
        public const System.String Sha = "10ede5d359e73f6f689c2c3e285df3e1f8f341c4";
        public const System.String CommitDate = "2026-07-31T12:01:47-04:00";
        public const System.String Commits = "218";
        public const System.String Tag = "release-1.3.1-218-g10ede5d3";
        public const System.String BaseTag = "release-1.3.1";
        public class BaseVersion
        {
            public const System.String Major = "1";
            public const System.String Minor = "3";
            public const System.String Patch = "1";
        }

        /// <summary>
        /// Major and Minor match BaseVersion but Patch differs from it. DashLabel is Label with a
        /// leading dash, so it can be appended directly after a version number.
        /// </summary>
        public class SemVer
        {
            public const System.String Major = "1";
            public const System.String Minor = "3";
            public const System.String Patch = "219";
            public const System.String Label = "release";
            public const System.String DashLabel = "-release";
            public const System.String Source = "Tag";
        }
    }
}
