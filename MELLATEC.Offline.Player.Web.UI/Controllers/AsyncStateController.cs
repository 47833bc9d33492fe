/*
 * Returns the shared static DownloadHelper.packageProgress as JSON; GetPackageStatus2 passes
 * AllowGet because MVC's Json rejects GET requests without it.
 */
using System.Web;
using System.Web.Mvc;
using MELLATEC.Offline.Player.Web.UI.Helpers;

namespace MELLATEC.Offline.Player.Web.UI.Controllers
{
    public class AsyncStateController : Controller
    {
        [HttpPost]
        public JsonResult GetPackageStatus()
        {
            return Json(DownloadHelper.packageProgress);
        }

        public JsonResult GetPackageStatus2()
        {
            return Json(DownloadHelper.packageProgress, JsonRequestBehavior.AllowGet);
        }

    }
}
