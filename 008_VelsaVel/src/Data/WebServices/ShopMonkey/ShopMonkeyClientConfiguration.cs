/*
 * Turns a query-string-style connection string into a ShopMonkey client configuration holding a
 * base URI, email and password. TryParseConfiguration splits the string into a dictionary, falls
 * back to the production address when no BaseUri key is given, and gathers the name of every bad
 * value so one error message reports them all. The constructor repeats the email and password
 * checks by throwing instead.
 */
using Newtonsoft.Json;
using Sfcd.Utility;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace VelsaVel.Data.WebServices.ShopMonkey
{
    public static class ShopMonkeyUris
    {
        public static Uri ProductionServiceUri { get; } = new Uri("https://api.shopmonkey.cloud");
    }

    public class ShopMonkeyClientConfiguration
    {
        internal const string PRODUCTION_URI = "https://api.shopmonkey.cloud";

        public static bool TryParseConfiguration([NotNullWhen(true)] string? connectionString, [NotNullWhen(true)] out ShopMonkeyClientConfiguration? config, [NotNullWhen(false)] out string? errorMessage)
        {
            if (!WebServiceUtility.TryParseQueryStringToDictionary(connectionString, out var dict))
            {
                config = default;
                errorMessage = $"Connection string is empty or invalid.";
                return false;
            }

            var uriStr = dict.GetValueOrNull("BaseUri");
            if (uriStr == null) uriStr = PRODUCTION_URI;
            var email = dict.GetValueOrNull("Email");
            var password = dict.GetValueOrNull("Password");

            var invalid = new List<string>();

            if (!Uri.TryCreate(uriStr, UriKind.Absolute, out var uri)) invalid.Add(nameof(BaseUri));
            if (!email.IsSet()) invalid.Add(nameof(Email));
            if (!password.IsSet()) invalid.Add(nameof(Password));

            // The null checks repeat what IsSet already caught, so the compiler accepts email and
            // password as non-null in the constructor call below.
            if (invalid.Count > 0 || email == null || password == null)
            {
                config = default;
                // Missing names are joined with the two separators given, so one message lists
                // every problem at once.
                errorMessage = $"The following connection-string values are missing or invalid: {invalid.StringJoin(", ", " and ")}.";
                return false;
            }

            config = new ShopMonkeyClientConfiguration(uri, email, password);
            errorMessage = default;
            return true;
        }

        public ShopMonkeyClientConfiguration(Uri baseUri, string email, string password)
        {
            BaseUri = baseUri;

            // The baseUri argument is stored without any check.
            if (!email.IsSet()) throw new ArgumentNullException(nameof(email));
            Email = email;

            if (!password.IsSet()) throw new ArgumentNullException(nameof(password));
            Password = password;
        }

        public Uri BaseUri { get; }
        public string Email { get; }
        public string Password { get; }
    }
}
