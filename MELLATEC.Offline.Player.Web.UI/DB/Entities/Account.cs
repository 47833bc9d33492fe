/*
 * Entity classes that YDContext maps to tables. Account holds the locally stored sign-in state:
 * credentials, LMS identity, the is_exited flag and estimated_logout_date that the authorization
 * filters and UserManager query. Subeler links a subeid and booksubead to a book and a user.
 */
using System;

namespace MELLATEC.Offline.Player.Web.UI.DB.Entities
{
    public class Subeler
    {
        public Int64 Id { get; set; }
        public Int64 subeid { get; set; }
        public string booksubead { get; set; }
        public Int64 bookid { get; set; }
        public Int64 userid { get; set; }
        public DateTime ModifiedDate { get; set; }
    }
    public class Account
    {
        public Int64 Id { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        /// <summary>
        /// False marks the account as signed in; UserManager.ExitAll sets it to true for every such
        /// account.
        /// </summary>
        public Boolean is_exited { get; set; }
        public Int32 lms_user_id { get; set; }
        public string lms_name_surname { get; set; }
        public string lms_user_mail { get; set; }
        public DateTime operation_date { get; set; }
        public DateTime created_date { get; set; }
        /// <summary>
        /// When null, MELLATECAuth does not treat the session as expired.
        /// </summary>
        public DateTime? estimated_logout_date { get; set; }
        public Boolean is_logouted { get; set; }
        public int role_id { get; set; }
        public DateTime? versno { get; set; }
        public string verurl { get; set; }
        public string sube { get; set; }
    }
}
