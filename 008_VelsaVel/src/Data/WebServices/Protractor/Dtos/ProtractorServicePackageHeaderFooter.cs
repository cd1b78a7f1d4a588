// Description is the 'concerns' field.
namespace VelsaVel.Data.WebServices.Protractor.Dtos;

/// <summary>
/// Description may span several lines with "\r\n" and may be empty or all whitespace.
/// </summary>
public sealed class ProtractorServicePackageHeaderFooter
{
    public string? Title { get; set; }

    public string? Description { get; set; }
}
