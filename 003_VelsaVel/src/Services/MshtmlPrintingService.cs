using VelsaVel.Services.Printing;

namespace VelsaVel.Services;

/// <summary>
/// <see cref="IPrintingService"/> through the MSHTML document object ("htmlfile" COM class, Windows
/// only): the HTML is loaded into a document, which prints with the system print dialog.
/// </summary>
public sealed class MshtmlPrintingService : IPrintingService
{
    public Task PrintHtmlAsync(string htmlContent)
    {
        if (htmlContent is null) throw new ArgumentNullException(nameof(htmlContent));

        Type documentType = Type.GetTypeFromProgID("htmlfile", throwOnError: true)!;
        dynamic document = Activator.CreateInstance(documentType)!;
        try
        {
            document.write(htmlContent);
            document.close();
            document.execCommand("Print", true, null);
        }
        finally
        {
            System.Runtime.InteropServices.Marshal.FinalReleaseComObject(document);
        }
        return Task.CompletedTask;
    }
}
