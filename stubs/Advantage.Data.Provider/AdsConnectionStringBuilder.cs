// Stand-in for Advantage.Data.Provider.AdsConnectionStringBuilder (Advantage .NET Data Provider): builds and
// parses Advantage connection strings. Each property has a long name (the builder's property) and a short
// name (the keyword written in the string); either is accepted as a key, and the short one is stored.
using System.Data.Common;

namespace Advantage.Data.Provider
{
    public sealed class AdsConnectionStringBuilder : DbConnectionStringBuilder
    {
        private static readonly Dictionary<string, string> shortNamesByLongName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["DataSource"] = "Data Source",
            ["UserId"] = "User ID",
            ["Password"] = "Password",
            ["ServerType"] = "ServerType",
            ["TableType"] = "TableType",
            ["CharType"] = "CharType",
            ["LockMode"] = "LockMode",
            ["SecurityMode"] = "SecurityMode",
            ["TrimTrailingSpaces"] = "TrimTrailingSpaces",
            ["ShowDeleted"] = "ShowDeleted",
            ["ReadOnly"] = "ReadOnly",
            ["Shared"] = "Shared",
            ["Pooling"] = "Pooling",
            ["ConnectionTimeout"] = "Connection Timeout",
            ["DDPassword"] = "DDPassword",
            ["EncryptionPassword"] = "EncryptionPassword",
        };

        // Both names of each property, each mapped to its short name.
        private static readonly Dictionary<string, string> keywords = CreateKeywords();

        public static IEnumerable<string> AllLongPropertyNames => shortNamesByLongName.Keys;

        /// <summary>The keyword that stands in the connection string for a long or short property name.</summary>
        /// <exception cref="ArgumentException">The name is no Advantage connection-string property.</exception>
        public static string GetPropertyShortName(string propertyName)
        {
            if (propertyName is not null && keywords.TryGetValue(propertyName.Trim(), out string? shortName))
            {
                return shortName;
            }

            throw new ArgumentException("Keyword not supported: '" + propertyName + "'.", nameof(propertyName));
        }

        public override object this[string keyword]
        {
            get => base[GetPropertyShortName(keyword)];
            set => base[GetPropertyShortName(keyword)] = value;
        }

        public string? DataSource { get => this.Get("Data Source"); set => this["Data Source"] = value!; }

        public string? UserId { get => this.Get("User ID"); set => this["User ID"] = value!; }

        public string? Password { get => this.Get("Password"); set => this["Password"] = value!; }

        public string? ServerType { get => this.Get("ServerType"); set => this["ServerType"] = value!; }

        public string? TableType { get => this.Get("TableType"); set => this["TableType"] = value!; }

        public string? DDPassword { get => this.Get("DDPassword"); set => this["DDPassword"] = value!; }

        public string? EncryptionPassword { get => this.Get("EncryptionPassword"); set => this["EncryptionPassword"] = value!; }

        /// <summary>The properties the connection string sets, by short name.</summary>
        public IEnumerable<KeyValuePair<string, object>> GetPropertiesInUse()
        {
            foreach (string key in this.Keys)
            {
                yield return new KeyValuePair<string, object>(key, base[key]);
            }
        }

        private static Dictionary<string, string> CreateKeywords()
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, string> names in shortNamesByLongName)
            {
                result[names.Key] = names.Value;
                result[names.Value] = names.Value;
            }

            return result;
        }

        private string? Get(string shortName) => this.TryGetValue(shortName, out object? value) ? Convert.ToString(value) : null;
    }
}
