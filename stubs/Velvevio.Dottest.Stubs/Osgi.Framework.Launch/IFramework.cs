// Stand-in for the OSGi launch API: the framework that holds the services.
namespace Osgi.Framework.Launch
{
    public interface IFramework
    {
    }
}
