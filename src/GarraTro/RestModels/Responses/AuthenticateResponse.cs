/*
 * Login result flags for email, password and lock-out, plus the user's details and the inherited
 * ServerTime.
 */
namespace GarraTro.RestModels.Responses
{
    public class AuthenticateResponse : SyncedResponse
    {
        public bool Success { get; set; }
        public bool EmailExists { get; set; }
        public bool PasswordCorrect { get; set; }
        public bool LockedOut { get; set; }
        public User UserDetails { get; set; }
    }
}
