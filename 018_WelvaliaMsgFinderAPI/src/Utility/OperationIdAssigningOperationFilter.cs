using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Linq;
using Swashbuckle.AspNetCore.Annotations;

namespace Welvalia.MsgFinder.API.Utility
{
    public class OperationIdAssigningOperationFilter : IOperationFilter
    {
        /// <summary>
        /// Automatically assigns the OperationId of a Swagger Operation to the name of the Controller Action.
        /// </summary>
        /// <param name="operation">The Swagger Operation object.</param>
        /// <param name="context">The Operation context.</param>
        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            //check if OperationId is manually set as a swagger attribute and leave it if so
            if (context.ApiDescription.CustomAttributes().Any(a => a is SwaggerOperationAttribute))
                return;

            // Only controller actions carry the action and controller names needed for the id.
            if (!(context.ApiDescription.ActionDescriptor is ControllerActionDescriptor controllerActionDescriptor))
                return;

            // Action name first, then controller, e.g. "Get" + "Messages" gives "getMessages".
            operation.OperationId = ToLowerCamelCase(controllerActionDescriptor.ActionName + controllerActionDescriptor.ControllerName);
        }

        /// <summary>
        /// Converts a string to lower camel case.
        /// </summary>
        /// <returns>A string in lower camel case.</returns>
        private static string ToLowerCamelCase(string s)
        {
            // Strings of length 0 or 1 are returned lower-cased in full, which keeps Substring
            // from going out of range.
            if (s.Length <= 1)
                return s.ToLower();

            // Only the first character changes; the rest keeps its casing.
            return s.Substring(0, 1).ToLower() + s.Substring(1);
        }
        
    }
}
