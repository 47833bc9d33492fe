/*
 * Authorization filter that guards signed-in pages. It ignores the request itself and reads the
 * local Accounts table. Access is allowed when the first account not marked exited has a logout
 * date still in the future, or no date at all. Otherwise the filter redirects to Account/SignIn.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using MELLATEC.Offline.Player.Web.UI.DB;
using MELLATEC.Offline.Player.Web.UI.DB.Entities;

namespace MELLATEC.Offline.Player.Web.UI.Helpers
{
    public class MELLATECAuth:AuthorizeAttribute 
    {
        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            YDContext ctx=new YDContext();
            Account model = ctx.Accounts.Where(x => x.is_exited == false).FirstOrDefault();
            if (model==null )
                return false;
            // A null estimated_logout_date compares as false here, so an account without a date
            // stays authorized.
            if (model.estimated_logout_date <=DateTime.Now)
                return false;
            
            

            return true;
        }
        /// <summary>
        /// Sends the user to the sign-in page instead of returning a 401.
        /// </summary>
        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            filterContext.Result = new RedirectToRouteResult(
                                        new System.Web.Routing.RouteValueDictionary 
                                   { { "controller", "Account" }, 
                                     { "action", "SignIn" } });
        }
    }
}
