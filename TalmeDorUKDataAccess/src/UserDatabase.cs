/*
 * Reads and writes UserModel rows through the SqlConnection reached via the inherited
 * DataBaseConnection. Saves and the timestamp update run inside RunInTransactionAsync and pass its
 * synchronous connection to the private SaveUserData, which does the insert-or-update work, so a
 * throw from any row rolls back the whole batch. A Patient-typed row is looked up by type alone,
 * so the save path only inserts one when no Patient row exists yet; other types are matched by
 * ServerUserID and type. Most reads skip rows with IsDeleted set, but the sync-to-server lookup
 * does not.
 */
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using System.Threading.Tasks;

namespace TalmeDor.UK.DataAccess
{
    public class UserDatabase : BaseDatabase
    {
        /// <summary>
        /// Saves every user in the DTO inside one transaction, so if one save throws, the whole
        /// batch rolls back and ErrorCode is never set to NoError.
        /// </summary>
        public async Task SaveUserDataAsync(UserDTO userData, bool isProfessional)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                // A null Users list throws here, inside the transaction. The same isProfessional
                // flag is passed for every user, so the whole batch gets one update column set.
                foreach(UserModel user in userData.Users)
                {
                    SaveUserData(transaction, user, isProfessional);
                }
            });
            userData.ErrorCode = ErrorCodes.NoError;
        }

        /// <summary>
        /// Saves a single user with isProfessional false, so an existing row gets the full
        /// non-professional column update.
        /// </summary>
        public async Task SaveUserDataAsync(UserModel userData)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                SaveUserData(transaction, userData, false);
            });

            userData.ErrorCode = ErrorCodes.NoError;
        }

        public async Task UpdateUserProfileSyncStatusAsync(UserModel userData)
        {
            // QueryAsync runs the UPDATE and its empty result is discarded. The row is found by
            // local UserId, IsSynced is forced to 1, and the photo flag is copied from the model.
            await DataBaseConnection.SqlConnection.QueryAsync<UserModel>("UPDATE UserModel SET IsSynced = 1, " +
                                                                            "IsProfilePhotoUpdated = ? WHERE UserId = ?",
                                                                            userData.IsProfilePhotoUpdated, userData.UserId);
        }

        /// <summary>
        /// Runs on the caller's transaction connection and holds no transaction of its own, so it
        /// must be called inside RunInTransactionAsync. The steps are a delete shortcut, a lookup,
        /// then either an insert or an update.
        /// </summary>
        private void SaveUserData(SQLite.SQLiteConnection transaction, UserModel user, bool isProfessional)
        {
            // A deleted user with a blank or Professional type only gets IsDeleted and
            // LastModifiedOn written, matched by ServerUserID with no type filter, and is never
            // inserted when no row matches. A deleted Patient falls through to the normal save,
            // which writes IsDeleted with the other columns.
            if ((string.IsNullOrWhiteSpace(user.UserType) || (user.UserType == UserType.Professional.ToString())) && user.IsDeleted)
            {
                transaction.Execute("UPDATE UserModel SET IsDeleted=?,LastModifiedOn=? WHERE ServerUserID = ?",
                                                                                user.IsDeleted, GenericMethods.GetUTCDateTime(), user.ServerUserID);

                return;
            }

            // FindWithQuery returns the first matching row or null. A Patient matches any existing
            // Patient row whatever its ServerUserID; e.g. a Professional with ServerUserID 42
            // matches only the Professional row whose ServerUserID is 42.
            UserModel searchedUser = user.UserType == UserType.Patient.ToString()
                                     ? transaction.FindWithQuery<UserModel>("SELECT * FROM UserModel WHERE UserType = ?", user.UserType)
                                     : transaction.FindWithQuery<UserModel>("SELECT * FROM UserModel WHERE ServerUserID = ? AND UserType = ?",
                                                                             user.ServerUserID, user.UserType);

            if (searchedUser == null)
            {
                // UserId and IsSynced are left out of the column list, so they take whatever the
                // table supplies; CreatedOn and LastModifiedOn come from two separate clock reads.
                transaction.Execute("INSERT INTO UserModel (ServerUserID, UserName, UserLoginAlias, UserEmail, UserFirstName, UserMiddleName, UserLastName, UserFullName, UserMobileNumber, DOB, Gender, Address," +
                    "UserPhoto, IsProfilePhotoUpdated, UserHeight, HeightUnit, UserAuthStatus, UserLanguage, UserCulture, UserTimeZone, UserConversationContextMarker, UserPhotoOperation, UserPhotoFileName," +
                    "UserType, CanPatientStartCommunication, IsRelationExpired, IsChatAllowed, IsDeleted, SMSEnteredDateTime,UserChatID,Speciality,PasscodeSetDateTime, PasswordSetDateTime,LoginDateTime,CreatedOn, LastModifiedOn)" +
                    "VALUES(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)", user.ServerUserID, user.UserName,
                                                                       user.UserLoginAlias, user.UserEmail, user.UserFirstName, user.UserMiddleName, user.UserLastName, user.UserFullName,
                                                                       user.UserMobileNumber, user.DOB, user.Gender, user.Address, user.UserPhoto, user.IsProfilePhotoUpdated, user.UserHeight, user.HeightUnit,
                                                                       user.UserAuthStatus, user.UserLanguage, user.UserCulture, user.UserTimeZone, user.UserConversationContextMarker, user.UserPhotoOperation, user.UserPhotoFileName,
                                                                       user.UserType, user.CanPatientStartCommunication, user.IsRelationExpired,user.IsChatAllowed,user.IsDeleted, user.SMSEnteredDateTime,user.UserChatID, user.Speciality,user.PasscodeSetDateTime,user.PasswordSetDateTime,user.LoginDateTime,
                                                                       GenericMethods.GetUTCDateTime(), GenericMethods.GetUTCDateTime());
            }
            else
            {
                // Both updates target the found row by its local UserId, which lets ServerUserID
                // itself be rewritten. The professional branch writes only these nine columns and
                // keeps every other stored value.
                if (isProfessional)
                {
                    transaction.Execute("UPDATE UserModel SET IsDeleted = ?,UserEmail =?,ServerUserID = ?,UserPhoto = ?,Speciality = ?," +
                    "UserFullName = ?,UserMobileNumber = ?,IsSynced = ?,LastModifiedOn = ? WHERE UserId = ?",
                    user.IsDeleted, user.UserEmail, user.ServerUserID, user.UserPhoto, user.Speciality,
                    user.UserFullName, user.UserMobileNumber, user.IsSynced, GenericMethods.GetUTCDateTime(),searchedUser.UserId);
                }
                else
                {
                    // UserName, UserType, LoginDateTime, PasscodeSetDateTime, PasswordSetDateTime,
                    // SMSEnteredDateTime and CreatedOn are not written here, so they keep their
                    // stored values; every listed column is overwritten, including with nulls or
                    // defaults from the model.
                    transaction.Execute("UPDATE UserModel SET IsDeleted = ?,IsRelationExpired = ?, IsChatAllowed = ?, CanPatientStartCommunication = ?,UserEmail =?,DOB = ?,Gender = ?," +
                    "Address = ?,ServerUserID = ?,UserAuthStatus = ?,UserHeight = ?,UserLanguage = ?,UserMobileNumber = ?,UserPhoto = ?,Speciality = ?,UserLoginAlias = ?,UserFirstName = ?," +
                    "UserMiddleName = ?,UserLastName = ?, UserFullName = ? ,IsProfilePhotoUpdated = ?,HeightUnit = ?,UserCulture = ?,UserTimeZone = ?,UserConversationContextMarker = ?," +
                    "UserPhotoFileName = ?,UserPhotoOperation = ?,UserChatID = ?,IsSynced = ?,LastModifiedOn = ? WHERE UserId = ?",
                    user.IsDeleted, user.IsRelationExpired, user.IsChatAllowed, user.CanPatientStartCommunication, user.UserEmail, user.DOB, user.Gender,
                    user.Address, user.ServerUserID, user.UserAuthStatus, user.UserHeight, user.UserLanguage, user.UserMobileNumber, user.UserPhoto, user.Speciality,
                    user.UserLoginAlias, user.UserFirstName, user.UserMiddleName, user.UserLastName, user.UserFullName, user.IsProfilePhotoUpdated, user.HeightUnit,
                    user.UserCulture, user.UserTimeZone, user.UserConversationContextMarker, user.UserPhotoFileName, user.UserPhotoOperation, user.UserChatID,
                    user.IsSynced, GenericMethods.GetUTCDateTime(), searchedUser.UserId);
                }
            }
        }

        /// <summary>
        /// Stamps the login, passcode or SMS time on the user with this name. If there is no such
        /// user, only a login writes a Self row: a new one, or the one Self row already kept,
        /// cleared and given this name. Passcode and SMS times for an unknown user are dropped
        /// without error.
        /// </summary>
        public async Task UpdateUserDataAsync(string userName, UpdateUserDataFor updateTimeFor, BaseDTO result)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                // The lookup has no type or IsDeleted filter, so a soft-deleted row with this name
                // still counts as found.
                UserModel user = transaction.FindWithQuery<UserModel>("SELECT * FROM UserModel WHERE UserName = ?", userName);

                if (user != null)
                {
                    // Each update hits every row with this name; an enum value other than these
                    // three writes nothing but still reports NoError.
                    switch (updateTimeFor)
                    {
                        case UpdateUserDataFor.LoginDateTime:
                            transaction.Execute("UPDATE UserModel SET LoginDateTime = ? WHERE UserName = ?", GenericMethods.GetUTCDateTime(), userName);
                            break;
                        case UpdateUserDataFor.PasscodeSetDateTime:
                            transaction.Execute("UPDATE UserModel SET PasscodeSetDateTime = ? WHERE UserName = ?", GenericMethods.GetUTCDateTime(), userName);
                            break;
                        case UpdateUserDataFor.SMSEnteredDateTime:
                            transaction.Execute("UPDATE UserModel SET SMSEnteredDateTime = ? WHERE UserName = ?", GenericMethods.GetUTCDateTime(), userName);
                            break;
                    }
                }
                else
                {
                    if (updateTimeFor == UpdateUserDataFor.LoginDateTime)
                    {
                        // SaveUserData matches the Self row by type, and its update writes neither the
                        // name nor the login time, so a Self row kept for another name takes them here.
                        transaction.Execute("UPDATE UserModel SET UserName = ?, LoginDateTime = ? WHERE UserType = ?", userName, GenericMethods.GetUTCDateTime(), UserType.Patient.ToString());
                        // The new model carries only name, type and login time, so if a Patient
                        // row exists, the full update overwrites its other written columns with
                        // the model's defaults; if none exists, the insert path adds one stamped
                        // with this login time.
                        SaveUserData(transaction, new UserModel { UserName = userName, UserType = UserType.Patient.ToString(), LoginDateTime = GenericMethods.GetUTCDateTime() }, false);
                    }
                }

                // Set inside the callback, so it is reached even when no row matched and nothing
                // was written.
                result.ErrorCode = ErrorCodes.NoError;
            });
        }

        public async Task GetUserDataAsync(UserDTO userDetails, UserType userTypes)
        {
            // The enum is compared by its name string and soft-deleted rows are excluded; the
            // query result replaces any list already on the DTO.
            userDetails.Users = await DataBaseConnection.SqlConnection.QueryAsync<UserModel>("SELECT * FROM UserModel WHERE UserType = ? AND IsDeleted = 0", userTypes.ToString());
        }

        public async Task GetProvidersDataAsync(UserDTO providerDetails)
        {
            UserType userType = UserType.Professional;

            // Keeps only professionals a patient may contact: communication allowed, relation not
            // expired and not deleted.
            providerDetails.Users = await DataBaseConnection.SqlConnection.QueryAsync<UserModel>("SELECT * FROM UserModel WHERE UserType = ? " +
                                                                                                                                    "AND CanPatientStartCommunication = 1 AND IsRelationExpired = 0 AND IsDeleted = 0",
                                                                                                                                        userType.ToString());
        }

        /// <summary>
        /// Precedence is chat id, then user name, then server id: a non-blank userChatId ignores
        /// all other arguments, and e.g. userId 7 with userName "a" searches by name only. AllTypes
        /// drops the type filter. Returns the first non-deleted match or null.
        /// </summary>
        public async Task<UserModel> GetUserDataAsync(long userId = 0, string userName = null, UserType userType = UserType.AllTypes, string userChatId = null)
        {
            if(!string.IsNullOrWhiteSpace(userChatId))
            {
                return await DataBaseConnection.SqlConnection.FindWithQueryAsync<UserModel>("SELECT * FROM UserModel WHERE UserChatID = ? AND IsDeleted = ?", userChatId, false);
            }

            UserModel user;

            if (userType == UserType.AllTypes)
            {
                if(string.IsNullOrWhiteSpace(userName))
                {
                    // userId is compared with ServerUserID, not the local UserId; with the default
                    // 0 and no name, this searches for ServerUserID 0.
                    user = await DataBaseConnection.SqlConnection.FindWithQueryAsync<UserModel>("SELECT * FROM UserModel WHERE ServerUserID = ? AND IsDeleted = ?", userId, false);
                }
                else
                {
                    user = await DataBaseConnection.SqlConnection.FindWithQueryAsync<UserModel>("SELECT * FROM UserModel WHERE UserName = ? AND IsDeleted = ?", userName, false);
                }
                
                return user;
            }
            else
            {
                if (string.IsNullOrWhiteSpace(userName))
                {
                    user = await DataBaseConnection.SqlConnection.FindWithQueryAsync<UserModel>("SELECT * FROM UserModel WHERE ServerUserID = ? AND UserType = ? AND IsDeleted = ?",
                                                                                                                                                userId, userType.ToString(), false);
                }
                else
                {
                    user = await DataBaseConnection.SqlConnection.FindWithQueryAsync<UserModel>("SELECT * FROM UserModel WHERE UserName = ? AND UserType = ? AND IsDeleted = ?",
                                                                                                                                                userName, userType.ToString(), false);
                }

                return user;
            }
        }

        public async Task<UserModel> GetUserProfileForSyncToServerAsync(UserType userType)
        {
            // Returns only the first unsynced row of this type, deleted or not, or null when every
            // row is synced.
            return await DataBaseConnection.SqlConnection.FindWithQueryAsync<UserModel>("SELECT * FROM UserModel WHERE IsSynced = 0 AND UserType = ?", userType.ToString());
        }
    }
}
