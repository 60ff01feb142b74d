using System;
using System.Collections.Generic;
using SQLite;
using Xamarin.Forms;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.Models
{
    /// <summary>
    /// A diary entry stored in the DiaryModel table, with the texts the diary screens show.
    /// </summary>
    public class DiaryModel : BaseDTO
    {
        /// <summary>
        /// Local key of the entry.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int EntryID { get; set; }

        /// <summary>
        /// Id of the entry on the server; 0 until it is uploaded.
        /// </summary>
        public int ServerID { get; set; }

        /// <summary>
        /// Text of the entry.
        /// </summary>
        public string EntryNote { get; set; }

        /// <summary>
        /// Mood chosen for the entry.
        /// </summary>
        public DiaryMoods EntryMood { get; set; }

        /// <summary>
        /// Date and time of the entry, stored in UTC.
        /// </summary>
        public DateTimeOffset DateTime { get; set; }

        /// <summary>
        /// File name of the attached photo.
        /// </summary>
        public string DiaryAttachmentName { get; set; }

        /// <summary>
        /// Bytes of the attached photo.
        /// </summary>
        public byte[] DiaryAttachment { get; set; }

        /// <summary>
        /// Bytes of the compressed copy of the photo.
        /// </summary>
        public byte[] DiaryCompressedAttachment { get; set; }

        /// <summary>
        /// File name of the compressed copy.
        /// </summary>
        public string DiaryCompressedAttachmentName { get; set; }

        /// <summary>
        /// Photo operation still to send to the server ("Upload", "Delete" or empty).
        /// </summary>
        public string PatientDiaryPhotoOperation { get; set; }

        /// <summary>
        /// Whether the entry is known to the server.
        /// </summary>
        public bool IsSynced { get; set; }

        /// <summary>
        /// Whether the entry is deleted and waits for the server to confirm.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// First two characters of the day-name date.
        /// </summary>
        [Ignore]
        public string DiaryDateString { get; set; }

        /// <summary>
        /// Date header of the day the entry belongs to.
        /// </summary>
        [Ignore]
        public string DiaryDayHeaderDate { get; set; }

        /// <summary>
        /// Time of the entry formatted for display.
        /// </summary>
        [Ignore]
        public string DiaryTimeString { get; set; }

        /// <summary>
        /// Day part of the day-name date.
        /// </summary>
        [Ignore]
        public string DayString { get; set; }

        /// <summary>
        /// Embedded image path of the mood icon.
        /// </summary>
        [Ignore]
        public string MoodIcon { get; set; }

        /// <summary>
        /// Tint of the mood icon.
        /// </summary>
        [Ignore]
        public Color IconColor { get; set; }
    }

    /// <summary>
    /// Diary entries grouped under one date title.
    /// </summary>
    public class DiaryGroupModel : List<DiaryModel>
    {
        /// <summary>
        /// Title of the group.
        /// </summary>
        public string Title { get; set; }
    }

    /// <summary>
    /// Diary entries moved between the server, the service, the database and the diary screens.
    /// </summary>
    public class DiaryDTO : BaseDTO
    {
        /// <summary>
        /// The entries.
        /// </summary>
        public List<DiaryModel> Diaries { get; set; }

        /// <summary>
        /// Entries grouped for the time line.
        /// </summary>
        public List<DiaryGroupModel> DiaryGroupList { get; set; }

        /// <summary>
        /// Entries grouped per day for the day view.
        /// </summary>
        public List<List<DiaryModel>> DiaryGroups { get; set; }

        /// <summary>
        /// Tab settings, each "ResourceKey:value".
        /// </summary>
        public List<string> TabSettings { get; set; }

        /// <summary>
        /// Resource key and text of each tab.
        /// </summary>
        public List<KeyValuePair<string, string>> DiaryResourceKeys { get; set; }
    }
}
