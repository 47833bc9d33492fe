// Stand-in for the Vereyon.Web.FlashMessage package, which no registry here serves.
// Danger queues a message for the page being rendered; the view shows the queue with Html.RenderFlashMessages().
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace Vereyon.Web
{
    public static class FlashMessage
    {
        internal static List<string[]> Queue
        {
            get
            {
                var items = HttpContext.Current.Items;
                if (items["FlashMessages"] == null) items["FlashMessages"] = new List<string[]>();
                return (List<string[]>)items["FlashMessages"];
            }
        }

        public static void Danger(string title, string message)
        {
            Queue.Add(new[] { title, message });
        }

        public static MvcHtmlString RenderFlashMessages(this HtmlHelper html)
        {
            var result = "";
            foreach (var m in Queue)
                result += "<div class=\"alert alert-danger\"><strong>" + html.Encode(m[0]) + "</strong> " + html.Encode(m[1]) + "</div>";
            Queue.Clear();
            return MvcHtmlString.Create(result);
        }
    }
}
