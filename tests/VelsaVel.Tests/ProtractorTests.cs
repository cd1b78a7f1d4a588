/*
 * Checks that this source's connection test turns down unusable credentials without any server to
 * reach, and that its message names the setting at fault.
 */
using System.Net.Http;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using VelsaVel.Data;
using Xunit;

namespace VelsaVel.Tests
{
    /// <summary>Protractor's host runs nowhere here: a connection test with unusable credentials fails before any request.</summary>
    public sealed class ProtractorTests
    {
        [Fact]
        public async Task ConnectionTestRefusesAMissingOrMalformedKey()
        {
            var factory = new DataSourceFactory(new ServiceCollection().AddHttpClient().BuildServiceProvider().GetRequiredService<IHttpClientFactory>());

            // A random GUID in 32-digit N form serves as a well-formed value. The first call
            // leaves out apiKey, and the second gives a connectionId of 42, which the test expects
            // to be refused.
            DatabaseTestResult noKey = await factory.Create(TargetSystem.Protractor, $"connectionId={Guid.NewGuid():N}").TestDatabaseAsync(CancellationToken.None);
            DatabaseTestResult badId = await factory.Create(TargetSystem.Protractor, $"apiKey={Guid.NewGuid():N}&connectionId=42").TestDatabaseAsync(CancellationToken.None);

            Assert.False(noKey.IsSuccess);
            Assert.Contains("'apiKey' value is missing or invalid", noKey.Message);
            Assert.False(badId.IsSuccess);
            Assert.Contains("'connectionId' value is missing or invalid", badId.Message);
        }
    }
}
