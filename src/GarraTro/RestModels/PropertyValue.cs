/*
 * Stored value of one property for one resource; it has no primary key, and numbers and booleans
 * share the decimal ValueInt.
 */
using System;

namespace GarraTro.RestModels
{
    public class PropertyValue
    {
        [SQLite.Indexed]
        public int ResourceId { get; set; }

        [SQLite.Indexed]
        public int PropertyId { get; set; }

        public decimal? ValueInt { get; set; }
        public string ValueString { get; set; }
        public DateTime? ValueDate { get; set; }
    }
}
