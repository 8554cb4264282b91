using System.Web.Mvc;

namespace Obrotro.Web.StoreProxy.Helpers
{
    /// <summary>
    /// Answers a sessions logoff with a SessionLogoffResponse document saying whether the sessions
    /// were logged off.
    /// </summary>
    public class SessionLogoffActionResult : ActionResult
    {
        private readonly bool icaSessionLogoffSuccess;

        public SessionLogoffActionResult(bool icaSessionLogoffSuccess)
        {
            this.icaSessionLogoffSuccess = icaSessionLogoffSuccess;
        }

        public override void ExecuteResult(ControllerContext context)
        {
            var response = context.HttpContext.Response;
            response.StatusCode = 200;
            response.ClearContent();
            response.ContentType = SessionLogoffResponse.ContentType;
            new SessionLogoffResponse(icaSessionLogoffSuccess).Write(response.OutputStream);
        }
    }
}
