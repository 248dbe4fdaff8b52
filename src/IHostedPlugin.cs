/*
 * Plugin hook that adds services to the host's service collection while the host is built.
 */
namespace RaldaNo
{
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Hosting;

    public interface IHostedPlugin
    {
        void ConfigureService(HostBuilderContext builderContext, IServiceCollection services);
    }
}
