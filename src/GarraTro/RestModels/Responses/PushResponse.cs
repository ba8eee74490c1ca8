/*
 * Reply shapes for pushes and gets: PushResponse and GetResponse hold only outcome flags, while
 * ResourcePostResponse, TemplatesResponse and TagPostResponse also inherit ServerTime from
 * SyncedResponse.
 */
namespace GarraTro.RestModels.Responses
{
    public class PushResponse
    {
        public bool Success { get; set; }
        public bool ResourceNotRecognised { get; set; }
        public bool RemoteServerNotAvailable { get; set; }
    }

    public class GetResponse
    {
        public bool Success { get; set; }
        public bool UserNotRecognised { get; set; }
        public bool RemoteServerNotAvailable { get; set; }
    }

    public class ResourcePostResponse : SyncedResponse
    {
        /// <summary>
        /// Pairs the id sent by the client with the server-assigned id and version.
        /// </summary>
        public int LocalResourceId { get; set; }
        public int ServerResourceId { get; set; }
        public int ServerVersionId { get; set; }
        public bool WasConflict { get; set; }

        public string Status { get; set; }
    }

    /// <summary>
    /// Template structure only: templates, regions, properties and professions.
    /// </summary>
    public class TemplatesResponse : SyncedResponse
    {
        public System.Collections.Generic.List<Template> Templates { get; set; }
        public System.Collections.Generic.List<PropertyRegion> PropertyRegions { get; set; }
        public System.Collections.Generic.List<Property> Properties { get; set; }
        public System.Collections.Generic.List<Profession> Professions { get; set; }
    }

    public class TagPostResponse : SyncedResponse
    {
        /// <summary>
        /// Same local-to-server id pairing as ResourcePostResponse, for a tag.
        /// </summary>
        public int LocalTagId { get; set; }
        public int ServerTagId { get; set; }

        public bool WasConflict { get; set; }
        public string Status { get; set; }
    }
}
