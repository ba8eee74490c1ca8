/*
 * Base for sync replies; construction stamps ServerTime with UTC now, and a later property
 * assignment replaces it.
 */
using System;

namespace GarraTro.RestModels.Responses
{
    public abstract class SyncedResponse
    {
        public DateTime ServerTime { get; set; }

        public SyncedResponse()
        {
            ServerTime = DateTime.UtcNow;
        }
    }
}
