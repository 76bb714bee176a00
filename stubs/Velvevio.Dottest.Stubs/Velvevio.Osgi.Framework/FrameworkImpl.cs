// Stand-in for the maker's OSGi framework: once started, it registers the stand-in services
// (the builders, by their builder ids, the web site builder and the coding-standards analyzer); until
// then it holds none.
using System.Collections;
using System.Collections.Generic;
using Osgi.Framework.Launch;
using Velvevio.Dottest.Solutions.Analyzer.CodingStandards;
using Velvevio.Dottest.Solutions.Builder;

namespace Velvevio.Osgi.Framework
{
    public interface ILogAdapter
    {
        void Log(string message);
    }

    public static class Logger
    {
        private static ILogAdapter _adapter;

        public static void SetLogAdapter(ILogAdapter adapter)
        {
            _adapter = adapter;
        }

        internal static void Log(string message)
        {
            _adapter?.Log(message);
        }
    }

    public class BundleImpl
    {
        public virtual void Start()
        {
        }
    }

    public sealed class FrameworkImpl : BundleImpl, IFramework
    {
        private const string BuilderIdProperty = "dottest.build.solution.builderId";
        private readonly ICollection _bundleDirectories;

        public FrameworkImpl(ICollection bundleDirectories)
        {
            _bundleDirectories = bundleDirectories;
        }

        internal List<ServiceRegistration> Registrations { get; } = new List<ServiceRegistration>();

        public void Init()
        {
            foreach (object directory in _bundleDirectories)
            {
                Logger.Log("Bundles directory: " + directory + " (the stand-in services are built in)");
            }
        }

        public override void Start()
        {
            Register(new DotnetBuilder(), BuilderIdProperty, "dotnet");
            Register(new MSBuildBuilder(), BuilderIdProperty, "msbuild");
            Register(new WebSiteBuilder(), null, null);
            Register(new CodingStandardsAnalyzer(), null, null);
        }

        private void Register(object service, string key, string value)
        {
            var properties = new Dictionary<string, object>();
            if (key != null)
            {
                properties[key] = value;
            }
            Registrations.Add(new ServiceRegistration(service, properties));
            Logger.Log("Registered " + service.GetType().Name + (key == null ? string.Empty : " (" + key + "=" + value + ")"));
        }

        internal sealed class ServiceRegistration
        {
            internal ServiceRegistration(object service, IDictionary<string, object> properties)
            {
                Service = service;
                Properties = properties;
            }

            internal object Service { get; }
            internal IDictionary<string, object> Properties { get; }
        }
    }
}
