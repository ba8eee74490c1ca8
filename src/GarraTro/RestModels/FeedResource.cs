/*
 * Feed item as delivered by the server, keyed by ResourceId: title and body, added and modified
 * details as both strings and a DateTime, owning community, nested attachments and comments,
 * per-type reaction tallies, the requesting user's own reaction, a learning-entry total and flags
 * for editing and comments.
 */
using System;
using System.Collections.Generic;

namespace GarraTro.RestModels
{
    public class FeedResource
    {
        [SQLite.PrimaryKey]
        public int ResourceId { get; set; }

        public string Title { get; set; }
        public string Body { get; set; }

        public bool PaidForGroup { get; set; }
        public string AddedBy { get; set; }
        public string AddedDate { get; set; }
        public string ModifiedDateString { get; set; }
        public DateTime ModifiedDate { get; set; }
        public string ModifiedBy { get; set; }
        public string AddedDateTime { get; set; }
        public string Community_Title { get; set; }
        public int CommunityId { get; set; }
        public int Community_LogoId { get; set; }
        public List<Attachment> Attachments { get; set; }
        public List<Comment> Comments { get; set; }

        public List<ReactionCount> ReactionCounts { get; set; }
        public Reaction ReactionForUser { get; set; }

        public int LearningEntriesTotal { get; set; }

        public bool UserCanEdit { get; set; }

        public bool NoComments { get; set; }
    }
}
