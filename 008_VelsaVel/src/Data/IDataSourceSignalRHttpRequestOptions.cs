/*
 * Lets a data source adjust SignalR HTTP requests: cookies go into a caller-supplied
 * CookieContainer and default headers come back as name/value pairs, both built from the
 * EffectiveConfig and ISignalRClientConfig passed in.
 */
using System.Collections.Generic;
using System.Net;
using VelsaVel.Config;
using VelsaVel.Services.DalrevoWebServices.SignalR;

namespace VelsaVel.Data;

/// <summary>Data source specific options for SignalR HTTP requests.</summary>
public interface IDataSourceSignalRHttpRequestOptions
{
    bool ShouldAddCookies { get; }

    void AddCookies(EffectiveConfig currentConfig, ISignalRClientConfig signalRConfig, CookieContainer cookies);

    IEnumerable<KeyValuePair<string, string>> GetDefaultRequestHttpHeaders(EffectiveConfig currentConfig, ISignalRClientConfig signalRConfig);
}
