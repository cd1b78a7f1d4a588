/*
 * Has the same shape as ProtractorServicePackage but is not sealed. Newtonsoft matches property
 * names case-insensitively by default, so the "ID"-suffixed names still bind.
 */
namespace VelsaVel.Data.WebServices.Protractor.Dtos;

using System;

public class ProtractorServicePackageTemplate : ProtractorItem
{
    public string? Chapter { get; set; }

    public int? Rank { get; set; }

    public string? Code { get; set; }

    public ProtractorServicePackageHeaderFooter? ServicePackageHeader { get; set; }

    public string? Url { get; set; }

    public Guid? ServiceCategoryID { get; set; }

    public Guid? ServicePackageTemplateID { get; set; }
}
