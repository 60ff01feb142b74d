namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Web view for a PDF document given as base64 data in FileName (used on iOS).
    /// </summary>
    public class PDFWebView : CYVIVANWebView
    {
    }
}
