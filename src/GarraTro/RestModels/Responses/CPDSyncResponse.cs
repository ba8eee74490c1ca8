/*
 * Sync reply carrying a user key, a user id and one GenericCPD record.
 */
using GarraTro.RestModels;

namespace GarraTro.RestModels.Responses
{
    public class CPDSyncResponse : SyncedResponse
    {
        public string UserKey { get; set; }
        public int UserId { get; set; }
        public GenericCPD GenericCPD { get; set; }
    }
}
