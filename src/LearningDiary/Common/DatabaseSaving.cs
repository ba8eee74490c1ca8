using System;
using System.Collections.Generic;
using GarraTro.RestModels;

namespace LearningDiary.Common
{
    /// <summary>
    /// Provides methods to save data to the local database
    /// </summary>
    public static class DatabaseSaving
    {
        /// <summary>
        /// Saves a resource to the database, sets ModifiedSinceLastSync to true and updates DateModifiedLocal to now.
        /// </summary>
        /// <param name="resource"></param>
        public static void SaveToDatabase(this Resource resource)
        {
            // Local records get negative IDs from Helpers.NextLocalId, so 0 means no ID was
            // assigned and the save is refused.
            if (resource.ResourceId == 0)
                throw new InvalidOperationException("ID needs to be set before save");

            resource.DateModifiedLocal = DateTime.Now;
            
            // DateCreated is set only on first save; later saves keep the original creation time.
            if (resource.DateCreated == DateTime.MinValue)
                resource.DateCreated = DateTime.Now;

            // This flag marks the record for the next sync, so every save sets it.
            resource.ModifiedSinceLastSync = true;

            //Does this record already exist in the database?
            if (App.Database.Find<Resource>(resource.ResourceId) != null)
            {
                //ensure version ID is carried over, as this won't have been serialised correctly if the caller is using
                //a readonly deserialised copy of the resource (ResourceWithProperties)
                resource.VersionId = App.Database.Get<Resource>(resource.ResourceId).VersionId;
            }

            // A new resource is inserted, an existing one replaced.
            App.Database.InsertOrReplace(resource, typeof(Resource));
        }

        /// <summary>
        /// Saves a resource to the database, deleting any existing property values for this resource, and inserting the new property values.
        /// Sets ModifiedSinceLastSync to true and updates DateModifiedLocal to now.
        /// </summary>
        /// <param name="resource"></param>
        /// <param name="propertyValues"></param>
        public static void SaveToDatabase(this Resource resource, List<PropertyValue> propertyValues)
        {
            if (resource.ResourceId == 0)
                throw new InvalidOperationException("ID needs to be set before save");

            resource.DateModifiedLocal = DateTime.Now;

            if (resource.DateCreated == DateTime.MinValue)
                resource.DateCreated = DateTime.Now;

            resource.ModifiedSinceLastSync = true;

            //Does this record already exist in the database?
            var existing = App.Database.Find<Resource>(resource.ResourceId);
            // Update keeps the existing row instead of deleting and reinserting it.
            if (existing != null)
            {
                //ensure version ID is carried over, as this won't have been serialised correctly if the caller is using
                //a readonly deserialised copy of the resource (ResourceWithProperties)
                resource.VersionId = existing.VersionId;

                //have to use Update instead of InsertOrReplace to avoid Delete, which USUALLY doesn't result in any issues, but 
                //sometimes for resources below causes error: 
                //"Additional information: DELETE FROM "Resource" WHERE "ResourceId" = ?; WHERE clause failed. Maybe IN clause is missing properties?"

                App.Database.Update(resource, typeof(Resource));
            }
            
            else
            {
                // A resource that was never saved is inserted with the ID the caller assigned.
                App.Database.Insert(resource, typeof(Resource));
            }

            // All old values are removed before the new set is inserted, so values dropped by the
            // caller do not survive.
            App.Database.Execute("DELETE FROM PropertyValue WHERE ResourceId=" + resource.ResourceId);

            // The values are inserted together in one transaction.
            App.Database.InsertAll(propertyValues, true);
        }


        /// <summary>
        /// Saves a tag to the database, sets ModifiedSinceLastSync to true and updates DateModifiedLocal to now.
        /// </summary>
        /// <param name="tag"></param>
        public static void SaveToDatabase(this Tag tag)
        {
            if (tag.TagId == 0)
                throw new InvalidOperationException("ID needs to be set before save");

            tag.DateModifiedLocal = DateTime.Now;

            if (tag.DateCreated == DateTime.MinValue)
                tag.DateCreated = DateTime.Now;

            tag.ModifiedSinceLastSync = true;

            // Tags are replaced whole, so the caller's copy must carry every field, including any
            // version ID.
            App.Database.InsertOrReplace(tag);
        }
    }
}
