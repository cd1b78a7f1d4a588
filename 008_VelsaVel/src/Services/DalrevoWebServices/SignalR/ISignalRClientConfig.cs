using System;

namespace VelsaVel.Services.DalrevoWebServices.SignalR;

public interface ISignalRClientConfig
{
  Uri HubConnectionUri { get; }

  /// <summary>
  /// Nullable when no company key is configured.
  /// </summary>
  string? DalrevoCompanyKey { get; }

  /// <summary>
  /// Chooses between the ASP.NET Core SignalR client and the other client.
  /// </summary>
  bool UseAspNetCoreSignalRClient { get; }

  /// <summary>
  /// Whether the classic client appends its default path (/signalr) to <see cref="HubConnectionUri"/>.
  /// </summary>
  bool UseDefaultUriPath { get; }
}
