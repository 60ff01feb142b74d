using System;
using System.Collections.Generic;
using SQLite;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.Models
{
    /// <summary>
    /// A user: the patient's own profile or one of their care providers.
    /// </summary>
    public class UserModel : BaseDTO
    {
        /// <summary>
        /// Local id of the user.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public long UserId { get; set; }

        /// <summary>
        /// Server id of the user.
        /// </summary>
        public long ServerUserID { get; set; }

        /// <summary>
        /// Login name of the user.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Login alias of the user.
        /// </summary>
        public string UserLoginAlias { get; set; }

        /// <summary>
        /// E-mail address.
        /// </summary>
        public string UserEmail { get; set; }

        /// <summary>
        /// First name.
        /// </summary>
        public string UserFirstName { get; set; }

        /// <summary>
        /// Middle name.
        /// </summary>
        public string UserMiddleName { get; set; }

        /// <summary>
        /// Last name.
        /// </summary>
        public string UserLastName { get; set; }

        /// <summary>
        /// Full name.
        /// </summary>
        public string UserFullName { get; set; }

        /// <summary>
        /// Mobile number.
        /// </summary>
        public string UserMobileNumber { get; set; }

        /// <summary>
        /// Date of birth.
        /// </summary>
        public DateTimeOffset DOB { get; set; }

        /// <summary>
        /// Gender (M, F or I).
        /// </summary>
        public string Gender { get; set; }

        /// <summary>
        /// Address.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Profile photo.
        /// </summary>
        public byte[] UserPhoto { get; set; }

        /// <summary>
        /// Whether the photo changed since the last sync.
        /// </summary>
        public bool IsProfilePhotoUpdated { get; set; }

        /// <summary>
        /// Height of the user.
        /// </summary>
        public double UserHeight { get; set; }

        /// <summary>
        /// Unit of the height.
        /// </summary>
        public string HeightUnit { get; set; }

        /// <summary>
        /// Authentication status of the user.
        /// </summary>
        public string UserAuthStatus { get; set; }

        /// <summary>
        /// Preferred language.
        /// </summary>
        public string UserLanguage { get; set; }

        /// <summary>
        /// Culture of the user.
        /// </summary>
        public string UserCulture { get; set; }

        /// <summary>
        /// Time zone of the user.
        /// </summary>
        public string UserTimeZone { get; set; }

        /// <summary>
        /// Context marker of the user's last conversation.
        /// </summary>
        public string UserConversationContextMarker { get; set; }

        /// <summary>
        /// What is to be done with the photo on the server.
        /// </summary>
        public UserPhotoOperation UserPhotoOperation { get; set; }

        /// <summary>
        /// File name of the photo.
        /// </summary>
        public string UserPhotoFileName { get; set; }

        /// <summary>
        /// Type of the user (a UserType name).
        /// </summary>
        public string UserType { get; set; }

        /// <summary>
        /// Whether the patient may start a conversation with this provider.
        /// </summary>
        public bool CanPatientStartCommunication { get; set; }

        /// <summary>
        /// Whether the relation with this provider has expired.
        /// </summary>
        public bool IsRelationExpired { get; set; }

        /// <summary>
        /// Whether chatting with this provider is allowed.
        /// </summary>
        public bool IsChatAllowed { get; set; }

        /// <summary>
        /// Whether the user is deleted.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Whether the row is synced with the server.
        /// </summary>
        public bool IsSynced { get; set; }

        /// <summary>
        /// Chat id of the user.
        /// </summary>
        public string UserChatID { get; set; }

        /// <summary>
        /// Speciality of a provider.
        /// </summary>
        public string Speciality { get; set; }

        /// <summary>
        /// When the SMS code was last entered.
        /// </summary>
        public DateTimeOffset? SMSEnteredDateTime { get; set; }

        /// <summary>
        /// When the passcode was last set.
        /// </summary>
        public DateTimeOffset? PasscodeSetDateTime { get; set; }

        /// <summary>
        /// When the password was last set.
        /// </summary>
        public DateTimeOffset? PasswordSetDateTime { get; set; }

        /// <summary>
        /// When the user last logged in.
        /// </summary>
        public DateTimeOffset? LoginDateTime { get; set; }

        /// <summary>
        /// Initials of the full name.
        /// </summary>
        [Ignore]
        public string UserNameInitials { get; set; }

        /// <summary>
        /// Age in years.
        /// </summary>
        [Ignore]
        public string UserAge { get; set; }
    }

    /// <summary>
    /// A list of users.
    /// </summary>
    public class UserDTO : BaseDTO
    {
        /// <summary>
        /// The users.
        /// </summary>
        public List<UserModel> Users { get; set; }
    }

    /// <summary>
    /// One user preference (key and value) kept in the device preferences.
    /// </summary>
    public class UserPreferencesModel : BaseDTO
    {
        /// <summary>
        /// Key of the preference.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Value of the preference.
        /// </summary>
        public string Value { get; set; }
    }

    /// <summary>
    /// A list of user preferences.
    /// </summary>
    public class UserPreferencesDTO : BaseDTO
    {
        /// <summary>
        /// The preferences.
        /// </summary>
        public List<UserPreferencesModel> Preferences { get; set; }
    }
}
