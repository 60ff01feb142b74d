using System;
using System.Collections.Generic;
using SQLite;
using Xamarin.Forms;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.Models
{
    /// <summary>
    /// A chat message stored in the ChatModel table. CreatedBy holds the icon path of an attachment.
    /// </summary>
    public class ChatModel : BaseDTO
    {
        /// <summary>
        /// Local key of the message.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public long MessageID { get; set; }

        /// <summary>
        /// Id of the message on the server.
        /// </summary>
        public string MessageServerID { get; set; }

        /// <summary>
        /// Server id of the conversation; 0 until known.
        /// </summary>
        public long ConversationId { get; set; }

        /// <summary>
        /// Text of the message.
        /// </summary>
        public string MessageBody { get; set; }

        /// <summary>
        /// Date and time the message was sent.
        /// </summary>
        public DateTimeOffset MessageDateTime { get; set; }

        /// <summary>
        /// Kind of message.
        /// </summary>
        public ChatType MessageType { get; set; }

        /// <summary>
        /// Chat id of the sender.
        /// </summary>
        public string SenderId { get; set; }

        /// <summary>
        /// Chat id of the receiver.
        /// </summary>
        public string RecieverId { get; set; }

        /// <summary>
        /// Whether the message has been read.
        /// </summary>
        public bool IsRead { get; set; }

        /// <summary>
        /// Whether the message is known to the server.
        /// </summary>
        public bool IsSynced { get; set; }

        /// <summary>
        /// Whether the message is deleted.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Server download link of the attachment.
        /// </summary>
        public string AttachmentLink { get; set; }

        /// <summary>
        /// File name of the attachment.
        /// </summary>
        public string AttachmentName { get; set; }

        /// <summary>
        /// Extension of the attachment, e.g. "pdf".
        /// </summary>
        public string AttachmentType { get; set; }

        /// <summary>
        /// Bytes of the attachment.
        /// </summary>
        public byte[] MessageAttachment { get; set; }

        /// <summary>
        /// Bytes of the compressed preview of the attachment.
        /// </summary>
        public byte[] CompressedAttachment { get; set; }

        /// <summary>
        /// File name of the compressed preview.
        /// </summary>
        public string CompressedAttachmentName { get; set; }

        /// <summary>
        /// Participant conversation settings id the server returned for the message.
        /// </summary>
        public string ChatParticipantConversationId { get; set; }

        /// <summary>
        /// Send time formatted for display.
        /// </summary>
        [Ignore]
        public string ConvertedMessageDateTime { get; set; }

        /// <summary>
        /// Side of the conversation the message is shown on.
        /// </summary>
        [Ignore]
        public ChatStatus MessageStatus { get; set; }

        /// <summary>
        /// Status, text and attachment name, read by the chat bubble converters.
        /// </summary>
        public Tuple<string, string, string> MessageDetails => Tuple.Create(MessageStatus.ToString(), MessageBody ?? string.Empty, AttachmentName);

        /// <summary>
        /// Extension, preview bytes and preview file name, read by the attachment image converter.
        /// </summary>
        public Tuple<string, byte[], string> AttachmentDetails => Tuple.Create(AttachmentType, CompressedAttachment, CompressedAttachmentName);
    }

    /// <summary>
    /// Chat messages moved between the server, the service and the database.
    /// </summary>
    public class ChatDTO : BaseDTO
    {
        /// <summary>
        /// The messages.
        /// </summary>
        public List<ChatModel> Chats { get; set; }
    }

    /// <summary>
    /// A conversation stored in the ChatConversationModel table, keyed by its server id.
    /// </summary>
    public class ChatConversationModel : BaseDTO
    {
        /// <summary>
        /// Id of the conversation on the server.
        /// </summary>
        [PrimaryKey]
        public long ConversationServerID { get; set; }

        /// <summary>
        /// Subject of the conversation.
        /// </summary>
        public string ConversationSubject { get; set; }

        /// <summary>
        /// When the patient last read the conversation.
        /// </summary>
        public DateTimeOffset? MessageReadDateTime { get; set; }

        /// <summary>
        /// Id of the patient's participant settings of the conversation.
        /// </summary>
        public string ParticipantConversationSettingsID { get; set; }

        /// <summary>
        /// Whether the read time is known to the server.
        /// </summary>
        public bool IsSynced { get; set; }
    }

    /// <summary>
    /// Conversations moved between the server, the service and the database.
    /// </summary>
    public class ChatConversationDTO : BaseDTO
    {
        /// <summary>
        /// The conversations.
        /// </summary>
        public List<ChatConversationModel> Conversations { get; set; }
    }

    /// <summary>
    /// One provider row of the chat and provider lists.
    /// </summary>
    public class ChatListUIModel
    {
        /// <summary>
        /// Chat id of the provider.
        /// </summary>
        public string ProviderChatID { get; set; }

        /// <summary>
        /// Name of the provider.
        /// </summary>
        public string ProviderName { get; set; }

        /// <summary>
        /// Photo bytes of the provider.
        /// </summary>
        public byte[] UserPhoto { get; set; }

        /// <summary>
        /// Image built from the photo.
        /// </summary>
        public ImageSource ProviderImage { get; set; }

        /// <summary>
        /// Image shown when there is no photo.
        /// </summary>
        public string DefaultProviderImage => "TalmeDor.UK.Images.Avatar-empty.svg";

        /// <summary>
        /// Initials shown when there is no photo.
        /// </summary>
        public string UserNameInitials { get; set; }

        /// <summary>
        /// Speciality of the provider.
        /// </summary>
        public string Speciality { get; set; }

        /// <summary>
        /// Latest message, or the speciality in the provider list.
        /// </summary>
        public string LatestMessage { get; set; }

        /// <summary>
        /// Send time of the latest message.
        /// </summary>
        public DateTimeOffset LatestMessageDateTime { get; set; }

        /// <summary>
        /// Send time of the latest message formatted for display.
        /// </summary>
        public string LatestMessageTime { get; set; }

        /// <summary>
        /// Kind of the latest message.
        /// </summary>
        public ChatType MessageType { get; set; }

        /// <summary>
        /// Attachment name of the latest message.
        /// </summary>
        public string AttachmentName { get; set; }

        /// <summary>
        /// Server id of the conversation.
        /// </summary>
        public long ConversationID { get; set; }

        /// <summary>
        /// Whether the patient may start a conversation with the provider.
        /// </summary>
        public bool CansUserStartCommunication { get; set; }

        /// <summary>
        /// Whether the care relation with the provider has ended.
        /// </summary>
        public bool IsRelationExpired { get; set; }

        /// <summary>
        /// Number of unread messages from the provider.
        /// </summary>
        public int UnreadMessageCount { get; set; }

        /// <summary>
        /// Size of the provider image circle.
        /// </summary>
        public double ImageDimension { get; set; }

        /// <summary>
        /// Size of the unread count circle.
        /// </summary>
        public double MessageCountDimension { get; set; }
    }

    /// <summary>
    /// Providers the patient can message.
    /// </summary>
    public class ChatListUIDTO : BaseDTO
    {
        /// <summary>
        /// The providers.
        /// </summary>
        public List<ChatListUIModel> ProviderItems { get; set; }
    }

    /// <summary>
    /// Data of the chat list: the latest message per provider and the unread counts.
    /// </summary>
    public class ChatMessageListUIDTO : BaseDTO
    {
        /// <summary>
        /// One row per provider.
        /// </summary>
        public List<ChatListUIModel> MessageListDetails { get; set; }

        /// <summary>
        /// Unread count per sender: RecordCount holds the count, CreatedBy the sender's chat id.
        /// </summary>
        public List<BaseDTO> ProvidersUnReadMessageCount { get; set; }

        /// <summary>
        /// Total of unread messages from providers, shown on the menu badge.
        /// </summary>
        public int BatchCount { get; set; }

        /// <summary>
        /// Title of the list.
        /// </summary>
        public string ListTitle { get; set; }
    }

    /// <summary>
    /// Data of the conversation screen with one provider.
    /// </summary>
    public class ChatDetailsUIDTO : BaseDTO
    {
        /// <summary>
        /// Messages of the conversation.
        /// </summary>
        public ChatDTO Messages { get; set; }

        /// <summary>
        /// Profile of the provider.
        /// </summary>
        public UserModel ProviderDetails { get; set; }

        /// <summary>
        /// Text of the load-more button.
        /// </summary>
        public string LoadMoreText { get; set; }

        /// <summary>
        /// Text of the take-photo option.
        /// </summary>
        public string TakePhotoResource { get; set; }

        /// <summary>
        /// Text of the select-photo option.
        /// </summary>
        public string SelectPhotoResource { get; set; }

        /// <summary>
        /// Text of the upload-document option.
        /// </summary>
        public string UploadDocumentResource { get; set; }

        /// <summary>
        /// Text of the cancel option of the attachment sheet.
        /// </summary>
        public string MediaAttachmentCancelText { get; set; }

        /// <summary>
        /// Whether the reply editor is shown.
        /// </summary>
        public bool ShouldDisplayReplyEditor { get; set; }

        /// <summary>
        /// Instruction shown instead of the reply editor.
        /// </summary>
        public string ChatInstructionText { get; set; }
    }
}
