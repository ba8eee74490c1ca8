/*
 * Sign-up outcome flags plus user details; it has no ServerTime, as it does not derive from
 * SyncedResponse.
 */
namespace GarraTro.RestModels.Responses
{
    public class CreateAccountResponse
    {
        public bool InvalidEmailFormat { get; set; }
        public bool EmailAlreadyExists { get; set; }
        public bool Success { get; set; }
        public User UserDetails { get; set; }
    }
}
