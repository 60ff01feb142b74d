using System.Collections.Generic;
using Xamarin.Forms;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Editor carrying the validation rules that EditorValidationBehavior checks, and the view that
    /// contains it (the chat reply row grows with it).
    /// </summary>
    public class CYVIVANEditor : Editor
    {
        public string Pattern { get; set; }

        public string Range { get; set; }

        public List<KeyValuePair<ValidationType, string>> Validations { get; set; } = new List<KeyValuePair<ValidationType, string>>();

        public View ParentContainerView { get; set; }
    }
}
