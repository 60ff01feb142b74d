namespace TalmeDor.UK.Utilities
{
    /// <summary>
    /// Setting keys read through the enum name: ESettingsManagement.X.ToString() is the key "X".
    /// </summary>
    public enum ESettingsManagement
    {
        ProfessionalsProfileUrlWithoutBaseUrlKey,
        ProfilePicSizeKey,
        ProviderProfileUrlWithoutBaseUrlKey,
        UserProfileUrlKey
    }

    /// <summary>
    /// JSON property names of the user profile record: the member name is the key.
    /// </summary>
    public enum EUserProfileProperty
    {
        Address,
        DOB,
        Gender,
        ServerID,
        UserChatParticipantID,
        UserConversationContextMarker,
        UserCulture,
        UserEmail,
        UserFirstName,
        UserFullName,
        UserLanguage,
        UserLastName,
        UserLoginAlias,
        UserMiddleName,
        UserMobileNumber,
        UserName,
        UserPhotoBase64String,
        UserPhotoFileName,
        UserPhotoOperation,
        UserTimeZone
    }

    /// <summary>
    /// JSON property names of the provider and professional records: the member name is the key.
    /// </summary>
    public enum EProviderProfileProperty
    {
        _deleted,
        CanPatientStartCommunication,
        ChatAllowed,
        ChatParticipantID,
        Email,
        FullName,
        IsRelationExpired,
        Name,
        ParticipantIID,
        Phone,
        ProfessionalPhoto,
        ProviderID,
        ProviderPhone,
        ProviderType,
        RelationName
    }

    /// <summary>
    /// Record types written as the "type" of a JSON:API data node.
    /// </summary>
    public enum EXmlDbTypes
    {
        UserProfile
    }
}
