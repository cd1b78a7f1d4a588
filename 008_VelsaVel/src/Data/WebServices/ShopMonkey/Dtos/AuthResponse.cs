/*
 * Holds the authentication exchange: AuthRequest carries the credentials to send, and AuthResponse
 * with its SMUserEntitlement list receives the reply. The constructors check the required values,
 * so a reply lacking a session id, token or user fails during deserialization rather than giving a
 * half-filled object. JSON properties that match no member are collected in ExtensionData.
 */
namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos
{
	using System;
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using Meldanor.Utility;

	public sealed class AuthRequest : BaseDto
	{
		/// <summary>
		/// All three values are required; a null argument throws ArgumentNullException, and the
		/// get-only properties keep them afterwards.
		/// </summary>
		public AuthRequest(string email, string password, string audience)
		{
			this.Email = email ?? throw new ArgumentNullException(nameof(email));
			this.Password = password ?? throw new ArgumentNullException(nameof(password));
			this.Audience = audience ?? throw new ArgumentNullException(nameof(audience));
		}

		[JsonProperty("email")]
		public string Email { get; }

		[JsonProperty("password")]
		public string Password { get; }

		[JsonProperty("audience")]
		public string Audience { get; }
	}

	public sealed class AuthResponse
	{
		/// <summary>
		/// Newtonsoft.Json calls this constructor with the matching JSON values and fills the
		/// remaining properties through their setters afterwards.
		/// </summary>
		[JsonConstructor]
		public AuthResponse([JsonProperty("sessionId")] string sessionId, [JsonProperty("token")] string token, [JsonProperty("user")] SMUser user)
		{
			if(ArgEx.IsInvalid(sessionId, nameof(sessionId), out var ex))
			{
				throw ex;
			}

			if(ArgEx.IsInvalid(token, nameof(token), out ex))
			{
				throw ex;
			}

			this.SessionId = sessionId;
			this.Token = token;
			this.User = user ?? throw new ArgumentNullException(nameof(user));
		}

		[JsonProperty("token")]
		public string Token { get; set; }

		[JsonProperty("sessionId")]
		public string SessionId { get; set; }

		[JsonProperty("user")]
		public SMUser User { get; set; }

		[JsonProperty("branch")]
		public string Branch { get; set; }

		[JsonProperty("entitlements")]
		public IReadOnlyList<SMUserEntitlement> Entitlements { get; set; }

		[JsonProperty("algoliaAuthToken")]
		public string AlgoliaAuthToken { get; set; }

		[JsonProperty("natsUserCredentials")]
		public string NatsUserCredentials { get; set; }

		[JsonExtensionData]
		public IDictionary<string, JToken> ExtensionData { get; set; }
	}

	public sealed class SMUserEntitlement
	{
		[JsonProperty("identifier")]
		public string Identifier { get; set; }

		[JsonProperty("type")]
		public string Type { get; set; }

		/// <summary>
		/// JValue accepts any primitive JSON value, so the entitlement value is not tied to one
		/// type.
		/// </summary>
		[JsonProperty("value")]
		public JValue Value { get; set; }

		[JsonExtensionData]
		public IDictionary<string, JToken> ExtensionData { get; set; }
	}
}
