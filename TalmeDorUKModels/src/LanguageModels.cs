using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SQLite;
using Xamarin.Forms;

namespace TalmeDor.UK.Models
{
    /// <summary>
    /// A language the app supports; raises PropertyChanged when its list colors change.
    /// </summary>
    public class LanguageModel : BaseDTO, INotifyPropertyChanged
    {
        private Color _textColor;
        private Color _cellBackgroundColor;

        /// <summary>
        /// Raised when a bound property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Language code, e.g. en-GB.
        /// </summary>
        [PrimaryKey]
        public string LanguageCode { get; set; }

        /// <summary>
        /// System the language belongs to.
        /// </summary>
        public string SystemId { get; set; }

        /// <summary>
        /// Display name of the language.
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Whether text in the language runs left to right.
        /// </summary>
        public bool IsLeftAligned { get; set; }

        /// <summary>
        /// Whether the language is selected.
        /// </summary>
        public bool Selected { get; set; }

        /// <summary>
        /// Text color of the language's list row.
        /// </summary>
        [Ignore]
        public Color TextColor
        {
            get => _textColor;
            set { _textColor = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Background color of the language's list row.
        /// </summary>
        [Ignore]
        public Color CellBackgroundColor
        {
            get => _cellBackgroundColor;
            set { _cellBackgroundColor = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Sets the row colors for a selected or an unselected language.
        /// </summary>
        /// <param name="isSelected">true when the language is selected</param>
        public void SetColors(bool isSelected)
        {
            TextColor = Color.FromHex(Application.Current.Resources[isSelected ? "darkPrimaryBackgroundColor" : "lightSecondaryBackgroundColor"].ToString());
            CellBackgroundColor = isSelected ? Color.FromHex(Application.Current.Resources["darkBackgroundListItemTitle1RowColor"].ToString()) : Color.Transparent;
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A list of languages.
    /// </summary>
    public class LanguageDTO : BaseDTO
    {
        /// <summary>
        /// The languages.
        /// </summary>
        public List<LanguageModel> Languages { get; set; }
    }
}
