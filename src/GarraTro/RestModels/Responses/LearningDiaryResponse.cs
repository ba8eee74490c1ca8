/*
 * Full diary sync payload bundling templates with their regions and properties, tags, resources
 * with their property values, attachments, appraisals, professions and the user, stamped with
 * ServerTime.
 */
using System.Collections.Generic;
using GarraTro.RestModels;

namespace GarraTro.RestModels.Responses
{
    public class LearningDiaryResponse : SyncedResponse
    {
        public List<Template> Templates { get; set; }
        public List<PropertyRegion> PropertyRegions { get; set; }
        public List<Property> Properties { get; set; }
        public List<Tag> Tags { get; set; }
        public List<Resource> Resources { get; set; }
        public List<PropertyValue> PropertyValues { get; set; }
        public List<Attachment> Attachments { get; set; }
        public List<Appraisal> Appraisals { get; set; }
        public List<Profession> Professions { get; set; }
        public User User { get; set; }
    }
}
