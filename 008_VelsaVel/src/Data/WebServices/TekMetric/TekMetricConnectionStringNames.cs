namespace VelsaVel.Data.WebServices.TekMetric;

/// <summary>
/// Connection string keys for this service. All spellings below are accepted aliases, so removing
/// one breaks connection strings that already use it.
/// </summary>
public static class TekMetricConnectionStringNames
{
  public const string ClientId = "clientId";
  public const string ClientSecret = "clientSecret";
  public const string Endpoint = "endpoint";

  // These are the old ones that need to be kept working.
  public const string ClientId2 = "client_id";
  public const string ClientSecret2 = "client_secret";

  // These are the ones that those customers we handed connection strings to started using.
  public const string ClientId3 = "client-id";
  public const string ClientSecret3 = "client-secret";
  /// <summary>
  /// A bare "secret" key is another accepted alias for the client secret.
  /// </summary>
  public const string ClientSecret4 = "secret";
}
