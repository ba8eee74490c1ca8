/*
 * Locally recorded survey response; sqlite-net assigns SurveyResponseId on insert, and
 * CreatedSinceLastSync with SyncStamp hold its sync state.
 */
using System;

namespace GarraTro.RestModels
{
    public class SurveyResponse
    {
        [SQLite.PrimaryKey]
        [SQLite.AutoIncrement]
        public int SurveyResponseId { get; set; }
        public int SurveyId { get; set; }
        public DateTime CreatedStamp { get; set; }
        public string Source { get; set; }

        public bool CreatedSinceLastSync { get; set; }
        public DateTime SyncStamp { get; set; }
    }
}
