/*
 * Simple CPD record keyed by LocalId and owned by UserId; Date and Credits are nullable so an
 * entry can lack them, and attachments travel nested with it.
 */
using System;
using System.Collections.Generic;

namespace GarraTro.RestModels
{
    public class GenericCPD
    {
        [SQLite.PrimaryKey]
        public int LocalId { get; set; }
        public int UserId { get; set; }
        public string Title { get; set; }
        public DateTime? Date { get; set; }
        public string Learning { get; set; }
        public string Reflection { get; set; }
        public string Description { get; set; }
        public decimal? Credits { get; set; }
        public List<Attachment> Attachments { get; set; }
    }
}
