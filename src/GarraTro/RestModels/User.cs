/*
 * User record keyed by UserId, holding name, contact and profession details, the API key and the
 * id of the current appraisal.
 */
namespace GarraTro.RestModels
{
    public class User
    {
        [SQLite.PrimaryKey]
        public int UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Gender { get; set; }
        public string Salutation { get; set; }
        public string Email { get; set; }
        public int ProfessionId { get; set; }
        public string ApiKey { get; set; }
        public int CurrentAppraisalId { get; set; }
    }
}
