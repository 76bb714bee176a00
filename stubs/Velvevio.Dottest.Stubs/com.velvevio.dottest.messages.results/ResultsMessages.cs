// Stand-in for the engine protocol's results: the request names an XML file holding a
// SerializableResultsCollection (violations, tests and their failures) for the engine to report;
// and the serializable maps that results and telemetry carry.
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using com.velvevio.dottest.communicator;

namespace com.velvevio.dottest.messages.results
{
    [Serializable]
    public class ReportResultsRequest : AbstractMessage
    {
        private string _requestFile;

        public string getRequestFile()
        {
            return _requestFile;
        }

        public void setRequestFile(string requestFile)
        {
            _requestFile = requestFile;
        }
    }

    // The results of one report: coding standards violations (SerializableViolation), flow analysis
    // violations (FlowAnalysisSerializableViolation), test suites (SerializableTestSuite) and test
    // failures (SerializableExecutionViolation).
    [Serializable]
    public class SerializableResultsCollection
    {
        private static readonly Type[] KnownTypes =
        {
            typeof(SerializableViolation),
            typeof(SerializableViolationLocation),
            typeof(FlowAnalysisSerializableViolation),
            typeof(FlowAnalysisSerializableElementDescriptor),
            typeof(SerializablePathElementAnnotation),
            typeof(SerializableMap),
            typeof(SerializableMapOfMaps),
            typeof(SerializableTestSuite),
            typeof(SerializableTest),
            typeof(SerializableTestCase),
            typeof(SerializableExecutionViolation),
            typeof(java.util.ArrayList),
            typeof(java.util.HashSet),
            typeof(java.util.Hashtable),
            typeof(java.util.HashMap),
            typeof(java.util.Properties)
        };

        private java.util.List _codingStandardsViolations = new java.util.ArrayList();
        private java.util.List _flowAnalysisViolations = new java.util.ArrayList();
        private java.util.List _executionResults = new java.util.ArrayList();
        private java.util.List _executionViolations = new java.util.ArrayList();

        public java.util.List getCodingStandardsViolations()
        {
            return _codingStandardsViolations;
        }

        public java.util.List getFlowAnalysisViolations()
        {
            return _flowAnalysisViolations;
        }

        public java.util.List getExecutionResults()
        {
            return _executionResults;
        }

        public java.util.List getExecutionViolations()
        {
            return _executionViolations;
        }

        // Writes the collection as XML (DataContractSerializer, keeping shared references such as a
        // test's parent).
        public static void serialize(SerializableResultsCollection collection, java.io.File file)
        {
            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (XmlWriter writer = XmlWriter.Create(file.getPath(), settings))
            {
                CreateSerializer().WriteObject(writer, collection);
            }
        }

        public static SerializableResultsCollection deserialize(java.io.File file)
        {
            using (XmlReader reader = XmlReader.Create(file.getPath()))
            {
                return (SerializableResultsCollection)CreateSerializer().ReadObject(reader);
            }
        }

        private static DataContractSerializer CreateSerializer()
        {
            return new DataContractSerializer(typeof(SerializableResultsCollection), new DataContractSerializerSettings
            {
                KnownTypes = KnownTypes,
                PreserveObjectReferences = true,
                DataContractResolver = new AnyTypeResolver()
            });
        }

        // Names a type that is neither a known type nor a framework type (such as a test failure's
        // exception) as DataContractSerializer does by default (the CLR namespace under
        // http://schemas.datacontract.org/2004/07/, as Mono writes it anyway), and reads such a name
        // back as the type of that full name in any loaded assembly.
        private sealed class AnyTypeResolver : DataContractResolver
        {
            private const string DefaultNamespace = "http://schemas.datacontract.org/2004/07/";

            public override bool TryResolveType(Type type, Type declaredType, DataContractResolver knownTypeResolver,
                out XmlDictionaryString typeName, out XmlDictionaryString typeNamespace)
            {
                if ((type.Assembly == typeof(object).Assembly || Array.IndexOf(KnownTypes, type) >= 0)
                    && knownTypeResolver.TryResolveType(type, declaredType, null, out typeName, out typeNamespace))
                {
                    return true;
                }
                var dictionary = new XmlDictionary();
                typeName = dictionary.Add(type.Name);
                typeNamespace = dictionary.Add(DefaultNamespace + type.Namespace);
                return true;
            }

            public override Type ResolveName(string typeName, string typeNamespace, Type declaredType, DataContractResolver knownTypeResolver)
            {
                Type type = knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null);
                if (type != null || typeNamespace == null || !typeNamespace.StartsWith(DefaultNamespace, StringComparison.Ordinal))
                {
                    return type;
                }
                string clrNamespace = typeNamespace.Substring(DefaultNamespace.Length);
                string fullName = clrNamespace.Length == 0 ? typeName : clrNamespace + "." + typeName;
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(fullName, false);
                    if (type != null)
                    {
                        return type;
                    }
                }
                return null;
            }
        }
    }

    // A map (java.util.Map) of attributes or properties.
    [Serializable]
    public class SerializableMap
    {
        private java.util.Map _map;

        public java.util.Map getMap()
        {
            return _map;
        }

        public void setMap(java.util.Map map)
        {
            _map = map;
        }
    }

    // A map (java.util.Map) whose values are maps.
    [Serializable]
    public class SerializableMapOfMaps
    {
        private java.util.Map _map;

        public java.util.Map getMap()
        {
            return _map;
        }

        public void setMap(java.util.Map map)
        {
            _map = map;
        }
    }
}
