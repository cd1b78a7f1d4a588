namespace VelsaVel.Data.WebServices.Protractor.Dtos;

/*
  "Phone1Title", "Phone2Title"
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

public class ProtractorContactAdditionalPhone : ProtractorItem
{
    /// <summary>
    /// Null when the entry has no number parts; callers read each part through a null check.
    /// </summary>
    public ProtractorPhoneNumber? BasePhoneNumber { get; set; }

    public string? Title { get; set; }
}
