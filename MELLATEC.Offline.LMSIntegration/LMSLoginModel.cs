/*
 * Holds the user name and password that Login sends; a null value is sent as empty.
 */
namespace MELLATEC.Offline.LMSIntegration
{
    public class LMSLoginModel
    {
        public LMSLoginModel() { }
        public LMSLoginModel(string u, string p)
        {
            Name = u;
            Password = p;
        }

        public string Name { get; set; }
        public string Password { get; set; }
    }
}
