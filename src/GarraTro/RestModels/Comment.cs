/*
 * Row for one comment on a resource, keyed by CommentId; besides the raw creation time it carries
 * two preformatted date strings and the author's display name.
 */
using System;

namespace GarraTro.RestModels
{
    public class Comment
    {
        [SQLite.PrimaryKey]
        public int CommentId { get; set; }
        public int ResourceId { get; set; }
        public int UserId { get; set; }
        public int OriginalCommentId { get; set; }
        public DateTime DateCreated { get; set; }
        public string DateCreated_Abbr { get; set; }
        public string DateCreated_Full { get; set; }

        public string Body { get; set; }
        public string User_Name { get; set; }
    }
}
