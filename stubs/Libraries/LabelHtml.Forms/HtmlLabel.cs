// Replacement of LabelHtml.Forms (not served): a label whose Text is HTML; the platform renderer
// formats it, and without one the text is shown as it is.
using Xamarin.Forms;

namespace LabelHtml.Forms.Plugin.Abstractions
{
    public class HtmlLabel : Label
    {
    }
}
