using System.Collections.Generic;
using System.Linq;
using GarraTro.RestModels;
using SQLite;

namespace LearningDiary.Common
{
    /// <summary>
    /// Provides methods to obtain data from the local database
    /// </summary>
    public static class DatabaseRetrieval
    {
        /// <summary>
        /// Returns the appraisal with the specified ID, or a blank new appraisal (ID of 0), if none is found with that ID
        /// </summary>
        /// <param name="AppraisalId"></param>
        /// <returns></returns>
        public static Appraisal GetAppraisal(int AppraisalId)
        {
            // Find returns null rather than throwing when no row matches, so a missing ID falls
            // through to a blank appraisal with ID 0.
            var appraisal = App.Database.Find<Appraisal>(AppraisalId);

            if (appraisal == null)
            {
                appraisal = new Appraisal();

                // A blank appraisal shows "None" as its year so callers can display it without a
                // null check.
                appraisal.AppraisalYear = "None";
            }

            return appraisal;
        }

        /// <summary>
        /// Returns all non-deleted tags from the database, sorted by title
        /// </summary>
        /// <returns></returns>
        public static List<Tag> AllRolesAndTags()
        {
            // Soft-deleted tags stay in the table so the deletion can be synced, and are filtered
            // out here.
            var query = App.Database.Table<Tag>().Where(t => t.Deleted == false).OrderBy(t => t.Title);

            return query.ToList();
        }

        /// <summary>
        /// Return all templates from the database, sorted by weight
        /// </summary>
        /// <returns></returns>
        public static List<Template> AllTemplates()
        {
            var query = App.Database.Table<Template>().OrderBy(t => t.Weight);

            return query.ToList();
        }

        /// <summary>
        /// Return all professions from the database, in alphabetical order (except those with a name beginning with Other, which are sorted to the end)
        /// </summary>
        /// <returns></returns>
        public static List<Profession> Professions()
        {
            var query = App.Database.Table<Profession>();

            var professions = query.ToList();

            // Sorting happens in memory because NameForSorting is computed, not a column, so
            // SQLite-net cannot translate it to SQL.
            return professions.OrderBy(p => p.NameForSorting).ToList();
        }

        /// <summary>
        /// Returns the profession with the specified ID, or a blank new profession (profession ID of 0), if none is found with that ID
        /// </summary>
        /// <param name="ProfessionId"></param>
        /// <returns></returns>
        public static Profession GetProfession(int ProfessionId)
        {
            var profession = App.Database.Find<Profession>(ProfessionId);

            return profession ?? new Profession();
        }


        /// <summary>
        /// Returns the resource with the specified ID, or a blank new resource (resource ID of 0), if none is found with that ID
        /// </summary>
        /// <param name="ResourceId"></param>
        /// <returns></returns>
        public static Resource GetResource(int ResourceId)
        {
            var resource = App.Database.Find<Resource>(ResourceId);

            return resource ?? new Resource();
        }

        /// <summary>
        /// Returns the template with the specified ID; throws if none is found with that ID
        /// </summary>
        /// <param name="TemplateId"></param>
        /// <returns></returns>
        public static Template GetTemplate(int TemplateId)
        {
            // Get throws when no row matches, unlike Find in the methods above, so callers must
            // pass an existing template ID.
            return App.Database.Get<Template>(TemplateId);
        }

        /// <summary>
        /// Return the tag with the specified ID; throws if none is found with that ID
        /// </summary>
        /// <param name="TagId"></param>
        /// <returns></returns>
        public static Tag GetTag(int TagId)
        {
            return App.Database.Get<Tag>(TagId);
        }

        /// <summary>
        /// Returns all non-deleted property regions for the specified template, in the order they should be displayed
        /// </summary>
        /// <param name="templateId"></param>
        /// <returns></returns>
        public static List<PropertyRegion> PropertyRegionsForTemplate(int templateId)
        {
            var query = App.Database.Table<PropertyRegion>().Where(r => r.TemplateId == templateId && r.Deleted == false).OrderBy(r => r.Weight);

            return query.ToList();
        }

        /// <summary>
        /// Returns all non-deleted properties for the specified template, in the order they should be displayed. If includedHidden is true, also include hidden properties. If false, just include visible ones.
        /// </summary>
        /// <param name="templateId"></param>
        /// <returns></returns>
        public static List<Property> PropertiesForTemplate(int templateId, bool includeHidden = false)
        {
            // With includeHidden true the hidden test is skipped, so hidden and visible properties
            // both come back, still ordered by Weight.
            var query = App.Database.Table<Property>().Where(p => p.TemplateId == templateId && p.Deleted == false &&
                (includeHidden || p.Hidden == false) ).OrderBy(p => p.Weight);

            return query.ToList();
        }

        /// <summary>
        /// Returns all values for the specified resource
        /// </summary>
        /// <param name="resourceId"></param>
        /// <returns></returns>
        public static List<PropertyValue> ValuesForResource(int resourceId)
        {
            var query = App.Database.Table<PropertyValue>().Where(v => v.ResourceId == resourceId);

            return query.ToList();
        }

        /// <summary>
        /// Converts a list of resources to the equivalent list of ResourceWithProperties, populating their PropertyValues with those associated with each resource
        /// </summary>
        /// <param name="resources"></param>
        /// <returns></returns>
        public static List<ResourceWithProperties> ResourcesToResourcesWithProperties(List<Resource> resources)
        {
            var resourcesWithProperties = new List<ResourceWithProperties>();

            // The IN clause would be "IN ()" for an empty list, so the query only runs when there
            // is at least one resource.
            if (resources.Any())
            {
                // The IDs are integers joined straight into the SQL, e.g. resources 5, -2 and 7
                // give "IN (5,-2,7)"; negative local IDs are valid here.
                var valueSql = "SELECT v.ResourceId, v.PropertyId, v.ValueInt, v.ValueDate, v.ValueString FROM PropertyValue v WHERE v.ResourceId IN (" +
                               string.Join(",", resources.Select(r => r.ResourceId)) + ") ";

                //this is more efficient than using LINQ for so many values

                var allProperties = App.Database.Table<Property>().Where(p => p.Deleted == false).ToList();
                // One query for all values, then in-memory grouping per resource, avoids one
                // database round trip per resource.
                var allValues = App.Database.Query<PropertyValue>(valueSql);

                foreach (var r in resources)
                {
                    var rp = new ResourceWithProperties(r);

                    // Each resource gets only the non-deleted properties of its own template and
                    // only its own values.
                    rp.SetProperties(allProperties.Where(p => p.TemplateId == rp.TemplateId).ToList(),
                                     allValues.Where(pv => pv.ResourceId == rp.ResourceId).ToList());

                    resourcesWithProperties.Add(rp);
                }
            }

            return resourcesWithProperties;
        }


    }
}
