/*
 * Holds one customer record that Newtonsoft.Json builds from snake_case JSON keys through the
 * marked constructor into get-only properties. The explicit IShopWareDto.Id returns CustomerId, so
 * generic code that keys records by Id can store customers the same way as other record types.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace VelsaVel.Data.WebServices.ShopWare.Dtos;

public sealed class CustomerDto : IShopWareDto
{
    /// <summary>
    /// Json.NET must use this constructor because the properties have no setters. Each parameter's
    /// JsonProperty name has to match its key, or that value arrives as its default (0, null or
    /// DateTime.MinValue).
    /// </summary>
    [JsonConstructor]
    public CustomerDto(
        [JsonProperty("id")] int id,
        [JsonProperty("created_at")] DateTime createdAt,
        [JsonProperty("updated_at")] DateTime updatedAt,
        [JsonProperty("first_name")] string firstName,
        [JsonProperty("last_name")] string lastName,
        [JsonProperty("phone")] string phone,
        [JsonProperty("detail")] string detail,
        [JsonProperty("address")] string address,
        [JsonProperty("city")] string city,
        [JsonProperty("state")] string state,
        [JsonProperty("zip")] string zip,
        [JsonProperty("marketing_ok")] bool? marketingOk,
        [JsonProperty("shop_ids")] List<int> shopIds,
        [JsonProperty("email")] string email,
        [JsonProperty("integrator_tags")] List<IntegratorTagDto> integratorTags,
        [JsonProperty("phones")] List<PhoneDto> phones)
    {
        CustomerId = id;
        CreatedAt = createdAt;
        UpdatedAt = updatedAt;
        FirstName = firstName;
        LastName = lastName;
        Phone = phone;
        Detail = detail;
        Address = address;
        City = city;
        State = state;
        Zip = zip;
        MarketingOk = marketingOk;
        // The lists are stored as passed and exposed only as IReadOnlyList. A missing or null JSON
        // array leaves the property null, not empty.
        ShopIds = shopIds;
        Email = email;
        IntegratorTags = integratorTags;
        Phones = phones;
    }

    /// <summary>
    /// Explicit implementation: callers see CustomerId, while code typed as IShopWareDto, such as
    /// the store's dictionary updates, reads the same value as Id.
    /// </summary>
    int IShopWareDto.Id => CustomerId;

    [JsonProperty("id")]
    public int CustomerId { get; }

    [JsonProperty("created_at")]
    public DateTime CreatedAt { get; }

    [JsonProperty("updated_at")]
    public DateTime UpdatedAt { get; }

    [JsonProperty("first_name")]
    public string FirstName { get; }

    [JsonProperty("last_name")]
    public string LastName { get; }

    [JsonProperty("phone")]
    public string Phone { get; }

    [JsonProperty("detail")]
    public string Detail { get; }

    [JsonProperty("address")]
    public string Address { get; }

    [JsonProperty("city")]
    public string City { get; }

    [JsonProperty("state")]
    public string State { get; }

    [JsonProperty("zip")]
    public string Zip { get; }

    /// <summary>
    /// Nullable, so a null or absent marketing_ok stays distinct from an explicit false.
    /// </summary>
    [JsonProperty("marketing_ok")]
    public bool? MarketingOk { get; }

    [JsonProperty("shop_ids")]
    public IReadOnlyList<int> ShopIds { get; }

    [JsonProperty("email")]
    public string Email { get; }

    [JsonProperty("integrator_tags")]
    public IReadOnlyList<IntegratorTagDto> IntegratorTags { get; }

    [JsonProperty("phones")]
    public IReadOnlyList<PhoneDto> Phones { get; }
}
