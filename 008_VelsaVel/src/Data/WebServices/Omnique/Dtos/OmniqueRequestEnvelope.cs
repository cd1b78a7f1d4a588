/*
 * Wraps a request body with a header built from a company id and turns both into a JSON POST to a
 * relative path.
 */
using Newtonsoft.Json;
using Meldanor.Utility;
using System;
using System.Net.Http;

namespace VelsaVel.Data.WebServices.Omnique.Dtos;

/// <summary>
///     Request Body Decorator
/// </summary>
public abstract class OmniqueRequestEnvelope
{
    protected OmniqueRequestEnvelope(int companyId, string path)
    {
        RequestHeader = new OmniqueRequestHeader(companyId);
        Path = path ?? throw new ArgumentNullException(nameof(path));
    }

    /// <summary>
    /// Path is kept out of the JSON and only becomes the request URI.
    /// </summary>
    [JsonIgnore]
    public string Path { get; }

    [JsonProperty(nameof(RequestHeader))]
    public OmniqueRequestHeader RequestHeader { get; }

    public abstract HttpRequestMessage CreateRequest(out string jsonBody);
}

public class OmniqueRequestEnvelope<TBody> : OmniqueRequestEnvelope
    where TBody : class
{
    public OmniqueRequestEnvelope(int companyId, TBody body, string path)
        : base(companyId, path) => RequestBody = body ?? throw new ArgumentNullException(nameof(body));

    [JsonProperty(nameof(RequestBody))]
    public TBody RequestBody { get; }

    public override HttpRequestMessage CreateRequest(out string jsonBody)
    {
        // A relative URI resolves against the client's BaseAddress, and a string holding an
        // absolute URI makes this constructor throw.
        var relativeUri = new Uri(Path, UriKind.Relative);

        // Header and body are serialized together, and the same text is returned through jsonBody
        // and sent as content.
        jsonBody = JsonConvert.SerializeObject(this, Formatting.Indented);

        var request = new HttpRequestMessage(HttpMethod.Post, relativeUri)
        {
            Content = new StringContent(jsonBody, Encoding2.Utf8NoBom, "application/json"),
        };

        return request;
    }
}
