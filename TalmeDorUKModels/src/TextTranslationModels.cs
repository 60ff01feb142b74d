using System.Collections.Generic;
using SQLite;

namespace TalmeDor.UK.Models
{
    /// <summary>
    /// A translated text (title and content) in one language.
    /// </summary>
    public class TextTranslationModel : BaseDTO
    {
        /// <summary>
        /// Server id of the translation.
        /// </summary>
        [PrimaryKey]
        public int TextTranslationId { get; set; }

        /// <summary>
        /// Title (key) of the content.
        /// </summary>
        public string ContentTitle { get; set; }

        /// <summary>
        /// Language code of the translation.
        /// </summary>
        public string Locale { get; set; }

        /// <summary>
        /// Translated title.
        /// </summary>
        public string TranslatedTitle { get; set; }

        /// <summary>
        /// Translated content.
        /// </summary>
        public string TranslatedContent { get; set; }
    }

    /// <summary>
    /// A list of text translations.
    /// </summary>
    public class TextTranslationDTO : BaseDTO
    {
        /// <summary>
        /// The text translations.
        /// </summary>
        public List<TextTranslationModel> TextTranslations { get; set; }
    }
}
