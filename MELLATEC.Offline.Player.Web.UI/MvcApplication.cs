/*
 * Registers areas, global filters and routes, then runs App_Data/schema.sql against YDContext's
 * database. This happens on every application start, so the script runs again each time.
 */
using System.Web.Mvc;
using System.Web.Routing;

namespace MELLATEC.Offline.Player.Web.UI
{
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();

            FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
            RouteConfig.RegisterRoutes(RouteTable.Routes);
            new DB.YDContext().Database.ExecuteSqlCommand(System.IO.File.ReadAllText(Server.MapPath("~/App_Data/schema.sql")));
        }
    }
}
