/*
 * Bulk dev-note download with tags and attachments, and a post reply that pairs the locally used
 * note id with the server's id, plus a conflict flag and status.
 */
using System.Collections.Generic;
using GarraTro.RestModels;

namespace GarraTro.RestModels.Responses
{
    public class DevNotesResponse : SyncedResponse
    {
        public List<DevNote> DevNotes { get; set; }
        public List<Tag> Tags { get; set; }
        public List<Attachment> Attachments { get; set; }
    }

    public class DevNotePostResponse : SyncedResponse
    {
        public int LocalDevNoteId { get; set; }
        public int ServerDevNoteId { get; set; }

        public bool WasConflict { get; set; }
        public string Status { get; set; }
    }
}
