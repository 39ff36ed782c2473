// Stand-in for the PrireRen device's FTP service (024) over FubarDev.FtpServer: root (any password) on the device folder.
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using FubarDev.FtpServer;
using FubarDev.FtpServer.AccountManagement;
using FubarDev.FtpServer.AccountManagement.Directories.SingleRootWithoutHome;
using FubarDev.FtpServer.FileSystem;
using FubarDev.FtpServer.FileSystem.DotNet;
using Microsoft.Extensions.DependencyInjection;

namespace PrirerenDevice
{
    public class FtpServer
    {
        private readonly Device _device;
        private readonly int _port;

        public FtpServer(Device device, int port)
        {
            _device = device;
            _port = port;
        }

        public void Start()
        {
            var services = new ServiceCollection();
            services.AddLogging();
            services.Configure<DotNetFileSystemOptions>(o => o.RootPath = _device.Root);
            services.Configure<FtpServerOptions>(o => { o.ServerAddress = Program.Address.ToString(); o.Port = _port; });
            services.AddFtpServer(builder => builder.UseDotNetFileSystem());
            services.AddSingleton<IMembershipProvider, RootMembership>();
            services.AddSingleton<IAccountDirectoryQuery, SingleRootWithoutHomeAccountDirectoryQuery>();
            services.BuildServiceProvider().GetRequiredService<IFtpServerHost>().StartAsync(CancellationToken.None).Wait();
        }

        private class RootMembership : IMembershipProvider
        {
            public Task<MemberValidationResult> ValidateUserAsync(string username, string password)
            {
                var user = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, username) }, "custom"));
                return Task.FromResult(username == "root"
                    ? new MemberValidationResult(MemberValidationStatus.AuthenticatedUser, user)
                    : new MemberValidationResult(MemberValidationStatus.InvalidLogin));
            }
        }
    }
}
