/*
 * Published web content item with URL, summary, body, publication and promotion dates, placement
 * fields and tags.
 */
using System;

namespace GarraTro.RestModels
{
    /// <summary>
    /// sqlite-net stores this class in a table named "Resource", the same name the Resource class
    /// gets by default from its class name.
    /// </summary>
    [SQLite.Table("Resource")]
    public class WebResource
    {
        [SQLite.PrimaryKey]
        public int ResourceId { get; set; }
        public int TemplateId { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public string Summary { get; set; }
        public string Body { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateModified { get; set; }
        public DateTime? PromoteUntil { get; set; }
        public bool Deleted { get; set; }
        public int Type { get; set; }
        public DateTime? PublicationDate { get; set; }
        public string AppearsIn { get; set; }
        public int EmailType { get; set; }
        public bool HideFromLatest { get; set; }
        public string TagIds { get; set; }
        public int Rank { get; set; }
    }
}
