/*
 * Sign-up payload holding the new user's name, email, password and chosen profession id.
 */
namespace GarraTro.RestModels
{
    public class CreateAccount
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public int ProfessionId { get; set; }
    }
}
