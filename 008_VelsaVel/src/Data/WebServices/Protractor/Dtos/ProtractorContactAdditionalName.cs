namespace VelsaVel.Data.WebServices.Protractor.Dtos;

/*
  "AdditionalName3",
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
*/

public class ProtractorContactAdditionalName : ProtractorItem
{
    /// <summary>
    /// The extra name's parts sit under BaseFullName; in the sample only Title is present.
    /// </summary>
    public ProtractorName? BaseFullName { get; set; }
}
