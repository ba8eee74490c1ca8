/*
 * Row type for one appraisal period, keyed by AppraisalId, with a soft-delete flag, a current
 * marker, optional start and end dates, and a free-text status.
 */
using System;

namespace GarraTro.RestModels
{
    public class Appraisal
    {
        [SQLite.PrimaryKey]
        public int AppraisalId { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateLastModified { get; set; }
        public bool Deleted { get; set; }
        public string AppraisalYear { get; set; }
        public bool IsCurrent { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string Status { get; set; }
    }
}
