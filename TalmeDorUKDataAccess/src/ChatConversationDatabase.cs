/*
 * Keeps the local SQLite copies of chat messages and chat conversations and serves them to the UI.
 * SaveChatsAsync and SaveChatConversationAsync take batches and match each item to a stored row by
 * its server id, then insert or update it. Each batch runs in one transaction. For upload, the
 * GetXForSyncToServerAsync methods read rows with IsSynced = 0. After upload the caller passes the
 * results to UpdateChatsSyncStatusAsync or UpdateChatConversationStatusAsync, which set IsSynced =
 * 1 only for entries it flagged as synced. The two tables share read state: a conversation's
 * MessageReadDateTime marks that conversation's messages up to that time as read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.DataAccess
{
    /// <summary>
    /// Every method uses the static DataBaseConnection.SqlConnection, which is assigned only in
    /// DataBaseConnection.InitializeDatabaseAsync, so that call must have finished first.
    /// </summary>
    public class ChatConversationDatabase : BaseDatabase
    {
        #region Public Methods
        /// <summary>
        /// Saves the chats asynchronous.
        /// </summary>
        /// <param name="chatsData"></param>        
        public async Task SaveChatsAsync(ChatDTO chatsData)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                // One timestamp is taken for the whole batch, so every row inserted or updated
                // here gets the same LastModifiedOn, and the DTO carries it back to the caller.
                chatsData.LastModifiedOn = GenericMethods.GetUTCDateTime();
                foreach (ChatModel chat in chatsData.Chats)
                {
                    //existing chat
                    var result = transaction.Table<ChatModel>().FirstOrDefault(x => x.MessageServerID == chat.MessageServerID);
                    // Rows are matched on MessageServerID, not on the local MessageID, so a
                    // message whose server id matches no stored row is inserted as new.
                    if (result == null)
                    {
                        //It's insert
                        chat.CreatedOn = chat.LastModifiedOn = chatsData.LastModifiedOn;
                        transaction.Insert(chat);
                    }
                    else
                    {
                        // The stored row's local id and CreatedOn are kept on update.
                        chat.CreatedOn = result.CreatedOn;
                        chat.LastModifiedOn = chatsData.LastModifiedOn;
                        chat.MessageID = result.MessageID;
                        // SQLite-net's Update writes every mapped column of the object, so any
                        // field the batch leaves empty replaces the stored value.
                        transaction.Update(chat);
                    }
                }
            });
            // ErrorCode is set only after the transaction has committed. An exception inside it
            // rolls back the whole batch and leaves ErrorCode as it was.
            chatsData.ErrorCode = ErrorCodes.NoError;
        }

        /// <summary>
        /// Marks the chat as read asynchronous.
        /// </summary>
        /// <param name="userChatId">Id of the user chat.</param>
        /// <param name="baseDTO">The base dto.</param>
        public async Task MarkChatAsReadAsync(string userChatId, BaseDTO baseDTO)
        {
            // Marks every unread message sent by userChatId as read, across all conversations.
            // Only SenderId is matched, so messages sent to that user are not touched.
            await DataBaseConnection.SqlConnection.QueryAsync<ChatModel>("UPDATE ChatModel SET IsRead = 1 WHERE SenderId = ? AND IsRead = 0", userChatId);
            // ErrorCode is set whether or not any row changed.
            baseDTO.ErrorCode = ErrorCodes.NoError;
        }
        /// <summary>
        /// Inserts the chat asynchronous.
        /// </summary>
        /// <param name="chat">The chat.</param>
        /// <returns></returns>
        public async Task<long> InsertChatAsync(ChatModel chat)
        {
            // The returned MessageID is read from the same object after InsertAsync, so it
            // reflects any key the insert assigned to it.
            await DataBaseConnection.SqlConnection.InsertAsync(chat);
            return chat.MessageID;
        }
        /// <summary>
        /// Gets the chat attachment based on identifier asynchronous.
        /// </summary>
        /// <param name="chatID">The chat identifier.</param>
        /// <returns></returns>
        public async Task GetChatAttachmentBasedOnIDAsync(AttachmentModel chatAttachment,long chatID)
        {
            // Only the two attachment columns are selected, so the other properties of the
            // returned ChatModel stay at their defaults.
            ChatModel chat = await DataBaseConnection.SqlConnection.FindWithQueryAsync<ChatModel>("SELECT MessageAttachment, AttachmentName FROM ChatModel WHERE MessageID = ?", chatID);
            // When no message has this id, chatAttachment is left unchanged rather than cleared.
            if (chat != null)
            {
                chatAttachment.OriginalFile = chat.MessageAttachment;
                chatAttachment.FileName = chat.AttachmentName;
            }
        }
        /// <summary>
        /// Gets the provider latest details asynchronous.
        /// </summary>
        /// <param name="chatData">The chat data.</param>
        /// <param name="patientChatID">The patient chat identifier.</param>
        /// <returns></returns>
        public async Task GetProviderLatestDetailsAsync(ChatMessageListUIDTO chatData, string patientChatID)
        {
            var sqLiteAsyncConnection = DataBaseConnection.SqlConnection;
            // The user type is compared as the text of the enum name, so the filter matches the
            // string form of Professional.
            string userTypeString = Convert.ToString(UserType.Professional);
            // A RecordCount of -1 means no limit. Any other value becomes a LIMIT clause, so 10
            // appends "LIMIT  10" after the ORDER BY.
            string recordCount = chatData.RecordCount != -1 ? "LIMIT  " + chatData.RecordCount : "";
            // Each message is joined to the user who sent or received it, the rows are limited to
            // professional users and grouped by user chat id, giving one row per provider, sorted
            // by message time, newest first.
            chatData.MessageListDetails = await sqLiteAsyncConnection.QueryAsync<ChatListUIModel>(@"SELECT a.MessageBody as LatestMessage, b.UserFullName as ProviderName, b.UserChatID as ProviderChatID, b.UserPhoto, b.Speciality, a.ConversationID, b.CanPatientStartCommunication as CansUserStartCommunication, b.IsRelationExpired, a.MessageDateTime as LatestMessageDateTime, a.AttachmentName, a.MessageType  FROM ChatModel a LEFT JOIN  UserModel b ON a.SenderId = b.UserChatID OR a.RecieverId = b.UserChatID WHERE b.UserType = ?  GROUP BY b.UserChatID  ORDER BY a.MessageDateTime DESC " + recordCount, userTypeString);
            // Unread counts per sender are not filtered by user type. Each row carries the count
            // in RecordCount and the sender id in CreatedBy.
            chatData.ProvidersUnReadMessageCount = await sqLiteAsyncConnection.QueryAsync<BaseDTO>("SELECT COUNT(IsRead) as RecordCount, SenderId as CreatedBy FROM ChatModel WHERE IsRead = 0 GROUP BY SenderId");
            // The single total counts unread messages whose sender is a professional user. The
            // count arrives in ChatModel.RecordCount.
            var result = await sqLiteAsyncConnection.FindWithQueryAsync<ChatModel>("SELECT COUNT(IsRead) as RecordCount FROM ChatModel a INNER JOIN UserModel b ON a.SenderId = b.UserChatID WHERE b.UserType = ? AND a.IsRead = 0", userTypeString);
            // With no result the batch count is 0; otherwise RecordCount is narrowed to int.
            chatData.BatchCount = (int)(result != null ? result.RecordCount : 0);
        }

        /// <summary>
        /// Gets the chats asynchronous.
        /// </summary>
        /// <param name="userChatID">The user chat identifier.</param>
        /// <param name="userChatDTO">The chats.</param>
        /// <param name="lastItemId">The last item identifier.</param>
        /// <param name="numberOfChatToDisplay">The number of chat to display.</param>
        public async Task GetChatsAsync(string userChatID, ChatDTO userChatDTO, long lastItemId = 0, int numberOfChatToDisplay = 0, bool refreshList=false)
        {
            // Chats is reset first, so a query that throws leaves an empty list rather than the
            // previous one.
            userChatDTO.Chats = new List<ChatModel>();
            // There are three modes. refreshList loads messages newer than lastItemId, a
            // lastItemId of 0 loads the latest page, and any other lastItemId loads messages older
            // than it. Each mode covers messages the user sent or received and skips deleted ones.
            if (refreshList == true)
            {
                // The page boundary compares MessageID while the sort uses MessageDateTime.
                var dbChats = await DataBaseConnection.SqlConnection.QueryAsync<ChatModel>("SELECT * FROM ChatModel WHERE IsDeleted = 0 AND MessageID > ? AND (RecieverId = ? OR SenderId = ?) ORDER BY MessageDateTime DESC ", lastItemId, userChatID, userChatID);
                // Take keeps the newest numberOfChatToDisplay rows of the descending result, and
                // OrderBy then puts them oldest first. With the default page size of 0, Take
                // returns an empty list.
                userChatDTO.Chats = dbChats.Take(numberOfChatToDisplay).OrderBy(x => x.MessageDateTime).ToList();
            }
            else if (lastItemId == 0)
            {
                var dbChats = await DataBaseConnection.SqlConnection.QueryAsync<ChatModel>("SELECT * FROM ChatModel WHERE IsDeleted = 0 AND (RecieverId = ? OR SenderId = ?) ORDER BY MessageDateTime DESC ", userChatID, userChatID);
                // For 50 stored messages and a page size of 20, the 20 newest are kept and
                // returned in ascending time order.
                userChatDTO.Chats = dbChats.Take(numberOfChatToDisplay).OrderBy(x => x.MessageDateTime).ToList();
            }
            else 
            {
                var dbChats = await DataBaseConnection.SqlConnection.QueryAsync<ChatModel>("SELECT * FROM ChatModel WHERE IsDeleted = 0 AND MessageID < ? AND (RecieverId = ? OR SenderId = ?) ORDER BY MessageDateTime DESC ", lastItemId, userChatID, userChatID);
                // Older pages stay newest first, unlike the two branches above, because no OrderBy
                // follows Take.
                userChatDTO.Chats = dbChats.Take(numberOfChatToDisplay).ToList();
            }
            userChatDTO.ErrorCode = ErrorCodes.NoError;
        }

        /// <summary>
        /// Gets the chat for sync to server asynchronous.
        /// </summary>
        /// <param name="chatsData">The chats data.</param>        
        public async Task GetChatForSyncToServerAsync(ChatDTO chatsData)
        {
            // Returns every unsynced message with all its columns, including any attachment data
            // stored in the row.
            chatsData.Chats = await DataBaseConnection.SqlConnection.QueryAsync<ChatModel>("SELECT * FROM ChatModel WHERE IsSynced = 0");
        }

        /// <summary>
        /// Updates the chat sync status asynchronous.
        /// </summary>
        /// <param name="chatsData">The chats data.</param>
        public async Task UpdateChatsSyncStatusAsync(ChatDTO chatsData)
        {
            // Only entries the caller flagged IsSynced are written back. Each one stores the
            // server's MessageServerID and ConversationId against its local MessageID, all in one
            // transaction.
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                foreach (var chat in chatsData.Chats.Where(c => c.IsSynced).ToList())
                {
                    transaction.Execute("UPDATE ChatModel SET IsSynced = 1, MessageServerID = ?,ConversationId = ? WHERE MessageID = ? ",
                       chat.MessageServerID, chat.ConversationId, chat.MessageID);
                }
            });
        }

        /// <summary>
        /// Saves the chat conversation asynchronous.
        /// </summary>
        /// <param name="conversations">The chat conversations.</param>
        public async Task SaveChatConversationAsync(ChatConversationDTO conversations)
        {
            // Each conversation is upserted by ConversationServerID inside one transaction, and
            // the whole batch shares one LastModifiedOn.
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                conversations.LastModifiedOn = GenericMethods.GetUTCDateTime();
                // For each conversation the row is upserted, then its messages up to
                // MessageReadDateTime are marked read. A read time of 10:00 marks a message from
                // 09:59 but not one from 10:01.
                foreach (ChatConversationModel conversation in conversations.Conversations)
                {
                    //existing chat
                    var result = transaction.FindWithQuery<ChatConversationModel>("SELECT * FROM ChatConversationModel WHERE ConversationServerID = ?", conversation.ConversationServerID);
                    // On insert, CreatedOn and LastModifiedOn both take the batch timestamp. On
                    // update, CreatedOn keeps its stored value.
                    if (result == null)
                    {
                        //It's insert                        
                        transaction.Execute("INSERT INTO ChatConversationModel (ConversationServerID, ConversationSubject, MessageReadDateTime, ParticipantConversationSettingsID, IsSynced, CreatedOn, LastModifiedOn) VALUES(?,?,?,?,?,?,?)",
                            conversation.ConversationServerID, conversation.ConversationSubject, conversation.MessageReadDateTime, conversation.ParticipantConversationSettingsID, conversation.IsSynced, conversations.LastModifiedOn, conversations.LastModifiedOn);
                    }
                    else
                    {
                        transaction.Execute("UPDATE ChatConversationModel SET ConversationSubject = ?, MessageReadDateTime = ?, ParticipantConversationSettingsID = ?, IsSynced = ?, LastModifiedOn = ? WHERE ConversationServerID = ?",
                            conversation.ConversationSubject, conversation.MessageReadDateTime, conversation.ParticipantConversationSettingsID, conversation.IsSynced, conversations.LastModifiedOn, conversation.ConversationServerID);
                    }
                    //Mark as read for all messages in the conversation
                    transaction.Execute("UPDATE ChatModel SET IsRead = 1 WHERE ConversationId = ? AND IsRead = 0 AND MessageDateTime <= ?", conversation.ConversationServerID, conversation.MessageReadDateTime);
                }
            });
            conversations.ErrorCode = ErrorCodes.NoError;
        }

        /// <summary>
        /// Gets the chat conversations for sync to server asynchronous.
        /// </summary>
        /// <param name="conversationData">The conversations data.</param>        
        public async Task GetChatConversationsForSyncToServerAsync(ChatConversationDTO conversationData)
        {
            // Returns every conversation with IsSynced = 0 and all its columns, for the upload
            // step.
            conversationData.Conversations = await DataBaseConnection.SqlConnection.QueryAsync<ChatConversationModel>("SELECT * FROM ChatConversationModel WHERE IsSynced = 0");
        }

        /// <summary>
        /// Updates the chat converstaion read date time asynchronous.
        /// </summary>
        /// <param name="conversationID">The conversation identifier.</param>        
        public async Task UpdateChatConversationReadDateTimeAsync(long conversationID)
        {
            // One timestamp serves as the read time, as LastModifiedOn and as the cutoff for
            // marking messages read, so the two updates agree.
            var currentDateTime = GenericMethods.GetUTCDateTime();
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                // IsSynced is reset to 0, so GetChatConversationsForSyncToServerAsync picks up the
                // new read time on the next sync.
                transaction.Execute("UPDATE ChatConversationModel SET MessageReadDateTime = ?, IsSynced = 0, LastModifiedOn = ? WHERE ConversationServerID = ?", currentDateTime, currentDateTime, conversationID);

                // Both updates share one transaction, so a conversation's read time and its
                // messages' read flags change together or not at all.
                transaction.Execute("UPDATE ChatModel SET IsRead = 1 WHERE ConversationId = ? AND IsRead = 0 AND MessageDateTime <= ?", conversationID, currentDateTime);
            });
        }

        /// <summary>
        /// Saves the chat attachment asynchronous.
        /// </summary>
        /// <param name="chatData">The chat data.</param>
        public async Task SaveChatAttachmentAsync(ChatModel chatData)
        {
            // Writes only the attachment columns and CreatedBy of the row with this MessageID.
            // When no row has that id, nothing changes.
            await DataBaseConnection.SqlConnection.ExecuteAsync("UPDATE ChatModel SET MessageAttachment = ?, CompressedAttachment = ?, AttachmentName = ?, CompressedAttachmentName = ?, CreatedBy = ? WHERE MessageID = ? ",
            chatData.MessageAttachment, chatData.CompressedAttachment, chatData.AttachmentName, chatData.CompressedAttachmentName, chatData.CreatedBy, chatData.MessageID);
        }

        /// <summary>
        /// Updates the chat converstaion sync status asynchronous.
        /// </summary>
        /// <param name="chatConversationDTO">The chats data.</param>
        public async Task UpdateChatConversationStatusAsync(ChatConversationDTO chatConversationDTO)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                // Only conversations the caller flagged IsSynced are marked as synced, matched by
                // ConversationServerID.
                foreach (var chatConversation in chatConversationDTO.Conversations.Where(c => c.IsSynced).ToList())
                {
                    transaction.Execute("UPDATE ChatConversationModel SET IsSynced = 1 WHERE ConversationServerID = ?", chatConversation.ConversationServerID);
                }
            });
        }

        /// <summary>
        /// Gets the Conversation Id
        /// </summary>
        /// <param name="providerChatID">providerId</param>               
        public async Task<long> GetConversationIdAsync(string providerChatID)
        {
            // Reads ConversationId from a synced message exchanged with providerChatID. Unsynced
            // messages are skipped because UpdateChatsSyncStatusAsync writes the server
            // ConversationId only when a message is synced. With no match, 0 is returned.
            var chat = await DataBaseConnection.SqlConnection.FindWithQueryAsync<ChatModel>("SELECT ConversationId FROM ChatModel WHERE IsSynced = 1 AND (SenderId = ? OR RecieverId = ?)", providerChatID, providerChatID);
            return chat == null ? 0 : chat.ConversationId;
        }
        #endregion
    }
}
