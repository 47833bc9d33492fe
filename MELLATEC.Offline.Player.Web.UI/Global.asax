<%@ Application Inherits="MELLATEC.Offline.Player.Web.UI.MvcApplication" Language="C#" %>
