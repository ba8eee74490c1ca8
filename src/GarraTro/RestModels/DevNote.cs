/*
 * Learning-diary entry record stored under DevNoteId, with type, status and source kept as plain
 * ints that map to the nested enums. The constructors apply defaults, and the static helpers
 * translate between type ints, short aliases, display names and descriptions, and between status
 * ints and labels. TagIdsArray parses the comma-separated TagIds string on every read.
 */
using System;
using System.Linq;

namespace GarraTro.RestModels
{
    public class DevNote
    {
        /// <summary>
        /// Each enum starts at 1, so an int field left at 0 matches no member; for example
        /// StatusDescription(0) returns an empty string.
        /// </summary>
        public enum Sources { CPDwebsite=1, CPDemail, CPDLMCemail, FromMAG, FromPBSGL, FromLdApp }
        public enum Types { CPD=1, PDP, QIA, SIE, CF, PF, Addit }
        public enum Statuses { Pending=1, InProgress, OnHold, Archived, Completed }

        [SQLite.PrimaryKey]
        public int DevNoteId { get; set; }
        public string Title { get; set; }
        public int Type { get; set; }
        public DateTime DateOf { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateModifiedServer { get; set; }
        public DateTime DateModifiedLocal { get; set; }
        public string Learning { get; set; }
        public string Reflection { get; set; }
        public string CreditNotes { get; set; }
        public string Notes { get; set; }
        public int Status { get; set; }
        public decimal Credits { get; set; }
        public int Source { get; set; }
        public bool Deleted { get; set; }
        public string TagIds { get; set; }
        public int NumAttachments{ get; set; }
        public int Rank { get; set; }

        public bool ModifiedSinceLastSync{ get; set; }
        public int ResourceId{ get; set; }
        public int TemplateId{ get; set; }

        public DevNote()
        {
            SetDefaults();
        }

        public DevNote(int type)
        {
            // Type is set before SetDefaults runs so that a PDP entry gets Status Pending; the
            // parameterless constructor leaves Type at 0, so Status also stays 0.
            Type = type;
            SetDefaults();
        }

        /// <summary>
        /// Stamps DateOf with the local current time and Credits with 1; Status becomes Pending
        /// only when Type already equals PDP.
        /// </summary>
        private void SetDefaults()
        {
            // Defaults
            DateOf = DateTime.Now;
            Credits = 1;
            if(Type == (int)DevNote.Types.PDP) Status = (int) DevNote.Statuses.Pending;
        }

        // Convert TagIds string of comma-separated values to an array of integers for easier Tag manipulation
        public int[] TagIdsArray
        {
            get
            {
                // Null or empty TagIds yields an empty array; otherwise each comma piece goes
                // through Convert.ToInt32, so "4,12" gives {4, 12} and a non-numeric piece throws
                // FormatException.
                if (string.IsNullOrEmpty(TagIds)) return new int[0];
                return TagIds.Split(',').Select(a => Convert.ToInt32(a)).ToArray();
            }
        }

        /// <summary>
        /// Several aliases share one type ("SIE", "SI" and "SE" all give SIE); any unmatched alias,
        /// including null, falls back to CPD.
        /// </summary>
        public static Types GetTypeFromAlias(string alias)
        {
            switch (alias)
            {
                case "CPD": return Types.CPD;
                case "PDP": return Types.PDP;
                case "QIA": return Types.QIA;
                case "SIE": return Types.SIE;
                case "SI": return Types.SIE;
                case "SE": return Types.SIE;
                case "CF": return Types.CF;
                case "PF": return Types.PF;
                case "Addit": return Types.Addit;
                case "Additional": return Types.Addit;
                default: return Types.CPD;
            }
        }

        /// <summary>
        /// Every alias returned here maps back to the same type through GetTypeFromAlias, e.g. SIE
        /// gives "SE" and Addit gives "Additional"; unknown ints give "CPD".
        /// </summary>
        public static string ReturnAliasFromType(int type)
        {
            switch (type)
            {
                case (int)Types.Addit: return "Additional";
                case (int)Types.CF: return "CF";
                case (int)Types.CPD: return "CPD";
                case (int)Types.PDP: return "PDP";
                case (int)Types.PF: return "PF";
                case (int)Types.QIA: return "QIA";
                case (int)Types.SIE: return "SE";
                default: return "CPD";
            }
        }

        /// <summary>
        /// Unlike the alias helpers, a value outside the enum throws instead of defaulting to CPD.
        /// </summary>
        public static string TypeName(Types type)
        {
            switch (type)
            {
                case Types.Addit: return "Additional";
                case Types.CF: return "Colleague Feedback";
                case Types.CPD: return "CPD";
                case Types.PDP: return "PDP";
                case Types.PF: return "Patient Feedback";
                case Types.QIA: return "QIA";
                case Types.SIE: return "Significant Event";
                default: throw new Exception("Not a known dev note type");
            }
        }

        /// <summary>
        /// CF, PF and SIE return an empty description; unknown values throw.
        /// </summary>
        public static string TypeDescription(Types type)
        {
            switch (type)
            {
                case Types.Addit: return "(any other information)";
                case Types.CF: return "";
                case Types.CPD: return "(continuing professional development)";
                case Types.PDP: return "(personal development plan)";
                case Types.PF: return "";
                case Types.QIA: return "(quality improvement activity)";
                case Types.SIE: return "";
                default: throw new Exception("Not a known dev note type");
            }
        }

        public static string StatusDescription(int status)
        {
            switch (status)
            {
                case (int)Statuses.Pending: return "Pending";
                case (int)Statuses.InProgress: return "In Progress";
                case (int)Statuses.OnHold: return "On hold";
                case (int)Statuses.Archived: return "Archived";
                case (int)Statuses.Completed: return "Completed";
                default: return string.Empty;
            }
        }
    }
}
