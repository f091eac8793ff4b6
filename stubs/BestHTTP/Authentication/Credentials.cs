// Stands in for BestHTTP's authentication types (BestHTTP.Authentication): the login a request carries.
namespace BestHTTP.Authentication
{
    public enum AuthenticationTypes
    {
        Basic,
    }

    public class Credentials
    {
        public string UserName { get; }

        public string Password { get; }

        public Credentials(AuthenticationTypes type, string userName, string password)
        {
            UserName = userName;
            Password = password;
        }
    }
}
