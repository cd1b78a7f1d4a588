/*
 * Turns optional list-query settings into name/value pairs: each property that is set yields one
 * pair, unset ones are skipped, and pairs come out in the order Enumerate lists them. Dates use a
 * fixed pattern, while the customer filter and the sort settings are written as small JSON object
 * texts; because those texts start with '{', the inherited ToJsonRequestBody embeds them without
 * surrounding quotes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using VelsaVel.Data.WebServices.ShopMonkey.Types;
using Sfcd.Utility;

namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos {
	/// <summary>
	/// Base DTO for all request parameter types whose APIs return lists of objects.
	/// </summary>
	public abstract class CommonListParameters<TOrderBy> : RequestQueryParameters where TOrderBy : struct, Enum, IComparable, IFormattable {
		/// <summary>
		/// The trailing Z is a literal; the value's clock reading is printed as-is, with no
		/// conversion to UTC.
		/// </summary>
		protected const string DateFormat = "yyyy-MM-dd'T'HH':'mm':'ss'Z'";

		public SMLocationId? LocationId { get; set; }

		public DateTime? UpdatedStartDate { get; set; }

		public DateTime? UpdatedEndDate { get; set; }

		public DateTime? DeletedStartDate { get; set; }

		public DateTime? DeletedEndDate { get; set; }

		/// <summary>
		/// The JSON property name on a <see cref="Customer"/> response DTO.
		/// </summary>
		public string CustomerType { get; set; }

		public string CustomerTypeValue { get; set; }

		public TOrderBy? Sort { get; set; }

		public TOrderBy? Sort2 { get; set; }

		public OrderByDir? SortDirection { get; set; }

		public int? Limit { get; set; }

		public int? Skip { get; set; }

		public override IEnumerable<KeyValuePair<string, string>> Enumerate() {
			if (this.LocationId != null) yield return new KeyValuePair<string, string>("locationId", this.LocationId);

			if (this.UpdatedStartDate != null) yield return new KeyValuePair<string, string>("updatedDateStart", this.UpdatedStartDate.Value.FmtInv(DateFormat));

			if (this.UpdatedEndDate != null) yield return new KeyValuePair<string, string>("updatedDateEnd", this.UpdatedEndDate.Value.FmtInv(DateFormat));

			if (this.DeletedStartDate != null) yield return new KeyValuePair<string, string>("deletedDateStart", this.DeletedStartDate.Value.FmtInv(DateFormat));

			if (this.DeletedEndDate != null) yield return new KeyValuePair<string, string>("deletedDateEnd", this.DeletedEndDate.Value.FmtInv(DateFormat));

			// Emitted only when both strings are set; the name is camel-cased and the value
			// inserted verbatim, giving text of the form {"name": {"equals": "value"} }.
			if (this.CustomerType.IsSet() && this.CustomerTypeValue.IsSet()) {
				var json = new StringBuilder()
					.Append("{\"")
					.Append(this.CustomerType.ToCamelCase())
					.Append("\": {\"equals\": \"")
					.Append(this.CustomerTypeValue)
					.Append("\"} }")
					.ToString();
				yield return new KeyValuePair<string, string>("where", json);
			}


			if (this.Sort != null) yield return new KeyValuePair<string, string>("orderBy", GetOrderByParamValue(this.Sort.Value, this.SortDirection));

			// Sort2 goes out under the lower-case key orderby, a different key from Sort's
			// orderBy, and shares SortDirection with Sort.
			if (this.Sort2 != null) yield return new KeyValuePair<string, string>("orderby", GetOrderByParamValue(this.Sort2.Value, this.SortDirection));

			if (this.Limit != null) yield return new KeyValuePair<string, string>("limit", this.Limit.Value.FmtInv());

			// Skip is sent under the key page.
			if (this.Skip != null) yield return new KeyValuePair<string, string>("page", this.Skip.Value.FmtInv());
		}

		/// <summary>
		/// Builds { "field": "asc" } or { "field": "desc" }, where field is the enum member name
		/// after ToCamelCase.
		/// </summary>
		private static string GetOrderByParamValue(TOrderBy orderBy, OrderByDir? dir) {
			// A null direction becomes default(OrderByDir), the member with value zero; any value
			// other than Asc or Desc makes ExhaustiveMatch throw.
			var dirSql = dir.GetValueOrDefault();
			string dbColumn = orderBy.ToString().ToCamelCase();

			var sb = new StringBuilder();
			sb.Append("{ \"").Append(dbColumn);
			switch (dirSql) {
				case OrderByDir.Asc: sb.Append("\": \"asc\" }"); break;
				case OrderByDir.Desc: sb.Append("\": \"desc\" }"); break;

				default: throw ExhaustiveMatching.ExhaustiveMatch.Failed(dirSql);
			}

			return sb.ToString();
		}
	}
}
