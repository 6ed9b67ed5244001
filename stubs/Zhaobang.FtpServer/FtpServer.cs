// Stands in for Zhaobang.FtpServer's FtpServer, SimpleFileProviderFactory, LocalDataConnectionFactory and AnonymousAuthenticator; FubarDev.FtpServer serves.
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using FubarDev.FtpServer;
using FubarDev.FtpServer.AccountManagement;
using FubarDev.FtpServer.FileSystem.DotNet;
using Microsoft.Extensions.DependencyInjection;
using Zhaobang.FtpServer.Authenticate;
using Zhaobang.FtpServer.Connections;
using Zhaobang.FtpServer.File;

namespace Zhaobang.FtpServer
{
    public class FtpServer
    {
        private readonly IPEndPoint _endPoint;
        private readonly SimpleFileProviderFactory _fileProviderFactory;

        /// <summary>
        /// The data connection factory and authenticator are ignored here, unlike
        /// Zhaobang.FtpServer, which uses them for transfers and logins.
        /// </summary>
        public FtpServer(IPEndPoint endPoint, SimpleFileProviderFactory fileProviderFactory, LocalDataConnectionFactory dataConnFactory, AnonymousAuthenticator authenticator)
        {
            _endPoint = endPoint;
            _fileProviderFactory = fileProviderFactory;
        }

        // Serves the folder on the end point until the token is cancelled; anyone may log in.
        public async Task RunAsync(CancellationToken cancellationToken)
        {
            var services = new ServiceCollection();
            services.Configure<FtpServerOptions>(options =>
            {
                options.ServerAddress = _endPoint.Address.ToString();
                options.Port = _endPoint.Port;
            });
            services.Configure<DotNetFileSystemOptions>(options => options.RootPath = _fileProviderFactory.BaseDirectory);
            services.AddFtpServer(builder => builder.UseDotNetFileSystem());
            services.AddSingleton<IMembershipProvider, AnyoneMembershipProvider>();
            using var provider = services.BuildServiceProvider();
            var host = provider.GetRequiredService<IFtpServerHost>();
            await host.StartAsync(CancellationToken.None).ConfigureAwait(false);
            try
            {
                await Task.Delay(Timeout.Infinite, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                await host.StopAsync(CancellationToken.None).ConfigureAwait(false);
            }
        }
    }

    // Lets every user name and password in as an anonymous user, as AnonymousAuthenticator does.
    internal class AnyoneMembershipProvider : IMembershipProvider
    {
        public Task<MemberValidationResult> ValidateUserAsync(string username, string password)
        {
            return Task.FromResult(new MemberValidationResult(MemberValidationStatus.Anonymous, AnonymousMembershipProvider.CreateAnonymousPrincipal(password)));
        }
    }
}

namespace Zhaobang.FtpServer.File
{
    public class SimpleFileProviderFactory
    {
        public SimpleFileProviderFactory(string baseDirectory)
        {
            BaseDirectory = baseDirectory;
        }

        internal string BaseDirectory { get; }
    }
}

namespace Zhaobang.FtpServer.Connections
{
    public class LocalDataConnectionFactory
    {
    }
}

namespace Zhaobang.FtpServer.Authenticate
{
    public class AnonymousAuthenticator
    {
    }
}
