/*
 * Form model for signing in. UserName and Password are required. Error and ErrorState are not
 * validated and carry a message back to the view.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace MELLATEC.Offline.Player.Web.UI.Models
{
    public class SignInModel
    {
        #region Properties

        [Required]
        public string UserName { get; set; }

        [Required]
        public string Password { get; set; }

        public string Error { get; set; }

        public Boolean ErrorState { get; set; }

        #endregion
    }
}
