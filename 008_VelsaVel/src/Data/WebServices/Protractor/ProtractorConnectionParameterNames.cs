/*
 * Holds the string keys that name Protractor connection parameters, so every use shares one
 * spelling.
 */
namespace VelsaVel.Data.WebServices.Protractor;

/// <summary>Names of the Protractor connection parameters.</summary>
public static class ProtractorConnectionParameterNames
{
    public const string ApiKey = "apiKey";
    public const string ConnectionId = "connectionId";
    public const string Authentication = "authentication";
}
