/*
 * One user's reaction of a given type, keyed by a string ReactionId and stamped with time and
 * display name.
 */
using System;

namespace GarraTro.RestModels
{
    public class Reaction
    {
        [SQLite.PrimaryKey]
        public string ReactionId { get; set; }
        public int UserId { get; set; }
        public int ReactionType { get; set; }
        public DateTime Stamp { get; set; }

        public string User_Name { get; set; }
    }
}
