/*
 * Account data from the server: its numeric ID, name and mail.
 */
namespace Ixvalin.ComponentModel
{
    // The signed-in account.
    public class User
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Mail { get; set; }
    }
}
