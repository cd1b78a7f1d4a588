namespace VelsaVel.Data.WebServices.Protractor.Dtos;

using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/*
  "AdditionalUris": {
    "ItemCollection": [
      {
        "Address": "stringstring",
        "ID": "8542ecbd-060f-4fef-b7ab-1df2b5a092ae",
        "Type": "WebSite"
      },
      {
        "Address": "stringstring2",
        "ID": "707316b1-9737-4519-915b-5abdc295d219",
        "Type": "PrivateUrl"
      }
    ]
  },
  */

public class ProtractorContactAdditionalUri : ProtractorItem
{
    /// <summary>
    /// Kind of link, such as "WebSite" or "PrivateUrl" in the sample, kept as a plain string.
    /// </summary>
    public string? Type { get; set; }

    public string? Address { get; set; }
}
