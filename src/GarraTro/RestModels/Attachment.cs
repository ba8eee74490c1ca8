using System;

namespace GarraTro.RestModels
{
    /// <summary>
    /// Attachment metadata linked to a dev note or resource by id; Size is an int count.
    /// </summary>
    public class Attachment
    {
        [SQLite.PrimaryKey]
        public int AttachmentId { get; set; }
        public int DevNoteId { get; set; }
        public int ResourceId { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public int Size { get; set; }
        public DateTime Stamp { get; set; }
        public bool Deleted { get; set; }

        // just for entire sync response, not stored on device or server
        public string Base64Data { get; set; }

    }
}
