/*
 * Outcome flag and message for a user-details update.
 */
namespace GarraTro.RestModels.Responses
{
    public class UserUpdateResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
