/*
 * Base pages for views that produce XML. Both the plain and the model-typed variant set the
 * response type to application/xml on load, render the page into a buffer, and write it out with
 * leading and trailing whitespace removed.
 */
using System.Web.Mvc;

namespace Obrotro.DesktopAppliance.Helpers
{
    public abstract class ProxyFormsViewBase : ViewPage
    {
        protected override void OnLoad(System.EventArgs e)
        {
            Response.ContentType = "application/xml";
            base.OnLoad(e);
        }

        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            using (var sw = new System.IO.StringWriter())
            using (var temporaryWriter = new System.Web.UI.HtmlTextWriter(sw))
            {
                base.Render(temporaryWriter);
                // Trimming matters because an XML declaration is only valid as the very first
                // characters of a document. A view's leading line breaks would otherwise come
                // before it.
                string htmlString = temporaryWriter.InnerWriter.ToString();

                // Strip off any eventual white spaces and write out just the XHTML
                writer.Write(htmlString.Trim());
            }
        }
    }

    public abstract class ProxyFormsViewBase<T> : ViewPage<T>
    {
        protected override void OnLoad(System.EventArgs e)
        {
            Response.ContentType = "application/xml";
            base.OnLoad(e);
        }

        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            using (var sw = new System.IO.StringWriter())
            using (var temporaryWriter = new System.Web.UI.HtmlTextWriter(sw))
            {
                base.Render(temporaryWriter);
                // Same buffering and trimming as the non-generic class.
                string htmlString = temporaryWriter.InnerWriter.ToString();

                // Strip off any eventual white spaces and write out just the XHTML
                writer.Write(htmlString.Trim());
            }
        }
    }
}
