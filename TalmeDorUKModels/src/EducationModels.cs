using System.Collections.Generic;
using SQLite;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.Models
{
    /// <summary>
    /// An education content item stored in the EducationContentModel table.
    /// </summary>
    public class EducationContentModel : BaseDTO
    {
        /// <summary>
        /// Local key: the numeric AssignedFrom value and the server id, e.g. "1-42".
        /// </summary>
        [PrimaryKey]
        public string ID { get; set; }

        /// <summary>
        /// Id of the item on the server.
        /// </summary>
        public string ServerId { get; set; }

        /// <summary>
        /// Where the item was assigned from.
        /// </summary>
        public ActivityAssignedFrom AssignedFrom { get; set; }

        /// <summary>
        /// Id of the notification (task) the item belongs to.
        /// </summary>
        public string Notification { get; set; }

        /// <summary>
        /// Category of the item.
        /// </summary>
        public string CategoryName { get; set; }

        /// <summary>
        /// Id of the content item.
        /// </summary>
        public long ContentItem { get; set; }

        /// <summary>
        /// Name of the content item.
        /// </summary>
        public string ContentItemName { get; set; }

        /// <summary>
        /// Name shown in the list.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Kind of content.
        /// </summary>
        public ContentItemTypes Type { get; set; }

        /// <summary>
        /// Explanation shown under the name.
        /// </summary>
        public string Explanation { get; set; }

        /// <summary>
        /// Culture of the content.
        /// </summary>
        public string Culture { get; set; }

        /// <summary>
        /// Whether the item is shown in the library.
        /// </summary>
        public bool ShowLibrary { get; set; }

        /// <summary>
        /// Text of a text item.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Embed code of a video item.
        /// </summary>
        public string VideoData { get; set; }

        /// <summary>
        /// Link of a URL item.
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// Caption of the link.
        /// </summary>
        public string URLCaption { get; set; }

        /// <summary>
        /// Description of the link.
        /// </summary>
        public string URLDescription { get; set; }

        /// <summary>
        /// Type of a document item.
        /// </summary>
        public string DocumentType { get; set; }

        /// <summary>
        /// File name of a document item.
        /// </summary>
        public string DocumentName { get; set; }

        /// <summary>
        /// Link of a document item.
        /// </summary>
        public string DocumentURL { get; set; }

        /// <summary>
        /// Content of a document item in Base64.
        /// </summary>
        public string DocumentContentBase64 { get; set; }

        /// <summary>
        /// Image path of the content type icon.
        /// </summary>
        [Ignore]
        public string Icon { get; set; }

        /// <summary>
        /// Whether the More button shows on this item.
        /// </summary>
        [Ignore]
        public bool IsMoreVisible { get; set; }
    }

    /// <summary>
    /// Education items grouped under one title.
    /// </summary>
    public class EducationCategoryGroupModel : List<EducationContentModel>
    {
        /// <summary>
        /// Title of the group.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Menu key opened when the group header is tapped.
        /// </summary>
        public string SettingKey { get; set; }
    }

    /// <summary>
    /// Education items moved between the server, the service, the database and the screens.
    /// </summary>
    public class EducationDTO : BaseDTO
    {
        /// <summary>
        /// The items.
        /// </summary>
        public List<EducationContentModel> Educations { get; set; }

        /// <summary>
        /// Items grouped for display.
        /// </summary>
        public List<EducationCategoryGroupModel> EducationCategoryGroups { get; set; }

        /// <summary>
        /// Title of the list.
        /// </summary>
        public string ListTitle { get; set; }

        /// <summary>
        /// Placeholder text of the search bar.
        /// </summary>
        public string SearchText { get; set; }

        /// <summary>
        /// Number of items shown per category.
        /// </summary>
        public int NoOfCategoryItemToDisplay { get; set; }
    }

    /// <summary>
    /// Content shown on an education or explanation screen.
    /// </summary>
    public class EducationContentUIModel : BaseDTO
    {
        /// <summary>
        /// Kind of content, as the numeric ContentItemTypes value.
        /// </summary>
        public int ContentType { get; set; }

        /// <summary>
        /// Title; for a document, its file name.
        /// </summary>
        public string ContentTitle { get; set; }

        /// <summary>
        /// Subtitle.
        /// </summary>
        public string ContentSubTitle { get; set; }

        /// <summary>
        /// Link of URL content.
        /// </summary>
        public string ContentUrl { get; set; }

        /// <summary>
        /// HTML or text for the web view; for a document, its Base64 content.
        /// </summary>
        public string WebViewContent { get; set; }

        /// <summary>
        /// Explanation of a workflow activity task.
        /// </summary>
        public string WFExplanation { get; set; }

        /// <summary>
        /// Text of the read button.
        /// </summary>
        public string ReadButtonText { get; set; }
    }
}
