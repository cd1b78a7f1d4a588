using System;

namespace VelsaVel.Services.Welnerex;

/// <summary>
/// Settings for the Welnerex service client.
/// </summary>
public interface IWelnerexWebServiceClientConfiguration
{
  Uri ServiceBaseUri { get; }

  /// <summary>
  /// If log is enabled, the service client's request-handling methods should
  /// log requests and responses, and the SignalR clients should log all
  /// method handler invocations if log is enabled.
  /// </summary>
  bool HttpLogging { get; }
}
