/*
 * Queries the local Accounts table for the signed-in account and signs everyone out. An account
 * counts as signed in while is_exited is false. Logout dates are not checked here.
 */
using System;
using System.Linq;
using System.Web;
using MELLATEC.Offline.Player.Web.UI.DB;
using MELLATEC.Offline.Player.Web.UI.DB.Entities;

namespace MELLATEC.Offline.Player.Web.UI.Helpers
{
    public static class UserManager
    {
       
        public static bool IsLoggedIn()
        {
            YDContext cntx=new YDContext();

            return
                cntx.Accounts.Where(
                    x => x.is_exited == false).Any();

        }

        /// <summary>
        /// Returns null when nobody is signed in. If several accounts are unexited, the first one
        /// returned is used.
        /// </summary>
        public static Account GetCurrentMember()
        {
            YDContext cntx = new YDContext();

            return
                cntx.Accounts.Where(
                    x => x.is_exited == false).FirstOrDefault();
        }
        /// <summary>
        /// Saves only when at least one account changed. It still calls saveInfoToJson with an
        /// empty string, returns true, and reports no failure.
        /// </summary>
        public static Boolean ExitAll()
        {
            var cntx = new YDContext();
            var list = cntx.Accounts.Where(x => x.is_exited == false).ToList();
            if (list.Count() > 0)
            {
                foreach (var member in list)
                {
                    member.is_exited = true;
                }

                cntx.SaveChanges();
            }
            Controllers.AccountController.saveInfoToJson("");
            return true;
        }
      
    }
}
