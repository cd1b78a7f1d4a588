/*
 * Checks that the factory validates this source's settings when it creates the source, throwing a
 * UserReadableException that names the bad setting, with no server needed.
 */
using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;
using VelsaVel.Data;
using Xunit;

namespace VelsaVel.Tests
{
    /// <summary>ShopWare's host runs nowhere here: its connection settings are checked when the factory creates the source.</summary>
    public sealed class ShopWareTests
    {
        private static IDataSource Create(string connectionString)
            => new DataSourceFactory(new ServiceCollection().AddHttpClient().BuildServiceProvider().GetRequiredService<IHttpClientFactory>())
                .Create(TargetSystem.ShopWare, connectionString);

        [Fact]
        public void SettingsAreCheckedWhenTheFactoryCreatesTheSource()
        {
            // A complete, valid settings string builds a source of the matching system.
            Assert.Equal(TargetSystem.ShopWare, Create("partnerId=p1&secret=s1&sandbox=true&tenantId=4").TargetSystem);

            // A missing secret, a sandbox value other than a boolean, and a non-numeric tenantId
            // each fail with a message that names the setting.
            Assert.Contains("'partnerId' and 'secret'", Assert.Throws<UserReadableException>(() => Create("partnerId=p1&sandbox=true")).Message);
            Assert.Contains("'sandbox'", Assert.Throws<UserReadableException>(() => Create("partnerId=p1&secret=s1&sandbox=maybe")).Message);
            Assert.Contains("'tenantId'", Assert.Throws<UserReadableException>(() => Create("partnerId=p1&secret=s1&tenantId=four")).Message);
        }
    }
}
