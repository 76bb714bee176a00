// Stand-in for the maker's service lookup: the services the started framework has registered.
using System;
using System.Collections.Generic;
using System.Linq;
using Velvevio.Osgi.Framework;

namespace Velvevio.Dottest.Services
{
    public static class DottestServicesProvider
    {
        public static global::Osgi.Framework.Launch.IFramework Framework { get; set; }

        public static IEnumerable<DottestServiceReference> GetServiceReferences<T>(Type caller)
        {
            var framework = Framework as FrameworkImpl;
            return framework == null ? Enumerable.Empty<DottestServiceReference>()
                : framework.Registrations.Where(r => r.Service is T).Select(r => new DottestServiceReference(r.Service, r.Properties)).ToList();
        }

        public static T GetService<T>(Type caller, DottestServiceReference reference)
        {
            return (T)reference.Service;
        }
    }

    public sealed class DottestServiceReference
    {
        private readonly IDictionary<string, object> _properties;

        internal DottestServiceReference(object service, IDictionary<string, object> properties)
        {
            Service = service;
            _properties = properties;
        }

        internal object Service { get; }

        public object GetProperty(string key)
        {
            return _properties.TryGetValue(key, out object value) ? value : null;
        }
    }
}
