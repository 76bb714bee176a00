// Stand-in for the engine protocol's list of message classes: every concrete message class in this
// assembly, in a fixed order (by full name), so that both ends agree on it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using com.velvevio.dottest.communicator;

namespace com.velvevio.dottest.messages
{
    public static class MessagesProtocol
    {
        private static readonly java.lang.Class[] _messages = FindMessages();

        public static IEnumerable<java.lang.Class> Messages
        {
            get { return Array.AsReadOnly(_messages); }
        }

        private static java.lang.Class[] FindMessages()
        {
            Type[] types;
            try
            {
                types = typeof(AbstractMessage).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(type => type != null).ToArray();
            }
            return types
                .Where(type => type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters
                    && typeof(AbstractMessage).IsAssignableFrom(type))
                .OrderBy(type => type.FullName, StringComparer.Ordinal)
                .Select(type => (java.lang.Class)type)
                .ToArray();
        }
    }
}
