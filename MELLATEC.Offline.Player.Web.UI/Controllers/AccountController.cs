/*
 * Signs users in against the LMS service and records each successful login locally. The POST
 * SignIn validates the form, checks that the service is reachable and calls Login. It then runs
 * UserManager.ExitAll, saves an Account row built from the login result and writes the user's name
 * to a file. Finally it redirects back to the GET SignIn. Exit reuses the same ExitAll call.
 */
using System;
using System.Web;
using MELLATEC.Offline.Player.Web.UI.Models;
using System.Web.Mvc;
using Vereyon.Web;
using MELLATEC.Offline.LMSIntegration;
using MELLATEC.Offline.Player.Web.UI.DB;
using MELLATEC.Offline.Player.Web.UI.DB.Entities;
using MELLATEC.Offline.Player.Web.UI.Helpers;

namespace MELLATEC.Offline.Player.Web.UI.Controllers
{
    public class AccountController : Controller
    {
        /// <summary>
        /// MVC's default factory creates a new controller for each request, so each request gets
        /// its own LMSIntegrationManager.
        /// </summary>
        private LMSIntegrationManager ServiceManager { get; set; }

        public AccountController()
        {
            ServiceManager = new LMSIntegrationManager();
        }

        
        public ActionResult Index()
        {
            return RedirectToAction("SignIn");
        }

        [MELLATECNotAuth]
        public ActionResult SignIn()
        {
            return View();
        }

        [HttpPost]
        public ActionResult SignIn(SignInModel Model)
        {
            // A failed validation rule returns the form before the service is contacted.
            if (!ModelState.IsValid)
            {
                Model.ErrorState = true;
                Model.Error = "Tüm alanları doldurmanız gerekmektedir.";
                FlashMessage.Danger("HATA!", Model.Error);
                return View(Model);
            }

            #region Check Hmtl Get

            // Login is attempted only when CheckAccess returns true; otherwise the else branch
            // shows the connection message.
            if (ServiceManager.CheckAccess())
            {
                var Result = ServiceManager.Login(new LMSLoginModel(Model.UserName, Model.Password));

                if (!Result.Status)
                {
                    Model.ErrorState = true;
                    Model.Error = Result.ErrorMessage;
                    FlashMessage.Danger("HATA!", Model.Error);
                    return View(Model);
                }
                // ExitAll runs only after a successful login and before the new Account row is
                // saved.
                UserManager.ExitAll();
                YDContext Context = new YDContext();

                Account New = new Account();
                New.created_date = DateTime.Now;
                New.is_exited = false;
                New.lms_user_id = Result.UserId;
                New.operation_date = DateTime.Now;
                New.password = Model.Password;
                New.username = Model.UserName;
                New.lms_user_mail = Result.Mail;
                New.lms_name_surname = Result.NameSurname;
                New.estimated_logout_date = Result.LogoutDate;
                New.role_id = Result.UserType;
                New.versno = Result.vers_no;
                New.verurl = Result.ver_url;
                // sube has no value in the login result, so a fixed placeholder is stored.
                New.sube = "---";
                

                Context.Accounts.Add(New);
                Context.SaveChanges();
                saveInfoToJson(Result.NameSurname);
                // Redirecting after the POST means a browser refresh repeats the GET rather than
                // the login.
                return RedirectToAction("SignIn");
            }
            else
            {
                Model.ErrorState = true;
                Model.Error = "Sunucuya erişim sağlanamadı! Lütfen internet erişiminizi kontrol edin.";
                FlashMessage.Danger("HATA!", Model.Error);
                return View(Model);
            }



            #endregion

        }

        public ActionResult Exit()
        {
            UserManager.ExitAll();
            return RedirectToAction("SignIn");
        }

        [NonAction]
        public static void saveInfoToJson(string name)
        {
            try
            {
                // The false argument overwrites the file, so it holds only the latest name; any
                // write error is swallowed and sign-in still completes.
                System.IO.StreamWriter sw = new System.IO.StreamWriter(HttpRuntime.AppDomainAppPath + "ui.j", false);
                sw.Write(name);
                sw.Close();
            }
            catch (Exception)
            {
            }

        }
    }
}
