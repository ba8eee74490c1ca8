/*
 * Core diary entry type plus two wrappers built from it. ResourceWithProperties copies a Resource
 * and, via SetProperties, merges template field definitions with stored values into
 * PropertyWithValue items that GetValue reads by Primitive. ResourceWithValues pairs a Resource
 * with its raw PropertyValue list for transfer, and SpecifyDateTimeKindsForSerialization marks
 * those dates as UTC before sending.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarraTro.RestModels
{
    public class Resource
    {
        [SQLite.PrimaryKey]
        public int ResourceId { get; set; }
        public int VersionId { get; set; }
        public int TemplateId { get; set; }
        public string Title { get; set; }
        public int AppraisalId { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateModifiedServer { get; set; }
        public DateTime DateModifiedLocal { get; set; }
        public bool Deleted { get; set; }
        public string TagIds { get; set; }
        public int Rank { get; set; }

        public bool ModifiedSinceLastSync { get; set; }

        // Convert TagIds string of comma-separated values to an array of integers for easier Tag manipulation
        public int[] TagIdsArray
        {
            get
            {
                // Null or empty TagIds gives an empty array; "2,9" gives {2, 9}; a piece that is
                // not an integer makes Convert.ToInt32 throw.
                if (string.IsNullOrEmpty(TagIds)) return new int[0];
                return TagIds.Split(',').Select(a => Convert.ToInt32(a)).ToArray();
            }
        }

        public Resource()
        {
        }
        
        public Resource(int templateId)
        {
            TemplateId = templateId;
        }
    }

    public class ResourceWithProperties : Resource
    {
        public List<PropertyWithValue> Properties { get; set; }

        public DateTime DateForDisplay { get; set; }

        /// <summary>
        /// Field-by-field copy of the given resource; Properties stays null until SetProperties is
        /// called.
        /// </summary>
        public ResourceWithProperties(Resource resource)
        {
            ResourceId = resource.ResourceId;
            VersionId = resource.VersionId;
            TemplateId = resource.TemplateId;
            Title = resource.Title;
            AppraisalId = resource.AppraisalId;
            DateCreated = resource.DateCreated;
            DateModifiedServer = resource.DateModifiedServer;
            DateModifiedLocal = resource.DateModifiedLocal;
            Deleted = resource.Deleted;
            TagIds = resource.TagIds;
            Rank = resource.Rank;
            ModifiedSinceLastSync = resource.ModifiedSinceLastSync;
        }

        /// <summary>
        /// Rebuilds Properties in the order of the given definitions, pairing each with the first
        /// value whose PropertyId matches; values is not filtered by ResourceId, so it must hold
        /// only this resource's values.
        /// </summary>
        public void SetProperties(List<Property> properties, List<PropertyValue> values)
        {
            Properties = new List<PropertyWithValue>();
            foreach (var property in properties)
            {
                PropertyWithValue pv = new PropertyWithValue();
                pv.PropertyId = property.PropertyId;
                pv.TemplateId = property.TemplateId;
                pv.Alias = property.Alias;
                pv.Name = property.Name;
                pv.PropertyRegionId = property.PropertyRegionId;
                pv.Editor = property.Editor;
                pv.OptionValue = property.OptionValue;
                pv.Primitive = property.Primitive;
                pv.Type = property.Type;
                pv.Description = property.Description;
                pv.Help = property.Help;
                pv.Weight = property.Weight;
                pv.Deleted = property.Deleted;
                pv.Hidden = property.Hidden;

                var value = values.Where(v => v.PropertyId == pv.PropertyId).FirstOrDefault();
                // With no matching value the three value fields stay null, so GetValue later
                // yields 0, 0m, false, null or null depending on Primitive.
                if (value != null)
                {
                    pv.ValueInt = value.ValueInt;
                    pv.ValueString = value.ValueString;
                    pv.ValueDate = value.ValueDate;
                }

                Properties.Add(pv);

                // Only a property aliased "Date" that has a date sets DateForDisplay; if several
                // qualify the last one wins, and if none does it keeps its prior value.
                if (pv.ValueDate.HasValue && pv.Alias == "Date") DateForDisplay = pv.ValueDate.Value;
            }
        }

        public class PropertyWithValue : Property
        {
            public int ResourceId { get; set; }
            public decimal? ValueInt { get; set; }
            public string ValueString { get; set; }
            public DateTime? ValueDate { get; set; }
            
            /// <summary>
            /// Boxes the stored value by Primitive: "Int" truncates ValueInt, so 2.7 becomes 2;
            /// "Boolean" is true only when ValueInt is exactly 1; "Date" may return null; other
            /// primitives return ValueString.
            /// </summary>
            public object GetValue()
            {
                if (Primitive == "Int") return ValueInt.HasValue ? (int)ValueInt.Value : 0;
                if (Primitive == "Decimal") return ValueInt.HasValue ? (decimal)ValueInt.Value : 0m;
                if (Primitive == "Boolean") return ValueInt.HasValue ? ValueInt.Value == 1 : false;
                if (Primitive == "Date") return ValueDate;
                return ValueString;
            }
        }
    }

    public class ResourceWithValues : Resource
    {
        public List<PropertyValue> Values { get; set; }

        public ResourceWithValues()
        {
            // For deserialising into this
        }

        /// <summary>
        /// Copies the resource's fields and keeps a reference to the given list, so later changes
        /// to that list or its PropertyValue objects show through Values.
        /// </summary>
        public ResourceWithValues(Resource resource, List<PropertyValue> values)
        {
            ResourceId = resource.ResourceId;
            VersionId = resource.VersionId;
            TemplateId = resource.TemplateId;
            Title = resource.Title;
            AppraisalId = resource.AppraisalId;
            DateCreated = resource.DateCreated;
            DateModifiedServer = resource.DateModifiedServer;
            DateModifiedLocal = resource.DateModifiedLocal;
            Deleted = resource.Deleted;
            TagIds = resource.TagIds;
            ModifiedSinceLastSync = resource.ModifiedSinceLastSync;

            Values = values;
        }

        /// <summary>
        /// Relabels each non-null ValueDate as UTC in place without changing its clock time, so
        /// 09:00 stays 09:00 but is then written as UTC; Values must be set, and the caller's
        /// PropertyValue objects change too.
        /// </summary>
        public void SpecifyDateTimeKindsForSerialization()
        {
            foreach (var v in Values.Where(v => v.ValueDate.HasValue))
            {
                v.ValueDate = DateTime.SpecifyKind(v.ValueDate.Value, DateTimeKind.Utc);
            }
        }
    }
}
