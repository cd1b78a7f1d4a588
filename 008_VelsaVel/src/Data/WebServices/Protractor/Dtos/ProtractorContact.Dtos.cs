namespace VelsaVel.Data.WebServices.Protractor.Dtos;

using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/*
  "Contact": {
    "Header": {
      "ID": "a4fe53e7-c6a5-42b9-9c3e-23e733ae5026",
      "CreationTime": "2019-03-18T14:05:26.0361771Z",
      "LastModifiedTime": "2019-03-18T14:05:26.0361771Z",
      "LastModifiedBy": "669e728e-2c40-4c7c-bf8c-7ba9c9b55bb4"
    },
    */

public class ProtractorName
{
    public string? Title { get; set; }

    public string? Prefix { get; set; }

    public string? FirstName { get; set; }

    public string? MiddleName { get; set; }

    public string? LastName { get; set; }

    public string? Suffix { get; set; }
}

/// <summary>
/// One address entry of a contact, keyed by the JSON "ID".
/// </summary>
public class ProtractorAddress
{
    [JsonProperty("ID")]
    public Guid Id { get; set; }

    public string? Title { get; set; }

    public string? Street { get; set; }

    public string? City { get; set; }

    public string? Province { get; set; }

    public string? PostalCode { get; set; }

    public string? Country { get; set; }
}

/// <summary>
/// Phone as split into parts by the service. AreaCode, PhoneNumber and Extension are kept apart and
/// must be joined by the caller.
/// </summary>
public class ProtractorPhoneNumber
{
    public bool IsEmpty { get; set; }

    public string? Title { get; set; }

    public string? Region { get; set; }

    public string? AreaCode { get; set; }

    public string? PhoneNumber { get; set; }

    public string? Extension { get; set; }
}

/// <summary>
/// This DTO is derived from results returned from Protractor REST endpoints (reverse engineered).
///
/// /Contact/[ID]
/// </summary>
/// <remarks>
/// Sometimes, equivalent <c>Phone1</c> field is a JSON string (somehow, as well as an object)!
///
/// e.g. getting an error about missing field <c>Area</c>. It seems the protractor itself is
///      formatting a phone number differently from the actual retrieve JSON from the list endpoint.
///
/// So always use the non-preferred, older <c>Phone1</c> and <c>Phone2</c> fields from contact list
/// items (they're flattened) instead of the object instances here.
/// </remarks>
public class ProtractorContactDetails : ProtractorContact
{
    /// <summary>
    /// Each collection may be null, or its ItemCollection may be null or empty; callers must check
    /// both levels.
    /// </summary>
    public ProtractorItemCollection<ProtractorContactAdditionalName>? AdditionalNames { get; set; }

    public ProtractorItemCollection<ProtractorContactAdditionalPhone>? AdditionalPhones { get; set; }

    public ProtractorItemCollection<ProtractorContactAdditionalUri>? AdditionalUris { get; set; }
}

/*
 // "AdditionalName3",
  "AdditionalNames": {
    "ItemCollection": [
      {
        "ID": "888aa5d6-349c-418a-b209-b457d55718ec",
        "BaseFullName": { "Title": "Title" }
      },
      {
        "ID": "b2493b86-ff62-4c5f-a80f-4db316dba429",
        "BaseFullName": { "Title": "Title2" }
      }
    ]
  },

 // "Phone1Title", "Phone2Title"
  "AdditionalPhones": {
    "ItemCollection": [
      {
        "ID": "c979d95d-7820-4b91-a182-13a754631291",
        "Title": "Other Phone",
        "BasePhoneNumber": {
          "IsEmpty": false,
          "AreaCode": "555",
          "PhoneNumber": "5550100",
          "Extension": "10"
        }
      },
      {
        "ID": "19dae5bd-9aa4-42bc-bf25-d263e40ae030",
        "Title": "Phone 3",
        "BasePhoneNumber": {
          "IsEmpty": false,
          "AreaCode": "999",
          "PhoneNumber": "1234567",
          "Extension": "88"
        }
      }
    ]
  }
  */
