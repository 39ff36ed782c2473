/*
 * Meets the online-environment requirement whenever the host environment name is anything other
 * than Offline, so policies using it pass in every other environment and stay unmet offline.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;

namespace Welvalia.MsgFinder.API.Authorization
{
    public class OnlineEnvironmentRequirementHandler: AuthorizationHandler<OnlineEnvironmentRequirement>
    {
        public IHostingEnvironment HostingEnvironment { get; }

        public OnlineEnvironmentRequirementHandler(IHostingEnvironment hostingEnvironment)
        {
            this.HostingEnvironment = hostingEnvironment;
        }
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, OnlineEnvironmentRequirement requirement)
        {
            // IsEnvironment compares names ignoring case, so offline also counts; Fail is never
            // called, so the handler only withholds success.
            if(!this.HostingEnvironment.IsEnvironment("Offline"))
            {
                context.Succeed(requirement);
            }

            return Task.FromResult(0);
        }
    }
}
