/*
 * Adds MVC's HandleErrorAttribute as a global filter, so it applies to every action.
 */
using System.Web;
using System.Web.Mvc;

namespace MELLATEC.Offline.Player.Web.UI
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
    }
}
