/*
 * Empty controller base carrying the MELLATECAuth attribute; it defines no actions.
 */
using System.Web.Mvc;
using MELLATEC.Offline.Player.Web.UI.Helpers;

namespace MELLATEC.Offline.Player.Web.UI.Controllers
{
    [MELLATECAuth]
    public class ProtectedController : Controller
    {
    }
}
