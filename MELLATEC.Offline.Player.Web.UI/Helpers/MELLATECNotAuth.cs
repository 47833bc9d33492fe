/*
 * Inverse filter for pages meant for signed-out users, such as sign-in. It passes only when no
 * account is both unexited and has a logout date at or after now. Otherwise it redirects to
 * Books/Index. An account with a null date does not match, so it does not block access.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using MELLATEC.Offline.Player.Web.UI.DB;
using MELLATEC.Offline.Player.Web.UI.DB.Entities;

namespace MELLATEC.Offline.Player.Web.UI.Helpers
{
    public class MELLATECNotAuth: AuthorizeAttribute
    {
        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            var cntx = new YDContext();
            Account model = cntx.Accounts.FirstOrDefault(x => x.is_exited == false && x.estimated_logout_date >= DateTime.Now);
            if (model == null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            filterContext.Result = new RedirectToRouteResult(
                                        new System.Web.Routing.RouteValueDictionary 
                                   { { "controller", "Books" }, 
                                     { "action", "Index" } });
        }
    }
}
