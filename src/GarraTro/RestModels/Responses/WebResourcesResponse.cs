/*
 * Sync reply listing web resources with the tags and attachments that go with them.
 */
using System.Collections.Generic;
using GarraTro.RestModels;

namespace GarraTro.RestModels.Responses
{
    public class WebResourcesResponse : SyncedResponse
    {
        public List<WebResource> Resources { get; set; }
        public List<Tag> Tags { get; set; }
        public List<Attachment> Attachments { get; set; }
    }
}
