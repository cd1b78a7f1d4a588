using VelsaVel.Services.DalrevoWebServices.SignalR;
using System;

namespace VelsaVel.Services.DalrevoWebServices;

public interface IDalrevoWebServiceConfiguration
{
  /// <summary>
  /// The base service URI. For example: "http://localhost:9876/index.html".
  /// </summary>
  Uri ServiceBaseUri { get; }

  /// <summary>
  /// If log is enabled, the service client's request-handling methods should
  /// log requests and responses, and the SignalR clients should log all
  /// method handler invocations if log is enabled.
  /// </summary>
  bool TrafficLogEnabled { get; }

  /// <summary>
  /// Builds the SignalR settings from this configuration.
  /// </summary>
  ISignalRClientConfig CreateSignalRClientConfiguration();
}
