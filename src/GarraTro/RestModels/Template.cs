/*
 * Resource template definition keyed by TemplateId, with display names, alias, icon, type, weight,
 * timestamps, a soft-delete flag and an attachment flag.
 */
using System;

namespace GarraTro.RestModels
{
    public class Template
    {
        [SQLite.PrimaryKey]
        public int TemplateId { get; set; }
        public string Name { get; set; }
        public string OurName { get; set; }
        public string Alias { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public int Type { get; set; }
        public int Weight { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateModified { get; set; }
        public bool Deleted { get; set; }
        public bool HasAttachment { get; set; }
    }
}
