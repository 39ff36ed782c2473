/*
 * Stops an action before it runs when model binding left errors, answering with a 400 status and a
 * single message.
 */
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Welvalia.MsgFinder.Common.Utility
{
    public class ValidateModelStateAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext actionContext)
        {
            if (!actionContext.ModelState.IsValid)
            {
                // Only the first message from the first entry that has errors is sent back, and
                // the others are dropped.
                var errorMessage = actionContext.ModelState.Values.First(a => a.Errors.Any()).Errors.First().ErrorMessage;
                actionContext.Result = new BadRequestObjectResult(errorMessage);
            }
        }
    }
}
