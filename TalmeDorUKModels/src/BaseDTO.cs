using System;
using SQLite;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.Models
{
    /// <summary>
    /// Base of every data transfer object: carries the result of an operation instead of an exception.
    /// Models stored as tables derive from it too; CreatedOn, LastModifiedOn, RecordCount and CreatedBy become columns.
    /// </summary>
    public class BaseDTO
    {
        /// <summary>
        /// Result code of the operation; NoError when it succeeded.
        /// </summary>
        [Ignore]
        public ErrorCodes ErrorCode { get; set; }

        /// <summary>
        /// Description of the error, or a text result some operations return.
        /// </summary>
        [Ignore]
        public string ErrorDescription { get; set; }

        /// <summary>
        /// Number of records the operation read or changed, or an id passed along. A column, so
        /// count queries can select into it (COUNT(...) AS RecordCount).
        /// </summary>
        public long RecordCount { get; set; }

        /// <summary>
        /// Who or what started the operation (a page or a user name). A column: FileModel and ChatModel
        /// store it, and queries select into it (SenderId AS CreatedBy).
        /// </summary>
        public string CreatedBy { get; set; }

        /// <summary>
        /// Date and time the operation's data was created.
        /// </summary>
        public DateTimeOffset? CreatedOn { get; set; }

        /// <summary>
        /// Date and time the operation's data was last changed.
        /// </summary>
        public DateTimeOffset LastModifiedOn { get; set; }

        /// <summary>
        /// Who or what last changed the data, or a text some screens pass along.
        /// </summary>
        [Ignore]
        public string LastModifiedBy { get; set; }
    }
}
