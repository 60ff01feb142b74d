/*
 * Moves chat messages and conversation read-markers between a remote service and the local
 * ChatConversationDatabase, and prepares chat data for the UI. The pull methods fetch records
 * changed since a given time, map each JSON token to a ChatModel or ChatConversationModel and save
 * the batch locally. The push methods read unsynced local rows, post or patch them one at a time,
 * mark the successful ones as synced and write their statuses back. The read methods combine
 * database rows with settings and page resources loaded through the base class, so those loads
 * must finish before any resource lookup or date formatting. Most methods report failure through
 * an ErrorCode on the DTO they receive and log the exception instead of throwing.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.FilePicker.Abstractions;
using Plugin.Media.Abstractions;
using TalmeDor.UK.DataAccess;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xamarin.Forms;
using static TalmeDor.UK.Utilities.Enums;
using static TalmeDor.UK.Utilities.ErrorHandling.Errors;

#endregion

namespace TalmeDor.UK.BusinessLogic
{
    /// <summary>
    /// Service that holds no per-call state of its own apart from what the base class loads, such
    /// as _pageResources; each call builds fresh HttpService, SettingsService and
    /// ChatConversationDatabase instances.
    /// </summary>
    public class ChatService : BaseService
    {
        private const string _FILE_NAME = "ChatService";

        #region SYNC TO SERVER

        /// <summary>
        /// Pulls messages changed since lastSyncedDate and stores them locally. Results go into
        /// returnResult: the HTTP error code and description first, then the database's error code
        /// and the saved count when at least one message was mapped.
        /// </summary>
        internal async Task SyncChatsFromServerAsync(BaseDTO returnResult, HttpClient httpClient,
            DateTimeOffset lastSyncedDate, CancellationToken cancellationToken)
        {
            try
            {
                ServiceDTO response = new ServiceDTO();
                // The endpoint path is read from settings, and ModifiedSince is sent as UTC with
                // milliseconds and a trailing Z. Only one request is made, with a page size of
                // 500, so at most one page is fetched per call.
                HttpRequestModel<List<KeyValuePair<string, string>>> dynamicListHttpRequest =
                    new HttpRequestModel<List<KeyValuePair<string, string>>>
                    {
                        CancellationToken = cancellationToken,
                        URLWithoutBaseURL =
                            await new SettingsService().GetSettingsValueByKeyAsync("GetMessageUrlKey"),
                        QueryParameters = new Dictionary<string, string>
                        {{"ModifiedSince", lastSyncedDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ")}, {"page[size]", "500"}}
                    };
                await new HttpService().GetAsync(response, dynamicListHttpRequest);
                // The HTTP outcome is copied first, so a network or server failure is still
                // reported when nothing is parsed.
                returnResult.ErrorCode = response.ErrorCode;
                returnResult.ErrorDescription = response.ErrorDescription;
                if (response.ErrorCode == ErrorCodes.NoError)
                {
                    // Each element of the returned token becomes one ChatModel; an empty or null
                    // result leaves returnResult with the HTTP codes only.
                    var chatResult = CheckServiceResponseDataAsync(response.Response);
                    if (chatResult != null && chatResult.HasValues)
                    {
                        var chatsData = new ChatDTO
                        {
                            Chats = chatResult.Select(chat =>
                            {
                                return MapChatsIntoModel(chat);
                            }).ToList()
                        };

                        if (chatsData.Chats?.Count > 0)
                        {
                            // Waits 300 ms without resuming on the captured context before the
                            // batch is written.
                            await Task.Delay(300).ConfigureAwait(false);
                            await new ChatConversationDatabase().SaveChatsAsync(chatsData);
                            // This overwrites the HTTP error code with the result of the save, so
                            // a database failure is what the caller sees.
                            returnResult.ErrorCode = chatsData.ErrorCode;
                            returnResult.RecordCount = chatsData.Chats.Count;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                returnResult.ErrorCode = ErrorCodes.ErrorWhileDataSynchroniztion;
                LogErrors("ChatService.SyncChatsFromServerAsync", exception);
            }
        }

        /// <summary>
        /// Same pull pattern as SyncChatsFromServerAsync, but for conversations. Unlike that
        /// method, it copies only the error code and not the error description from the HTTP
        /// response.
        /// </summary>
        internal async Task SyncChatConversationAsync(BaseDTO returnResult, HttpClient httpClient,
            DateTimeOffset lastSyncDateTime, CancellationToken cancellationToken)
        {
            try
            {
                ServiceDTO response = new ServiceDTO();
                HttpRequestModel<List<KeyValuePair<string, string>>> dynamicListHttpRequest =
                    new HttpRequestModel<List<KeyValuePair<string, string>>>
                    {
                        URLWithoutBaseURL =
                            await new SettingsService().GetSettingsValueByKeyAsync("GetConversationListUrlKey"),
                        CancellationToken = cancellationToken,
                        QueryParameters = new Dictionary<string, string>
                        {{"ModifiedSince", lastSyncDateTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ")}, {"page[size]", "500"}}
                    };
                await new HttpService().GetAsync(response, dynamicListHttpRequest);
                returnResult.ErrorCode = response.ErrorCode;
                if (response.ErrorCode == ErrorCodes.NoError)
                {
                    var conversationResult = CheckServiceResponseDataAsync(response.Response);
                    if (conversationResult != null && conversationResult.HasValues)
                    {
                        var conversationData = new ChatConversationDTO
                        {
                            Conversations = conversationResult.Select(conversation =>
                            {
                                return MapConversationsIntoModel(conversation);
                            }).ToList()
                        };

                        // RecordCount is set only when at least one conversation was mapped and
                        // handed to the database.
                        if (conversationData.Conversations?.Count > 0)
                        {
                            await new ChatConversationDatabase().SaveChatConversationAsync(conversationData);
                            returnResult.ErrorCode = conversationData.ErrorCode;
                            returnResult.RecordCount = conversationData.Conversations.Count;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                returnResult.ErrorCode = ErrorCodes.ErrorWhileDataSynchroniztion;
                LogErrors("ChatService.SyncConversationListAsync", exception);
            }
        }

        /// <summary>
        /// Pushes every locally unsynced message to the server, one POST per message, in the order
        /// the database returns them. Each chat's ErrorCode records its own outcome; successful
        /// chats take the server's message and conversation ids and are marked synced. Conversation
        /// rows for the ids seen are collected and saved alongside the chat statuses.
        /// </summary>
        internal async Task SyncChatsToServerAsync(BaseDTO returnResult, HttpClient httpClient,
            CancellationToken cancellationToken)
        {
            try
            {
                // Collects one conversation row per distinct server conversation id and
                // participant-settings id pair met during this push.
                ChatConversationDTO chatConversationDTO = new ChatConversationDTO
                {
                    Conversations = new List<ChatConversationModel>()
                };
                var chatsData = new ChatDTO();
                await new ChatConversationDatabase().GetChatForSyncToServerAsync(chatsData);
                // NoError is set up front, so an empty queue reports success with no RecordCount
                // change.
                returnResult.ErrorCode = ErrorCodes.NoError;
                if (chatsData.Chats?.Count > 0)
                {
                    foreach (var chat in chatsData.Chats)
                    {
                        ServiceDTO response = new ServiceDTO();
                        HttpRequestModel<string> httpRequest = new HttpRequestModel<string>
                        {
                            URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("PostMessageUrlKey"),
                            ContentToSend = ChatToJson(chat),
                            CancellationToken = cancellationToken
                        };
                        await new HttpService().PostAsync(response, httpRequest);
                        chat.ErrorCode = response.ErrorCode;
                        if (response.ErrorCode == ErrorCodes.NoError)
                        {
                            var chatResult = CheckServiceResponseDataAsync(response.Response);

                            if (chatResult != null && chatResult.HasValues)
                            {
                                // The server reply supplies the server message id, the numeric
                                // conversation id and the participant conversation settings id. A
                                // missing or non-numeric ConversationsID makes Convert.ToInt64
                                // throw, which ends the whole push through the catch below.
                                chat.MessageServerID = (string) chatResult["MessageID"];
                                chat.ConversationId = Convert.ToInt64(Convert.ToString((string) chatResult["ConversationsID"]));
                                chat.IsSynced = true;
                                chat.ChatParticipantConversationId =
                                    Convert.ToString(Convert.ToString(chatResult["PatientsParticipantConversationSettingsIID"]));

                                // Later unsent chats between the same sender and receiver that
                                // still have no conversation get this id. ChatToJson writes
                                // ConversationsID only when it is above 0, so the next POST in
                                // this loop joins the conversation just created. For example, if
                                // the first of three new messages returns conversation 42, the
                                // other two are sent with "42" instead of an empty string.
                                chatsData.Chats.Where(x => x.SenderId == chat.SenderId && x.RecieverId == chat.RecieverId &&
                                                           x.ConversationId == 0).ToList().ForEach(x =>
                                {
                                    x.ConversationId = chat.ConversationId;
                                });
                                // Adds the conversation only when no row with the same pair is
                                // already queued, so ten messages in one conversation yield a
                                // single row, dated by the first message's time.
                                if (chatConversationDTO.Conversations.Where(x =>
                                    x.ConversationServerID == chat.ConversationId &&
                                    x.ParticipantConversationSettingsID == chat.ChatParticipantConversationId).ToList()
                                    .Count < 1)
                                {
                                    chatConversationDTO.Conversations.Add(new ChatConversationModel
                                    {
                                        ConversationServerID = chat.ConversationId,
                                        ParticipantConversationSettingsID = chat.ChatParticipantConversationId,
                                        IsSynced = true,
                                        MessageReadDateTime = chat.MessageDateTime
                                    });
                                }
                            }
                        }
                        else if (IsTokenError(response))
                        {
                            // On a token error the loop stops; chats after this one are not posted
                            // and keep the ErrorCode they were loaded with.
                            break;
                        }
                    }

                    // Chat statuses and the collected conversations are written in parallel
                    // through two separate database instances. This runs even after a break, so
                    // successes before the stop are still persisted.
                    await Task.WhenAll(new ChatConversationDatabase().UpdateChatsSyncStatusAsync(chatsData),
                        new ChatConversationDatabase().SaveChatConversationAsync(chatConversationDTO));

                    // Passes the total chat count and the first chat that did not succeed, which
                    // is null when all succeeded, for MapErrorResponse to fill returnResult.
                    MapErrorResponse(returnResult, chatsData.Chats.Count,
                        chatsData.Chats.FirstOrDefault(c => c.ErrorCode != ErrorCodes.NoError));
                }
            }
            catch (Exception exception)
            {
                returnResult.ErrorCode = ErrorCodes.ErrorWhileDataSynchroniztion;
                LogErrors("ChatServiceSyncChatsToServerAsync()", exception);
            }
        }

        /// <summary>
        /// Sends the local read time of each unsynced conversation to the server with a PATCH per
        /// conversation, addressed by its participant conversation settings id. Conversations whose
        /// PATCH succeeds are marked synced, and all statuses are written back in one call.
        /// </summary>
        internal async Task SyncChatConversationsToServerAsync(BaseDTO returnResult, HttpClient httpClient,
            CancellationToken cancellationToken)
        {
            try
            {
                var conversationData = new ChatConversationDTO();
                await new ChatConversationDatabase().GetChatConversationsForSyncToServerAsync(conversationData);
                if (conversationData.Conversations?.Count > 0)
                {
                    foreach (var conversation in conversationData.Conversations)
                    {
                        ServiceDTO response = new ServiceDTO();
                        // Conversations without a participant settings id are skipped; their
                        // ErrorCode is left as loaded and they are not marked synced.
                        if (!string.IsNullOrWhiteSpace(conversation.ParticipantConversationSettingsID))
                        {
                            // The URL is the configured PATCH path, a slash and the settings id.
                            // The body carries the configured type name, the same id and the read
                            // time as UTC with milliseconds, which needs MessageReadDateTime to
                            // have a value.
                            HttpRequestModel<string> httpRequest = new HttpRequestModel<string>
                            {
                                CancellationToken = cancellationToken,
                                URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("PatchConversationListUrlKey") + "/" + conversation.ParticipantConversationSettingsID,
                                ContentToSend = CreateConversationJSON(await new SettingsService().GetSettingsValueByKeyAsync("ChatParticipantConversationSettings"),
                                conversation.ParticipantConversationSettingsID.ToString(), conversation.MessageReadDateTime.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ"))
                            };
                            await new HttpService().PatchAsync(response, httpRequest);
                            conversation.ErrorCode = response.ErrorCode;
                            if (response.ErrorCode == ErrorCodes.NoError)
                            {
                                conversation.IsSynced = true;
                            }
                            else if (IsTokenError(response))
                            {
                                // A token error stops the loop, and the remaining conversations
                                // are still written back unchanged.
                                break;
                            }
                        }
                    }

                    await new ChatConversationDatabase().UpdateChatConversationStatusAsync(conversationData);

                    // The first conversation with an error decides the returned code. RecordCount
                    // is set only when none failed, so a partial success reports the error and no
                    // count.
                    var errorRecord = conversationData.Conversations.FirstOrDefault(c =>
                        c.ErrorCode != ErrorCodes.NoError);
                    if (errorRecord == null)
                    {
                        returnResult.ErrorCode = ErrorCodes.NoError;
                        returnResult.RecordCount = conversationData.Conversations.Count;
                    }
                    else
                    {
                        returnResult.ErrorCode = errorRecord.ErrorCode;
                    }
                }
            }
            catch (Exception exception)
            {
                returnResult.ErrorCode = ErrorCodes.ErrorWhileDataSynchroniztion;
                LogErrors("ChatServiceSyncConversationsToServerAsync()", exception);
            }
        }

        /// <summary>
        /// Map chats details
        /// </summary>
        /// <param name="chat"></param>
        /// <returns></returns>
        private ChatModel MapChatsIntoModel(JToken chat)
        {
            // Builds a synced, unread ChatModel from one server message token. A message counts as
            // a file when links._files is present, and the file's download link, name and
            // extension come from the first entry of its linkage array.
            var chatModel = new ChatModel
            {
                MessageServerID = (string) chat["id"],
                ConversationId = (long) chat["ConversationsID"],
                MessageBody = (string) chat["Message"],
                MessageDateTime = (DateTimeOffset) chat["SentDateTime"],
                AttachmentLink = (chat["links"]["_files"] != null) ? (string) chat["links"]["_files"]["linkage"][0]["meta"]["downloadlink"] : string.Empty,
                MessageType = (chat["links"]["_files"] != null) ? ChatType.File : ChatType.Messages,
                RecieverId = Convert.ToString(chat["Receiver"]),
                SenderId = Convert.ToString(chat["Sender"]),
                IsRead = false,
                IsSynced = true
            };

            // The attachment name comes from the same meta block as the download link, or is empty
            // when the message has no files.
            chatModel.AttachmentName = (chat["links"]["_files"] != null)
                            ? (string)chat["links"]["_files"]["linkage"][0]["meta"]["name"] : string.Empty;
            // The type stays null when there is no link. Otherwise it is the text after the last
            // dot of the file name: "scan.final.pdf" gives "pdf", and a name with no dot gives the
            // whole name.
            if (string.IsNullOrWhiteSpace(chatModel.AttachmentLink))
            {
                chatModel.AttachmentType = null;
            }
            else if (chat["links"]["_files"] != null)
            {
                chatModel.AttachmentType = ((string)chat["links"]["_files"]["linkage"][0]["meta"]["name"]).Split('.').Last();
            }
            else
            {
                chatModel.AttachmentType = string.Empty;
            }
            // CreatedBy is used here to carry the name of an embedded icon resource, the same
            // field that ApplyDocumentAttachmentLogic fills from GetIconByFileType.
            chatModel.CreatedBy = "TalmeDor.UK.Images.DownloadIcon.svg";

            // A fixed compressed name is set only for messages with an attachment link;
            // GetAttachmentFromServerAsync replaces it for non-image files after download.
            chatModel.CompressedAttachmentName = string.IsNullOrWhiteSpace(chatModel.AttachmentLink) ? null : $"DummyImage.jpg";
            return chatModel;
        }

        /// <summary>
        /// Map conversation details
        /// </summary>
        /// <param name="conversation"></param>
        /// <returns></returns>
        private ChatConversationModel MapConversationsIntoModel(JToken conversation)
        {
            // Maps one server conversation into a synced local row; the id and participant
            // settings id are read through Convert, so a missing subject becomes an empty string.
            var conversationModel = new ChatConversationModel
            {
                ConversationServerID = Convert.ToInt64(conversation["id"]),
                ConversationSubject = Convert.ToString(conversation["Subject"]),
                ParticipantConversationSettingsID =
                    Convert.ToString(conversation["PatientsParticipantConversationSettingsID"]),
                IsSynced = true
            };

            // The read time is set only when the server sends a non-blank value; otherwise
            // MessageReadDateTime keeps its default.
            if (!string.IsNullOrWhiteSpace(Convert.ToString(conversation["PatientsMessageLastReadDateTime"])))
            {
                conversationModel.MessageReadDateTime =
                    Convert.ToDateTime(conversation["PatientsMessageLastReadDateTime"]);
            }

            return conversationModel;
        }

        /// <summary>
        /// methods return a string with the message data.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="id"></param>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        private string CreateConversationJSON(string type, string id, string dateTime)
        {
            // Produces {"data":{"type":type,"id":id,"LastReadDateTime":dateTime}}, with all three
            // values written as JSON strings.
            using (StringWriter stringWriter = new StringWriter())
            {
                using (JsonTextWriter writer = new JsonTextWriter(stringWriter))
                {
                    writer.WriteStartObject();
                    writer.WritePropertyName("data");
                    writer.WriteStartObject();
                    writer.WritePropertyName("type");
                    writer.WriteValue(type);
                    writer.WritePropertyName("id");
                    writer.WriteValue(id);
                    writer.WritePropertyName("LastReadDateTime");
                    writer.WriteValue(dateTime);
                    writer.WriteEndObject();
                    writer.WriteEndObject();
                    return stringWriter.ToString();
                }
            }
        }

        /// <summary>
        /// methods return a string with the message data.
        /// </summary>
        /// <param name="chatModel"></param>
        /// <returns></returns>
        private string ChatToJson(ChatModel chatModel)
        {
            // Produces {"data":{"ProviderChatID":...,"type":"SendChat",...}}. The receiver id is
            // sent as ProviderChatID.
            using (StringWriter stringWriter = new StringWriter())
            {
                using (JsonTextWriter writer = new JsonTextWriter(stringWriter))
                {
                    writer.WriteStartObject();
                    writer.WritePropertyName("data");
                    writer.WriteStartObject();
                    writer.WritePropertyName("ProviderChatID");
                    writer.WriteValue(chatModel.RecieverId);
                    writer.WritePropertyName("type");
                    writer.WriteValue("SendChat");
                    // The Message property is left out entirely when the body is null, so an
                    // attachment-only message has no Message key.
                    if (chatModel.MessageBody != null)
                    {
                        writer.WritePropertyName("Message");
                        writer.WriteValue(chatModel.MessageBody);
                    }

                    writer.WritePropertyName("ConversationsID");
                    // An empty string signals a chat that has no conversation yet; any positive id
                    // is sent as its decimal text.
                    writer.WriteValue(chatModel.ConversationId > 0 ? chatModel.ConversationId.ToString() : string.Empty);
                    // The file is sent as Base64 only when both the bytes and a non-blank name
                    // exist. For example, bytes without a name send a plain message with no file
                    // fields.
                    if (chatModel.MessageAttachment != null && !string.IsNullOrWhiteSpace(chatModel.AttachmentName))
                    {
                        writer.WritePropertyName("ContentBase64String");
                        writer.WriteValue(Convert.ToBase64String(chatModel.MessageAttachment));
                        writer.WritePropertyName("FileName");
                        writer.WriteValue(chatModel.AttachmentName);
                    }

                    writer.WriteEndObject();
                    writer.WriteEndObject();
                    return stringWriter.ToString();
                }
            }
        }

        #endregion

        #region GET METHODS

        /// <summary>
        /// Fills chat.ProviderItems from the local provider list; ProviderItems must already be
        /// created by the caller. ErrorCode is set to NoError only when at least one provider
        /// exists, otherwise it keeps its incoming value.
        /// </summary>
        public async Task GetProviderListAsync(ChatListUIDTO chat)
        {
            try
            {
                var providerList = new UserDTO();
                await new UserDatabase().GetProvidersDataAsync(providerList);
                if (providerList.Users?.Count > 0)
                {
                    chat.ErrorCode = ErrorCodes.NoError;
                    foreach (var provider in providerList.Users)
                    {
                        chat.ProviderItems.Add(new ChatListUIModel
                        {
                            ProviderImage = provider.UserPhoto != null && provider.UserPhoto.Length > 0
                                ? ImageSource.FromStream(() => new MemoryStream(provider.UserPhoto))
                                : null,
                            ProviderName = provider.UserFullName,
                            ProviderChatID = provider.UserChatID,
                            LatestMessage = provider.Speciality,
                            CansUserStartCommunication = provider.CanPatientStartCommunication,
                            IsRelationExpired = provider.IsRelationExpired,
                            UserNameInitials = (provider.UserPhoto == null && string.IsNullOrWhiteSpace(provider.UserFullName))? string.Empty : GetInitialsAsync(provider.UserFullName),
                            Speciality = provider.Speciality
                        });
                    }
                }
            }
            catch (Exception exception)
            {
                chat.ErrorCode = ErrorCodes.ErrorWhileRetrievingRecords;
                LogErrors("ChatServiceGetProviderListAsync()", exception);
            }
        }

        /// <summary>
        /// Builds the chat list screen: the current user's profile is read first, then settings,
        /// resources and each provider's latest message details load in parallel. Each row then
        /// gets its unread count, image, sizes, display time, initials and attachment label.
        /// </summary>
        public async Task GetChatListAsync(ChatMessageListUIDTO chatListData)
        {
            try
            {
                var userChat = await new UserService().GetUserProfileAsync();
                chatListData.MessageListDetails = new List<ChatListUIModel>();
                await Task.WhenAll(GetPageSettings("CommonGroup"), GetPageResources(true, "MessagesGroup", "MenuGroup"),
                        new ChatConversationDatabase().GetProviderLatestDetailsAsync(chatListData, userChat.UserChatID))
                    .ConfigureAwait(false);
                // The title lookup depends on the page resources loaded just above.
                chatListData.ListTitle = GetResourceValueByKey("ChatsMenuGroup");
                if (chatListData.MessageListDetails?.Count > 0)
                {
                    var cultureInfo = await new LanguageService().GetCultureInfoAsync();
                    foreach (var item in chatListData.MessageListDetails)
                    {
                        // Unread counts are matched to a row by CreatedBy holding the provider
                        // chat id, and the count is taken from RecordCount of the first match.
                        var unreadMessageCount =
                            chatListData.ProvidersUnReadMessageCount.Where(x => x.CreatedBy ==
                                item.ProviderChatID).ToList();
                        item.ProviderImage = item.UserPhoto != null && item.UserPhoto.Length > 0
                                ? ImageSource.FromStream(() => new MemoryStream(item.UserPhoto))
                                : null;
                        if (unreadMessageCount?.Count > 0)
                        {
                            item.UnreadMessageCount = (int)unreadMessageCount[0].RecordCount;
                        }

                        // Sizes are parsed with the en-US culture, so a setting such as "40.5"
                        // reads as forty and a half on any device culture.
                        item.ImageDimension = Convert.ToDouble(GetSettingValueByKey("ProviderCircleImageDimensionsKey"),
                                                System.Globalization.CultureInfo.GetCultureInfo("en-US"));
                        item.MessageCountDimension = Convert.ToDouble(GetSettingValueByKey("MessagesCountContainerDimensionsKey"),
                                                System.Globalization.CultureInfo.GetCultureInfo("en-US"));
                        item.LatestMessageTime = ConvertChatDatetimeToStringAsync(item.LatestMessageDateTime, cultureInfo, _pageResources);
                        item.UserNameInitials = (item.UserPhoto == null && !string.IsNullOrWhiteSpace(item.ProviderName))
                            ? GetInitialsAsync(item.ProviderName)
                            : string.Empty;

                        // Any non-text message shows the attachment label instead of its body.
                        if (item.MessageType != ChatType.Messages)
                        {
                            item.LatestMessage = GetResourceValueByKey("AttachmentLabelKey");
                        }
                    }
                }
                else
                {
                    // With RecordCount of -1 the whole resource text is shown; otherwise only the
                    // part before the first '|'. For example, "No chats|Start one" shows "No
                    // chats".
                    chatListData.ErrorDescription = (chatListData.RecordCount == -1) ? GetResourceValueByKey("ChatNoRecordsFoundKey") :
                                                    GetResourceValueByKey("ChatNoRecordsFoundKey").Split('|')[0];
                }

                // NoError is set for an empty list too; only an exception reports
                // ErrorWhileRetrievingRecords.
                chatListData.ErrorCode = ErrorCodes.NoError;
            }
            catch (Exception exception)
            {
                chatListData.ErrorCode = ErrorCodes.ErrorWhileRetrievingRecords;
                LogErrors("ChatService.GetChatListAsync()", exception);
            }
        }

        /// <summary>
        /// Loads the provider profile and the message page in parallel, then fills UI text and
        /// reply permissions. When both loads succeed it marks the conversation as read.
        /// </summary>
        public async Task<ChatDetailsUIDTO> GetConversationMessagesAsync(string userChatId)
        {
            var chatListDetails = new ChatDetailsUIDTO()
            {
                Messages = new ChatDTO(),
                ErrorCode = ErrorCodes.NoError
            };
            try
            {
                var getProviderDetails = new UserService().GetUserProfileAsync(0, userChatId);
                await Task.WhenAll(getProviderDetails, GetChatsAsync(userChatId, chatListDetails.Messages));
                chatListDetails.ProviderDetails = getProviderDetails.Result;
                // The returned code follows the provider profile only; a failed message load shows
                // up in Messages.ErrorCode instead.
                chatListDetails.ErrorCode = chatListDetails.ProviderDetails.ErrorCode;
                if (chatListDetails.ErrorCode == ErrorCodes.NoError)
                {
                    chatListDetails.LoadMoreText = GetResourceValueByKey("LoadMoreButtonTextKey");
                    chatListDetails.TakePhotoResource = GetResourceValueByKey("AttachmentAddInstruction1Key");
                    chatListDetails.SelectPhotoResource = GetResourceValueByKey("AttachmentAddInstruction2Key");
                    chatListDetails.UploadDocumentResource = GetResourceValueByKey("MessageDocumentUploadTextKey");
                    chatListDetails.MediaAttachmentCancelText = GetResourceValueByKey("MediaAttachmentCancelInstructionTextKey");
                    chatListDetails.ProviderDetails.UserNameInitials = (chatListDetails.ProviderDetails.UserPhoto == null) ? GetInitialsAsync(chatListDetails.ProviderDetails.UserFullName) : string.Empty;
                    // The reply editor appears only when the patient may start communication, the
                    // relation has not expired and chat is allowed.
                    chatListDetails.ShouldDisplayReplyEditor = chatListDetails.ProviderDetails.CanPatientStartCommunication && !chatListDetails.ProviderDetails.IsRelationExpired
                            && chatListDetails.ProviderDetails.IsChatAllowed;
                    // An expired relation gets the general instruction text; in all other cases
                    // the provider's full name is placed into the not-allowed text.
                    chatListDetails.ChatInstructionText = (chatListDetails.ProviderDetails.IsRelationExpired)
                            ? GetResourceValueByKey("ChatInstructionTextKey")
                            : string.Format(GetResourceValueByKey("ChatNotAllowedInstructionTextKey"), chatListDetails.ProviderDetails.UserFullName);

                    if (chatListDetails.Messages.ErrorCode == ErrorCodes.NoError)
                    {
                        await UpdateReadStatusAsync(userChatId, chatListDetails.Messages);
                    }
                }
            }
            catch (Exception exception)
            {
                chatListDetails.ErrorCode = ErrorCodes.ErrorWhileRetrievingRecords;
                LogErrors("ChatService.GetConversationMessagesAsync()", exception);
            }

            return chatListDetails;
        }

        /// <summary>
        /// When any loaded chat is unread, the read time is updated for the conversation of the
        /// first chat in the list, which assumes all chats share one conversation.
        /// </summary>
        public async Task UpdateReadStatusAsync(string userChatId, ChatDTO chatDetails)
        {
            try
            {
                if (chatDetails.Chats?.Any(c => !c.IsRead) == true)
                {
                    await new ChatConversationDatabase().UpdateChatConversationReadDateTimeAsync(chatDetails.Chats[0].ConversationId);
                }
            }
            catch (Exception exception)
            {
                chatDetails.ErrorCode = ErrorCodes.ErrorWhileUpdatingRecords;
                LogErrors("ChatServiceUpdateReadStatusAsync()", exception);
            }
        }

        /// <summary>
        /// Loads one page of messages with the user's chat id into userChatDTO.Chats, which is
        /// reset to an empty list first. The page size comes from MaxNoOfMessageToDisplayKey, and
        /// lastItemId and refreshList are passed on to the database for paging.
        /// </summary>
        public async Task GetChatsAsync(string userChatID, ChatDTO userChatDTO, long lastItemId = 0,
        bool refreshList = false)
        {
            userChatDTO.Chats = new List<ChatModel>();
            // The profile task starts before the try and is awaited in the WhenAll, so its Result
            // is already complete when read in the loop.
            var userTask = new UserService().GetUserProfileAsync();
            try
            {
                await Task.WhenAll(GetPageSettings("CommonGroup"), GetPageResources(true, "MessagesGroup"),
                        userTask)
                    .ConfigureAwait(false);
                using (var chatDb = new ChatConversationDatabase())
                {
                    // A missing page-size setting converts to 0, while a non-numeric one throws
                    // and is reported as a retrieval error.
                    await chatDb.GetChatsAsync(userChatID, userChatDTO, lastItemId,
                    Convert.ToInt32(await new SettingsService().GetSettingsValueByKeyAsync("MaxNoOfMessageToDisplayKey")),
                    refreshList).ConfigureAwait(false);
                    if (userChatDTO.ErrorCode == ErrorCodes.NoError && userChatDTO.Chats.Count > 0)
                    {
                        foreach (var chat in userChatDTO.Chats)
                        {
                            chat.ConvertedMessageDateTime = ConvertChatDatetimeToStringAsync(chat.MessageDateTime, 
                                await new LanguageService().GetCultureInfoAsync(), _pageResources);
                            // A message is Sent when the current user is its sender; any other
                            // sender makes it Received.
                            chat.MessageStatus = (chat.SenderId == userTask.Result.UserChatID) ? ChatStatus.Sent : ChatStatus.Received;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                userChatDTO.ErrorCode = ErrorCodes.ErrorWhileRetrievingRecords;
                LogErrors("ChatService.GetChatsAsync()", exception);
            }
        }

        /// <summary>
        /// This method will return the chat datetime.
        /// </summary>
        /// <param name="chatDateTime"></param>
        /// <param name="currentCultureInfo"></param>
        /// <returns></returns>
        private string ConvertChatDatetimeToStringAsync(DateTimeOffset chatDateTime, System.Globalization.CultureInfo currentCultureInfo, ResourceDTO resourceData)
        {
            // Both dates are compared in local time. A message from today shows only the time, one
            // from the previous local day shows the PreviousDayKey text, and anything older uses
            // ChatDateFormatKey.
            if (chatDateTime.ToLocalTime().Date == DateTimeOffset.Now.Date)
            {
                return GenericMethods.ConvertToLocalDateTimeString(chatDateTime, GetTimeFormat(), currentCultureInfo);
            }
            else if (chatDateTime.ToLocalTime().Date == DateTimeOffset.Now.Date.AddDays(-1))
            {
                return GetResourceValuesByKey(resourceData, "PreviousDayKey");
            }
            else
            {
                return GenericMethods.ConvertToLocalDateTimeString(chatDateTime, GetDateTimeFormat("ChatDateFormatKey"), currentCultureInfo);
            }
        }

        #endregion

        #region SAVE ATTACHMENT METHODS

        /// <summary>
        /// This method will save the chat and return the chat datetime.
        /// returned chat model will further process in the UI methods.
        /// </summary>
        /// <param name="userChatModel"></param>
        /// <param name="mediaFile"></param>
        /// <param name="maxImageSize"></param>
        /// <returns></returns>
        public async Task<ChatModel> SaveChatOrAttachment(ChatModel userChatModel, MediaFile mediaFile, double maxImageSize,
                FileData fileData = null)
        {
            try
            {
                if (fileData != null)
                {
                    ApplyDocumentAttachmentLogic(fileData, userChatModel);
                }
                else if (mediaFile != null)
                {
                    await ApplyMediaAttachmentLogicAsync(mediaFile, userChatModel, maxImageSize);
                }

                // Resources must be loaded before the date conversion, which reads _pageResources.
                await Task.WhenAll(GetPageSettings("CommonGroup"), GetPageResources(true)).ConfigureAwait(false);
                userChatModel.ConvertedMessageDateTime = ConvertChatDatetimeToStringAsync(userChatModel.MessageDateTime,
                    await new LanguageService().GetCultureInfoAsync(), _pageResources);

                using (var userChatDb = new ChatConversationDatabase())
                {
                    userChatModel.MessageID = await userChatDb.InsertChatAsync(userChatModel);
                }

                // The insert counts as done only when the database returns a positive message id.
                userChatModel.ErrorCode =
                    (userChatModel.MessageID > 0) ? ErrorCodes.NoError : ErrorCodes.ErrorWhileInsertingRecords;
            }
            catch (Exception exception)
            {
                userChatModel.ErrorCode = ErrorCodes.ErrorWhileInsertingRecords;
                LogErrors("ChatService.SaveChatOrAttachment()", exception);
            }

            if (userChatModel.ErrorCode != ErrorCodes.NoError)
            {
                // This lookup runs outside the try, so a failure here propagates to the caller.
                userChatModel.ErrorDescription = (await new ResourceService().GetResourceByKeyAsync("ErrorWhileSavingDataKey")).ResourceValue;
            }

            return userChatModel;
        }

        /// <summary>
        /// Process Media file upload.
        /// </summary>
        /// <param name="mediaFile"></param>
        /// <param name="userChatModel"></param>
        /// <param name="maxImageSize"></param>
        /// <returns></returns>
        private async Task ApplyMediaAttachmentLogicAsync(MediaFile mediaFile, ChatModel userChatModel, double maxImageSize)
        {
            // Copies the original and compressed bytes from GetFileDetailsAsync; the compressed
            // name is the file name with a prefix, so "photo.jpg" becomes "Compressed_photo.jpg".
            var attachmentData = await GetFileDetailsAsync(mediaFile, maxImageSize);
            userChatModel.AttachmentName = attachmentData.FileName;
            userChatModel.AttachmentType = attachmentData.FileExtension;
            userChatModel.MessageAttachment = attachmentData.OriginalFile;
            userChatModel.CompressedAttachment = attachmentData.CompressedFile;
            userChatModel.CompressedAttachmentName = $"Compressed_{attachmentData.FileName}";
        }

        /// <summary>
        /// Process File attachment file.
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="userChatModel"></param>
        /// <returns></returns>
        private void ApplyDocumentAttachmentLogic(FileData fileData, ChatModel userChatModel)
        {
            userChatModel.AttachmentName = fileData.FileName;
            // The extension is the text after the last dot, so "notes.v2.docx" gives "docx". The
            // icon resource name is then chosen from it and stored in CreatedBy.
            userChatModel.AttachmentType = fileData.FileName.Split('.').LastOrDefault();
            userChatModel.MessageAttachment = fileData.DataArray;
            userChatModel.CreatedBy = GetIconByFileType(userChatModel.AttachmentType);
        }

        #endregion

        #region DOWNLOAD ATTACHMENT

        /// <summary>
        /// Downloads an attachment's bytes and saves them on the local chat row. It rewrites
        /// AttachmentLink into a path relative to the selected base URL, reads
        /// data[0].content-base64 from the reply and decodes it.
        /// </summary>
        public async Task GetAttachmentFromServerAsync(ChatModel chatModel, HttpClient httpClient,
                                            CancellationToken cancellationToken)
        {
            try
            {
                var baseurl = await new AuthService().GetSelectedURL();
                var downLoadText = await new SettingsService().GetSettingsValueByKeyAsync("FileDownloadTextKey");
                var url = string.Empty;
                // The base URL is replaced by "/", and the first '|' part of the
                // FileDownloadTextKey setting is swapped for its second part. For example, the
                // setting "view|download" turns base + "files/view/7" into "/files/download/7".
                // Links without the base URL leave the path empty.
                if (chatModel.AttachmentLink.Contains(baseurl))
                {
                    url = chatModel.AttachmentLink.Replace(baseurl, "/");
                    if (url.Contains(downLoadText.Split('|')[0]))
                    {
                        url = url.Replace(downLoadText.Split('|')[0], downLoadText.Split('|')[1]);
                    }
                }

                var imageName = chatModel.AttachmentLink.Split('/').Last();
                ServiceDTO response = new ServiceDTO();
                HttpRequestModel<List<KeyValuePair<string, string>>> dynamicListHttpRequest =
                    new HttpRequestModel<List<KeyValuePair<string, string>>>
                    {
                        CancellationToken = cancellationToken,
                        URLWithoutBaseURL = url,
                        QueryParameters = null
                    };
                await new HttpService().GetAsync(response, dynamicListHttpRequest);
                chatModel.ErrorCode = response.ErrorCode;
                chatModel.ErrorDescription = response.ErrorDescription;
                // IsSynced is set as soon as a response arrives, before its error code is checked.
                chatModel.IsSynced = true;
                if (response.ErrorCode == ErrorCodes.NoError)
                {
                    var attachmentResult = CheckServiceResponseDataAsync(response.Response);
                    if (attachmentResult != null && attachmentResult.HasValues)
                    {

                        JToken attachment = JToken.Parse(response.Response)["data"][0];
                        chatModel.MessageAttachment = Convert.FromBase64String(Convert.ToString(attachment["content-base64"]));
                        // Only png, jpeg and jpg get the icon by type; other files are compressed
                        // with CompressFile and renamed after the last segment of the link.
                        if (chatModel.AttachmentType == nameof(AttachmentExtensions.png) ||
                            chatModel.AttachmentType == nameof(AttachmentExtensions.jpeg) ||
                            chatModel.AttachmentType == nameof(AttachmentExtensions.jpg))
                        {
                            chatModel.CreatedBy = GetIconByFileType(chatModel.AttachmentType);
                        }
                        else
                        {
                            var compressedFile = CompressFile(chatModel.MessageAttachment, imageName, 0.15, string.Empty, 0);
                            chatModel.AttachmentName = imageName;
                            chatModel.CompressedAttachment = compressedFile.Item2;
                            chatModel.CompressedAttachmentName = $"Compressed_{imageName}";
                        }

                        using (var userChatsDb = new ChatConversationDatabase())
                        {
                            await userChatsDb.SaveChatAttachmentAsync(chatModel);
                        }

                        // NoError is set only after the attachment row is saved; an empty response
                        // leaves the HTTP code in place.
                        chatModel.ErrorCode = ErrorCodes.NoError;
                    }
                }
            }
            catch (Exception exception)
            {
                chatModel.ErrorCode = ErrorCodes.ErrorWhileDataSynchroniztion;
                LogErrors("ChatServiceGetAttachmentFromServerAsync()", exception);
            }
        }

        #endregion

        #region IOS BACKGROUND SERVICE

        /// <summary>
        /// Returns the local conversation id for a provider chat id, or 0 when the lookup throws.
        /// </summary>
        public async Task<long> GeConversationIdAsync(string providerChatId)
        {
            try
            {
                using (var chatDb = new ChatConversationDatabase())
                {
                    return await chatDb.GetConversationIdAsync(providerChatId);
                }
            }
            catch (Exception exception)
            {
                LogErrors("ChatServiceGeConversationIdAsync()", exception);
            }

            return 0;
        }

        #endregion
    }
}
