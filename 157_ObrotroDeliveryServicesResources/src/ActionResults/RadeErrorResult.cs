namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ActionResults
{
    using System.Web.Mvc;

    /// <summary>
    /// Error result for when something goes wrong with a Rade Action
    /// </summary>
    public class RadeErrorResult : ActionResult
    {
        /// <summary>
        /// Execution method for how to wrap up the Error result
        /// </summary>
        /// <param name="context">Context that exception occured</param>
        public override void ExecuteResult(ControllerContext context)
        {
            var response = context.HttpContext.Response;
            // Clearing first drops any body or headers the failed action already buffered, so the
            // reply carries only the error headers set below.
            response.Clear();

            response.StatusCode = 500;
            response.AddHeader("DPErrorId", "CharlotteErrorOther");
            response.AddHeader("DPError", string.Empty);

            // Ending the response stops the rest of the pipeline, so nothing written later can
            // change the 500 reply.
            response.End();
        }
    }
}
