using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos {
	/// <summary>
	/// Base class for all response DTOs.
	/// </summary>
	public abstract class BaseDto {
		/// <summary>
		/// Collects every response field that has no mapped property, so unmapped data is kept
		/// rather than lost.
		/// </summary>
		[JsonExtensionData] public IDictionary<string, JToken> ExtensionData { get; set; }
	}
}
