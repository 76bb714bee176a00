/*
 * Bridges .NET analysis and test results to a separate Java process. Each callback turns its input
 * into Java-side serializable objects and hands them over through the held DottestJavaProcess.
 * Violation and test results are gathered into a SerializableResultsCollection and written to a
 * numbered XML file in a temporary tool directory; only that file's path is sent as a request.
 * Coverage, metrics, Roslyn rule, machine-learning and setup-problem callbacks put a path or
 * values straight into a message. Test conversion uses two pieces of instance state: an optional
 * map from assembly names to localizer explorers, which fills in missing source locations, and a
 * count of repeated xUnit fixture keys, which feeds test ids.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using java.lang;
using java.util;
using com.velvevio.dottest.messages.results;
using Velvevio.Dottest.CodingStandards.Driver.Common;
using Velvevio.Dottest.CodingStandards.Driver.Common.Results;
using Velvevio.Dottest.Logging;
using Velvevio.Dottest.Parser;
using Velvevio.Dottest.Parser.API;
using Velvevio.Dottest.Solutions;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Common.Progress;
using Velvevio.Dottest.Common.Primitives.Directories;
using Velvevio.Dottest.CodingStandards.Common.Api.Config;
using Velvevio.Dottest.CodingStandards.Common.Violations;
using Velvevio.Dottest.CodingStandards.Common.Api.Violations;
using Velvevio.Dottest.Solutions.Analyzer.Common.Solutions;
using Velvevio.Dottest.Solutions.Analyzer.Api;
using Velvevio.Dottest.Symbols.Localizers;
using Velvevio.Dottest.CodingStandards.Common.Api;
using Velvevio.Dottest.UnitTests.Api.Model;
using Velvevio.Dottest.UnitTests.JavaConverters;
using MethodKind = Velvevio.Dottest.Symbols.Localizers.MethodKind;
using Velvevio.Dottest.Tool.App.SetupProblems;

namespace Velvevio.Dottest.Tool.App
{
    /// <summary>
    /// Serves as both checker and execution listener. The exception, console message, checked-files
    /// and progress callbacks have empty bodies, so violations are the only checker output that
    /// reaches the Java process.
    /// </summary>
    internal class JavaCheckerDriverListener : ICheckerDriverListener, IExecutionDriverListener
    {
        #region static fields

        /// <summary>
        /// Guards _counter. Because that counter is static and shared by every listener instance,
        /// the lock stops two concurrent reports from taking the same file number.
        /// </summary>
        private static readonly object _counterLock = new object();

        #endregion

        #region fields

        /// <summary>
        /// FindLocalizerExplorerFor looks up keys here as assembly names in three forms. The field
        /// stays null when the two-argument constructor is used, and then no missing suite or test
        /// location can be looked up.
        /// </summary>
        private IDictionary<string, KeyValuePair<AssemblyLocalizer, LocalizerExplorer>> _locationsProvider;

        #endregion

        #region fields

        /// <summary>
        /// Counts how many suites with the same xUnit fixture key this instance has converted: 0
        /// the first time, then 1, 2 and so on. It is never cleared, so counts carry over between
        /// separate AfterTestsExecuted calls on the same listener.
        /// </summary>
        readonly IDictionary<string, int> _fixtureDuplicationMap = new Dictionary<string, int>();
        private readonly DottestJavaProcess _javaProcess;
        /// <summary>
        /// Holds the next number for result request files. It is static, so numbering is unique
        /// across listener instances in the process, and it is read or changed only under
        /// _counterLock.
        /// </summary>
        private static int _counter = 0;
        private ILeveledConsole _console;
        #endregion

        #region static readonly fields

        private static readonly ILog LOG = Log.Get(typeof(JavaCheckerDriverListener));

        #endregion

        /// <summary>
        /// Leaves _locationsProvider null, so suites and tests without their own location are sent
        /// without one.
        /// </summary>
        public JavaCheckerDriverListener(DottestJavaProcess javaProcess, ILeveledConsole console)
        {
            _javaProcess = javaProcess;
            _console = console;
        }

        /// <summary>
        /// With this constructor, suites and tests that lack a location can be located through the
        /// assembly localizer and explorer registered for their assembly.
        /// </summary>
        public JavaCheckerDriverListener(DottestJavaProcess javaProcess, ILeveledConsole console,
            IDictionary<string, KeyValuePair<AssemblyLocalizer, LocalizerExplorer>> locationsProvider)
        {
            _javaProcess = javaProcess;
            _console = console;
            _locationsProvider = locationsProvider;
        }

        #region Implementation of ICheckerDriverListener

        public void AfterExceptionReported(ICollection<CheckerExceptionResult> result)
        {
        }

        /// <summary>
        /// Sorts the batch by runtime type: DriverViolation goes to coding-standards violations,
        /// FlowAnalysisViolation goes to flow-analysis violations, and any other IRunnerViolation
        /// is dropped. One request file is written per call, even when nothing in the batch was
        /// convertible.
        /// </summary>
        public void AfterViolationReported(ICollection<IRunnerViolation> violations)
        {
            SerializableResultsCollection collection = new SerializableResultsCollection();
            var codingStandardsViolations = collection.getCodingStandardsViolations();
            var flowAnalysisViolations = collection.getFlowAnalysisViolations();
            foreach (var analyzerViolation in violations)
            {
                // The DriverViolation check comes first, so an object that matched both types
                // would be reported as a coding-standards violation.
                if (analyzerViolation is DriverViolation)
                {
                    var serializableViolation = GetSerializableViolation((DriverViolation)analyzerViolation);
                    codingStandardsViolations.add(serializableViolation);
                }
                else if (analyzerViolation is FlowAnalysisViolation)
                {
                    FlowAnalysisViolation flowAnalysisViolation = (FlowAnalysisViolation)analyzerViolation;
                    var serializedFlowAnalysisViolation = GetFlowAnalysisSerializableViolation(flowAnalysisViolation);
                    flowAnalysisViolations.add(serializedFlowAnalysisViolation);
                }
            }

            SendReportResultsRequest(collection);
        }

        /// <summary>
        /// Copies the flow-analysis violation field by field. Locations and descriptor lists go
        /// through the converters below, which return empty objects instead of nulls. The return
        /// type is object, so the caller adds the result untyped.
        /// </summary>
        private object GetFlowAnalysisSerializableViolation(FlowAnalysisViolation flowAnalysisViolation)
        {
            var serializedViolation = new FlowAnalysisSerializableViolation();
            serializedViolation.setViolationId(flowAnalysisViolation.ViolationId);
            serializedViolation.setAnalyzerId(flowAnalysisViolation.AnalyzerId);
            serializedViolation.setAttributes(ConvertToSerializableMap(flowAnalysisViolation.Attributes));
            serializedViolation.setCauseLocation(ConvertToSerializableLocation(flowAnalysisViolation.CauseLocation));
            serializedViolation.setCauseMessage(flowAnalysisViolation.CauseMessage);
            serializedViolation.setElementDescriptors(ConvertDescriptors(flowAnalysisViolation.ElementDescriptors));
            serializedViolation.setLanguageId(flowAnalysisViolation.LanguageId);
            serializedViolation.setMessage(flowAnalysisViolation.Message);
            serializedViolation.setNamespace(flowAnalysisViolation.Namespace);
            serializedViolation.setPointMessage(flowAnalysisViolation.PointMessage);
            serializedViolation.setResultLocation(ConvertToSerializableLocation(flowAnalysisViolation.ResultLocation));
            serializedViolation.setRuleHiddenMessage(flowAnalysisViolation.RuleHiddenMessage);
            serializedViolation.setRuleId(flowAnalysisViolation.RuleId);
            serializedViolation.setRuleImportantPointMessage(flowAnalysisViolation.RuleImportantPointMessage);
            serializedViolation.setTrackedVariablesMessages(ConvertToSerializableMap(flowAnalysisViolation.TrackedVariablesMessages));
            serializedViolation.setFlowPathDescription(flowAnalysisViolation.FlowPathDescription);
            return serializedViolation;
        }

        static SerializableViolationLocation ConvertToSerializableLocation(DriverSourceLocation loc)
        {
            SerializableViolationLocation serializableLoc = new SerializableViolationLocation();
            if (loc != null)
            {
                serializableLoc.setFile(loc.File.Path);
                
                serializableLoc.setStartingLine(loc.StartLine ?? 0);
                serializableLoc.setStartingLineOffset(loc.StartColumn ?? 0);
                serializableLoc.setEndingLine(loc.EndLine ?? 0);
                serializableLoc.setEndingLineOffset(loc.EndColumn ?? 0);
                // Project fields are filled only for solution-backed locations; plain source
                // locations leave them unset.
                if(loc is SolutionDriverSourceLocation solutionLocation)
                {
                    serializableLoc.setProjectName(solutionLocation.ProjectName);
                    serializableLoc.setProjectId(solutionLocation.ProjectId);
                    serializableLoc.setProjectPath(solutionLocation.ProjectPath);
                    serializableLoc.setProjectRelativePath(solutionLocation.ProjectRelativePath);
                    serializableLoc.setProjectDir(solutionLocation.ProjectDir);
                }
            }
            return serializableLoc;
        }

        /// <summary>
        /// Works together with ConvertDescriptor, which calls back here for each descriptor's
        /// Children, so the whole descriptor tree is converted. A null list at any level yields an
        /// empty array.
        /// </summary>
        FlowAnalysisSerializableElementDescriptor[] ConvertDescriptors(IEnumerable<FlowAnalysisElementDescriptor> list)
        {
            List<FlowAnalysisSerializableElementDescriptor> serializableDescriptors = new List<FlowAnalysisSerializableElementDescriptor>();
            if (list != null)
            {
                serializableDescriptors.AddRange(
                    list.Select(ConvertDescriptor)
                    );
            }
            return serializableDescriptors.ToArray();
        }

        FlowAnalysisSerializableElementDescriptor ConvertDescriptor(FlowAnalysisElementDescriptor descriptor)
        {
            FlowAnalysisSerializableElementDescriptor serializableDescriptor = new FlowAnalysisSerializableElementDescriptor();
            serializableDescriptor.setAttributes(ConvertToSerializableMap(descriptor.Attributes));
            serializableDescriptor.setChildren(ConvertDescriptors(descriptor.Children));
            serializableDescriptor.setAnnotations(ConvertAnnotations(descriptor.Annotations));
            serializableDescriptor.setDescription(descriptor.Description);
            serializableDescriptor.setImportant(descriptor.Important);
            serializableDescriptor.setKind(descriptor.Kind);
            serializableDescriptor.setLocation(ConvertToSerializableLocation(descriptor.Location));
            serializableDescriptor.setProperties(ConvertToSerializableMap(descriptor.Properties));
            serializableDescriptor.setThrowingMethod(descriptor.ThrowingMethod);
            serializableDescriptor.setThrownTypes(descriptor.ThrownTypes);
            serializableDescriptor.setType(descriptor.Type);
            return serializableDescriptor;
        }

        /// <summary>
        /// A null annotation list yields an empty array, not null.
        /// </summary>
        SerializablePathElementAnnotation[] ConvertAnnotations(List<FlowAnalysisPathElementAnnotation> annotations)
        {
            List<SerializablePathElementAnnotation> serializableAnnotations = new List<SerializablePathElementAnnotation>();
            if (annotations != null)
            {
                serializableAnnotations.AddRange(
                    annotations.Select(ConvertAnnotation)
                    );
            }
            return serializableAnnotations.ToArray();
        }

        SerializablePathElementAnnotation ConvertAnnotation(FlowAnalysisPathElementAnnotation annotation)
        {
            SerializablePathElementAnnotation serializableAnnotation = new SerializablePathElementAnnotation();
            serializableAnnotation.setMessage(annotation.Message);
            serializableAnnotation.setKind(annotation.Kind);
            return serializableAnnotation;
        }

        /// <summary>
        /// Builds a java.util.HashMap from the entries. A later entry with the same key replaces an
        /// earlier one, so only the last value for each key is kept.
        /// </summary>
        static SerializableMap ConvertToSerializableMap(IEnumerable<ParameterDictionaryEntry> list)
        {
            SerializableMap serializableMap = new SerializableMap();
            Map map = new HashMap();
            foreach (var entry in list)
            {
                map.put(entry.Key, entry.Value);
            }

            serializableMap.setMap(map);
            return serializableMap;
        }

        /// <summary>
        /// The violation's Resolution becomes the message. For the namespace, a rendered
        /// NamespaceLocalizer wins, and NamespaceLocalizerXml is used only when the localizer
        /// itself is null; a localizer that renders to null leaves the namespace unset. Unlike
        /// ConvertToSerializableLocation, a null Location here leaves the violation with no
        /// location object at all.
        /// </summary>
        static SerializableViolation GetSerializableViolation(DriverViolation driverViolation)
        {
            var serializableViolation = new SerializableViolation();
            serializableViolation.setMessage(driverViolation.Resolution);
            serializableViolation.setRuleId(driverViolation.RuleId);
            if (driverViolation.NamespaceLocalizer != null)
            {
                string namespaceView = LocalizerViewUtil.GetLocalizerView(driverViolation.NamespaceLocalizer, LocalizerFormatOptions.None);
                if (namespaceView != null)
                {
                    serializableViolation.setNamespace(namespaceView);
                }
            }
            else if (!string.IsNullOrEmpty(driverViolation.NamespaceLocalizerXml))
            {
                serializableViolation.setNamespace(driverViolation.NamespaceLocalizerXml);
            }
            if (driverViolation.Location != null)
            {
                var location = driverViolation.Location;
                var serializableLocation = new SerializableViolationLocation();
                serializableLocation.setFile(location.File.Path);
                // Missing line or column values become 0, the same as in
                // ConvertToSerializableLocation.
                serializableLocation.setStartingLine(location.StartLine ?? 0);
                serializableLocation.setStartingLineOffset(location.StartColumn ?? 0);

                serializableLocation.setEndingLine(location.EndLine ?? 0);
                serializableLocation.setEndingLineOffset(location.EndColumn ?? 0);

                if (location is SolutionDriverSourceLocation solutionLocation)
                {
                    serializableLocation.setProjectName(solutionLocation.ProjectName);
                    serializableLocation.setProjectId(solutionLocation.ProjectId);
                    serializableLocation.setProjectPath(solutionLocation.ProjectPath);
                    serializableLocation.setProjectRelativePath(solutionLocation.ProjectRelativePath);
                    serializableLocation.setProjectDir(solutionLocation.ProjectDir);
                }

                serializableViolation.setLocation(serializableLocation);
            }
            return serializableViolation;
        }

        public void AfterConsoleMessagePosted(string message, MessageType type, MessageSeverity severity)
        {
        }

        public void AfterFilesChecked(ICollection<DriverFileResource> resources)
        {
        }

        public void AfterProgressChanged(int ticks)
        {
        }

        #endregion

        /// <summary>
        /// AdaptTestFixture adds the execution violations it finds to this same collection, so
        /// suites and their failures go out in one request file. A null test sequence sends
        /// nothing.
        /// </summary>
        public void AfterTestsExecuted(IArtifact sln, IEnumerable<TestSuiteDefinition> tests)
        {
            SerializableResultsCollection collection = new SerializableResultsCollection();
            if (tests != null)
            {
                foreach (var test in tests)
                {
                    var serializableTestSuite = AdaptTestFixture(sln, test, collection);
                    collection.getExecutionResults().add(serializableTestSuite);
                }
                SendReportResultsRequest(collection);
            }
        }

        /// <summary>
        /// Discovered suites and violations arrive already serialized and are copied unchanged into
        /// a fresh collection. One request is sent per call, even when both sequences are empty.
        /// </summary>
        public void AfterTestsDiscovered(IEnumerable<SerializableTestSuite> tests, IEnumerable<SerializableExecutionViolation> executionViolations)
        {
            var collection = new SerializableResultsCollection();
            foreach (var suite in tests)
            {
                collection.getExecutionResults().add(suite);
            }
            foreach (var violation in executionViolations)
            {
                collection.getExecutionViolations().add(violation);
            }
            SendReportResultsRequest(collection);
        }

        /// <summary>
        /// Serializes the collection to a numbered XML file and sends only its path. The file is
        /// written before the request object is created, so the path in the message refers to a
        /// file that already exists.
        /// </summary>
        private void SendReportResultsRequest(SerializableResultsCollection collection)
        {
            var outputDir = DotTestDirectoriesManagerSingleton.Instance.GetTempToolDirectory("DotTest_Dtp");
            string counter;
            lock (_counterLock)
            {
                // Numbers are zero-padded to five digits; for example, 7 becomes "00007", giving
                // ResultsRequest_00007.xml. PadLeft never truncates, so from 100000 on the name
                // grows to six digits.
                counter = _counter.ToString(CultureInfo.InvariantCulture).PadLeft(5, '0');
                _counter++;
            }
            var requestFilePath = Path.Combine(outputDir, $"ResultsRequest_{counter}.xml");
            LOG.Info($"Writing results request to file: {requestFilePath}");
            SerializableResultsCollection.serialize(collection, new global::java.io.File(requestFilePath));
            var messageToSend = new global::com.velvevio.dottest.messages.results.ReportResultsRequest();
            messageToSend.setRequestFile(requestFilePath);
            _javaProcess.SendRequestAsync(messageToSend);
        }

        /// <summary>
        /// Adapt C# Test sources into Java (Proxied) Test Suites.
        /// </summary>
        /// <param name="sln">Artifact</param>
        /// <param name="suiteDefinition">serializable test suite to convert</param>
        /// <param name="collection">result collection</param>
        /// <returns>Converted <see cref="SerializableTestSuite"/></returns>
        public SerializableTestSuite AdaptTestFixture(IArtifact sln, TestSuiteDefinition suiteDefinition, SerializableResultsCollection collection)
        {
            // nestedTests collects every top-level converted test: either the plain tests, or the
            // single parent test of a parameterized suite. It becomes the suite's children at the
            // end.
            var testSuite = new SerializableTestSuite();
            var nestedTests = new List<SerializableTest>();

            if (suiteDefinition.Name != null)
            {
                testSuite.setName(suiteDefinition.Name);
            }

            // For parameterized suites, the relations go on the parent test built in AdaptTestCase
            // instead of on the suite.
            if (!suiteDefinition.IsParameterizedSuite)
            {
                testSuite.setRelations(ToJavaMap(suiteDefinition.Relations));
            }

            var suiteLocation = suiteDefinition.Location;
            TypeLocalizer parentSuiteLocalizer = null;
            LocalizerExplorer explorer = null;
            // Without a location on the definition, the suite is found by building a type
            // localizer for its name inside the assembly localizer. The localizer and explorer
            // found here are passed down so each test can look up its own method. When the
            // definition already has a location, both stay null and tests without their own
            // location get none.
            if (suiteLocation == null)
            {
                var explorerFor = FindLocalizerExplorerFor(suiteDefinition.Assembly);
                if (explorerFor.Key != null && explorerFor.Value != null)
                {
                    explorer = explorerFor.Value;
                    parentSuiteLocalizer = CreateTypeLocalizer(explorerFor.Key, suiteDefinition.Name);
                    // Only the first reported location is used; an empty result leaves
                    // suiteLocation null.
                    var location = explorer.GetLocalizerLocation(parentSuiteLocalizer).FirstOrDefault();
                    if (suiteLocation == null)
                    {
                        suiteLocation = location;
                    }
                }
            }
            if (suiteLocation != null)
            {
                testSuite.setEndingLine(suiteLocation.EndLine);
                testSuite.setStartingLine(suiteLocation.StartLine);
                testSuite.setEndingLineOffset(suiteLocation.EndColumn);
                testSuite.setStartingLineOffset(suiteLocation.StartColumn);
                var testSuitePath = suiteLocation.FileResource.Path;
                testSuite.setFile(testSuitePath);
                var testSuitePathLowercase = testSuitePath?.ToLowerInvariant();
                // Visits every artifact in the solution, returning true for each one. Project data
                // is copied from any project child whose Location equals the suite file path,
                // ignoring case. If several children match, the last one visited wins. A null or
                // empty suite path matches nothing.
                sln.Traverse(artifact =>
                {
                    if (artifact is IProjectChild child)
                    {
                        if (!string.IsNullOrEmpty(testSuitePathLowercase))
                        {
                            if (child.Location?.ToLowerInvariant() == testSuitePathLowercase)
                            {
                                testSuite.setProjectRelativePath(child.GetResourcePath(child.ContainingProject));
                                // A project without an id gets an empty string, which the xUnit id
                                // choice below treats the same as a missing id.
                                testSuite.setProjectId(child.ContainingProject.GetProjectId() ?? string.Empty);
                                testSuite.setProjectDir(child.ContainingProject.ProjectDirectory);
                                testSuite.setProjectName(child.ContainingProject.Name);
                                testSuite.setProjectPath(child.ContainingProject.ProjectInfo.FullResourcePath);
                            }
                        }
                    }

                    return true;
                }, DummyProgress.Instance);
            }
            string fixtureId = null;
            string fixtureIdDuplicationKey = null;
            // For xUnit, the fixture id prefers the project id, then the project-relative path,
            // then the assembly name. For example, an empty project id, relative path
            // "Tests/MathTests.cs" and suite name "Ns.MathTests" give the key
            // "Tests/MathTests.cs_Ns.MathTests". The key's count in _fixtureDuplicationMap (0 the
            // first time, 1 the second) later becomes a suffix on every test id in the suite.
            if (suiteDefinition.TestingFramework == UnitTestingFramework.XUnit)
            {
                fixtureId = string.IsNullOrEmpty(testSuite.getProjectId())
                    ? (string.IsNullOrEmpty(testSuite.getProjectRelativePath()) ? suiteDefinition.Assembly : testSuite.getProjectRelativePath())
                    : testSuite.getProjectId();
                fixtureIdDuplicationKey = fixtureId + "_" + suiteDefinition.Name;
                if (_fixtureDuplicationMap.ContainsKey(fixtureIdDuplicationKey))
                {
                    _fixtureDuplicationMap[fixtureIdDuplicationKey] = _fixtureDuplicationMap[fixtureIdDuplicationKey] + 1;
                }
                else
                {
                    _fixtureDuplicationMap.Add(fixtureIdDuplicationKey, 0);
                }
                testSuite.setId(fixtureIdDuplicationKey);
            }
            else
            {
                // Other frameworks use the suite name, then its Id, then its hash code, with no
                // duplication counting, so fixtureIdDuplicationKey stays null.
                testSuite.setId(suiteDefinition.Name ?? suiteDefinition.Id ?? suiteDefinition.GetHashCode().ToString());
            }

            SerializableTest parentTest = null;
            List<SerializableTestCase> children = new List<SerializableTestCase>();
            foreach (var testDefinition in suiteDefinition.Tests)
            {
                // Has a value exactly when the suite was counted above, that is, for xUnit;
                // nothing in the loop changes it, so every test of the suite gets the same number.
                int? numerator =  string.IsNullOrEmpty(fixtureIdDuplicationKey) ? 
                    (int?)null
                    :
                    _fixtureDuplicationMap[fixtureIdDuplicationKey];
                // A parameterized suite is folded into one parent test, created by the first
                // AdaptTestCase call through the ref argument, and each test definition becomes a
                // case under that parent.
                if (!suiteDefinition.IsParameterizedSuite)
                {
                    AdaptTest(testDefinition, parentSuiteLocalizer, explorer, nestedTests, sln, collection, fixtureId, numerator);
                }
                else
                {
                    children.Add(AdaptTestCase(testDefinition, parentSuiteLocalizer, explorer, nestedTests, sln, collection, fixtureId, ref parentTest, numerator));
                }
            }

            // The parent receives its cases only after all of them are built, as an array made
            // from the list.
            if (parentTest != null && children.Count > 0)
            {
                parentTest.setChildren(children.ToArray());
            }

            // Points every top-level test back to the suite before the suite's children array is
            // set.
            nestedTests.ForEach(t => t.setParent(testSuite));
            testSuite.setChildren(nestedTests.ToArray());
            return testSuite;
        }

        /// <summary>
        /// Tries three key forms in order: the name without extension, the file name, and the
        /// string as given. For example, "bin/Tests.dll" is looked up as "Tests", then "Tests.dll",
        /// then "bin/Tests.dll". The first hit is returned. A missing provider, an empty name or no
        /// match each give a pair of nulls, and callers check both halves.
        /// </summary>
        private KeyValuePair<AssemblyLocalizer, LocalizerExplorer> FindLocalizerExplorerFor(string assemblyName)
        {
            if (_locationsProvider != null)
            {
                if (!string.IsNullOrEmpty(assemblyName))
                {
                    var friendlyName = Path.GetFileNameWithoutExtension(assemblyName);
                    if (_locationsProvider.ContainsKey(friendlyName))
                    {
                        LOG.Info("Localizer explorer found for file name without extension: " + assemblyName);
                        return _locationsProvider[friendlyName];
                    }

                    friendlyName = Path.GetFileName(assemblyName);
                    if (_locationsProvider.ContainsKey(friendlyName))
                    {
                        LOG.Info("Localizer explorer found for file name: " + assemblyName);
                        return _locationsProvider[friendlyName];
                    }

                    if (_locationsProvider.ContainsKey(assemblyName))
                    {
                        LOG.Info("Localizer explorer found for assemblyName: " + assemblyName);
                        return _locationsProvider[assemblyName];
                    }
                }
                LOG.Warn("Unable to find localizer explorer for: " + assemblyName);
            }
            else
            {
                LOG.Info("Location provider is not initialized.");
            }
            return new KeyValuePair<AssemblyLocalizer, LocalizerExplorer>(null, null);
        }

        /// <summary>
        /// Turns a dotted full name into nested namespace localizers plus a final type. For
        /// example, "A.B.C" gives namespace A, namespace B inside it, and type C; a name without
        /// dots goes into the empty namespace. Split always yields at least one part, so null is
        /// returned only for a null name.
        /// </summary>
        private static TypeLocalizer CreateTypeLocalizer(AssemblyLocalizer assemblyLocalizer, string fullTypeName)
        {
            if (fullTypeName != null)
            {
                Queue<string> splitTestClass = new Queue<string>(fullTypeName.Split('.'));
                if (splitTestClass.Count == 1)
                {
                    return assemblyLocalizer.ConstructNamespaceLocalizer(string.Empty).ConstructTypeLocalizer(fullTypeName);
                }
                else if (splitTestClass.Count > 1)
                {
                    NamespaceLocalizer namespaceLocalizer = assemblyLocalizer.ConstructNamespaceLocalizer(splitTestClass.Dequeue());
                    while (splitTestClass.Count > 1)
                    {
                        namespaceLocalizer = namespaceLocalizer.ConstructNamespaceLocalizer(splitTestClass.Dequeue());
                    }
                    return namespaceLocalizer.ConstructTypeLocalizer(splitTestClass.Dequeue());
                }
            }
            return null;
        }

        /// <summary>
        /// Called once per test of a parameterized suite with the same ref parentTest. The first
        /// call creates the parent (id, file, relations, location, status) and adds it to tests;
        /// later calls only build cases. Each call returns its case, and the caller later attaches
        /// all returned cases to the parent.
        /// </summary>
        private SerializableTestCase AdaptTestCase(TestDefinition testDefinition, TypeLocalizer parentSuiteLocalizer, LocalizerExplorer explorer,
            List<SerializableTest> tests, IArtifact sln, SerializableResultsCollection collection, string idPrefix, ref SerializableTest parentTest, int? fixtureNumerator)
        {
            if (parentTest == null)
            {
                parentTest = new SerializableTest();
                string testName = testDefinition.ParentSuite.Name;
                parentTest.setName(testName);
                // The parent id follows the same scheme as AdaptTest: prefix "P", suite name "S"
                // and numerator 1 give "P_S_1". Without a prefix, the id is the suite Id plus the
                // optional suffix.
                var numeratorStr = fixtureNumerator.HasValue ? "_" + fixtureNumerator.ToString() : null;
                if (!string.IsNullOrEmpty(idPrefix))
                {
                    parentTest.setId(idPrefix + "_" + parentTest.getName() + numeratorStr);
                }
                else
                {
                    parentTest.setId(testDefinition.ParentSuite.Id + numeratorStr);
                }

                if (parentSuiteLocalizer != null && explorer != null)
                {
                    // Looks up the method named by MethodName as a parameterless void action on
                    // the suite type. Only the file of the first location is used, and a location
                    // on the definition itself overrides it just below.
                    TypeLocalizer voidTypeLocalizer = BaseTypesLocalizersCollection.GetTypeLocalizer("void");
                    MethodLocalizer methodLocalizer = parentSuiteLocalizer.ConstructMethodLocalizer(testDefinition.MethodName, voidTypeLocalizer,
                        new TypeLocalizer[0], false, MethodKind.Action);
                    var location = explorer.GetLocalizerLocation(methodLocalizer).FirstOrDefault();
                    if (location != null && parentTest.getFile() == null)
                    {
                        parentTest.setFile(location.FileResource.Path);
                    }
                }

                parentTest.setRelations(ToJavaMap(testDefinition.ParentSuite.Relations));
                var testLocation = testDefinition.Location;
                if(testLocation != null)
                {
                    parentTest.setEndingLine(testLocation.EndLine);
                    parentTest.setStartingLine(testLocation.StartLine);
                    parentTest.setEndingLineOffset(testLocation.EndColumn);
                    parentTest.setStartingLineOffset(testLocation.StartColumn);
                    parentTest.setFile(testLocation.FileResource.Path);
                }
                // Starts as NONE so that a later case with a real status can set it.
                parentTest.setStatus(Status.NONE.ToString());
                tests.Add(parentTest);
            }

            SerializableTestCase subTest = new SerializableTestCase();
            subTest.setTestCaseId(testDefinition.Id);
            subTest.setName(testDefinition.Name);
            subTest.setStatus(testDefinition.Status.ToString());
            subTest.setParent(parentTest);
            // A failure record is created only when the status is not NONE and a result exists. It
            // is keyed by the case id so it can be matched to this case.
            if (testDefinition.Status != Status.NONE && testDefinition.Result != null)
            {
                TestExecutionResult executionResult = testDefinition.Result;
                var violation = new SerializableExecutionViolation();
                violation.setMessage(executionResult.Message);
                violation.setExecutionException(ExecutionExceptionConverter.AdaptExecutionException(
                    new SolutionSerializableFrameLocationFactory(sln), executionResult.ResultTrace));
                violation.setTestCaseId(subTest.getTestCaseId());
                violation.setTestStatus(TestStatusConverter.Convert(testDefinition.Status));
                collection.getExecutionViolations().add(violation);
            }

            // The parent takes the status of the first case whose status is not NONE, and later
            // cases never change it. For example, cases with statuses NONE, X and Y leave the
            // parent at X.
            if (parentTest.getStatus() == Status.NONE.ToString())
            {
                parentTest.setStatus(testDefinition.Status.ToString());
            }
            subTest.setExecutionTime(testDefinition.ExecutionTime);
            return subTest;
        }

        /// <summary>
        /// Converts one non-parameterized test and appends it to tests. With a prefix, the id is
        /// prefix_Id plus _numerator when present; for example, prefix "P", Id "T" and numerator 0
        /// give "P_T_0". Without a prefix, the id is Id or Id_numerator.
        /// </summary>
        private void AdaptTest(TestDefinition testDefinition, TypeLocalizer parentSuite, LocalizerExplorer explorer,
            List<SerializableTest> tests, IArtifact sln, SerializableResultsCollection collection, string idPrefix, int? fixtureNumerator)
        {
            var serializableTest = new SerializableTest();
            if (!string.IsNullOrEmpty(idPrefix))
            {
                serializableTest.setId(idPrefix + "_" + testDefinition.Id + (fixtureNumerator.HasValue ? "_" + fixtureNumerator.ToString() : null));
            }
            else
            {
                if (!fixtureNumerator.HasValue)
                {
                    serializableTest.setId(testDefinition.Id);
                }
                else
                {
                    serializableTest.setId(testDefinition.Id + "_" + fixtureNumerator.ToString() );
                }
            }
            serializableTest.setName(testDefinition.Name);
            serializableTest.setStatus(testDefinition.Status.ToString());
            serializableTest.setExecutionTime(testDefinition.ExecutionTime);
            serializableTest.setRelations(ToJavaMap(testDefinition.Relations));

            var location = testDefinition.Location;

            // Without a location of its own, the test is looked up as a parameterless method named
            // by its Name on the suite type. If that fails, the suite's own location is used, so
            // the test at least points at its class.
            if (location == null && parentSuite != null && explorer != null)
            {
                FakeTypeLocalizer voidTypeLocalizer = LocalizerFactory.ConstructFakeTypeLocalizer();
                MethodLocalizer methodLocalizer = parentSuite.ConstructMethodLocalizer(testDefinition.Name, voidTypeLocalizer,
                    new List<TypeLocalizer>(), false, MethodKind.Action);

                ICollection<Location> locations = explorer.GetLocalizerLocation(methodLocalizer);
                if (locations.Any())
                {
                    location = locations.First();
                }
                else
                {
                    LOG.Info("Unable to find location of test case with localizer: " + methodLocalizer);
                    LOG.Info("Falling back to location of suite with localizer: " + parentSuite);
                    ICollection<Location> suiteLocations = explorer.GetLocalizerLocation(parentSuite);
                    if (suiteLocations.Any())
                    {
                        location = suiteLocations.First();
                    }
                    else
                    {
                        LOG.Error("Fallback to location of suite have failed.");
                    }
                }
            }
            if (location != null)
            {
                serializableTest.setEndingLine(location.EndLine);
                serializableTest.setStartingLine(location.StartLine);
                serializableTest.setEndingLineOffset(location.EndColumn);
                serializableTest.setStartingLineOffset(location.StartColumn);
                serializableTest.setFile(location.FileResource.Path);
            }

            tests.Add(serializableTest);
            
            // The failure record is keyed by the serializable id set above, so it matches this
            // test.
            if (testDefinition.Status != Status.NONE && testDefinition.Result != null)
            {
                TestExecutionResult executionResult = testDefinition.Result;
                var violation = new SerializableExecutionViolation();
                violation.setMessage(executionResult.Message);
                violation.setExecutionException(ExecutionExceptionConverter.AdaptExecutionException(
                    new SolutionSerializableFrameLocationFactory(sln), executionResult.ResultTrace));
                violation.setTestCaseId(serializableTest.getId());
                violation.setTestStatus(TestStatusConverter.Convert(testDefinition.Status));
                collection.getExecutionViolations().add(violation);
            }
        }

        /// <summary>
        /// Copies the dictionary into a java.util.Hashtable. Hashtable.put rejects null keys and
        /// values, so the entries must have both.
        /// </summary>
        private Hashtable ToJavaMap(IDictionary<string, string> dictionary)
        {
            Hashtable map = new Hashtable();
            foreach (var entry in dictionary)
            {
                map.put(entry.Key, entry.Value);
            }
            return map;
        }

        /// <summary>
        /// Sends the coverage file paths and both mode flags in one asynchronous message; the
        /// sequence is turned into an array here.
        /// </summary>
        public void AfterStaticCoverageComputed(IEnumerable<string> staticCoverageFiles, bool isMergeMode, bool isCollectStaticCoverageMode)
        {
            var msg = new global::com.velvevio.dottest.messages.coverage.ProcessStaticCoverageMessage();
            msg.setIsCollectStaticCoverageMode(isCollectStaticCoverageMode);
            msg.setIsMergeCoverageMode(isMergeMode);
            msg.setCoverageFiles(staticCoverageFiles.ToArray());
            _javaProcess.SendRequestAsync(msg);
        }

        /// <summary>
        /// Unlike the other senders, this one uses the request-and-response call with a two-minute
        /// timeout. The returned response message is not used.
        /// </summary>
        public void ComputeDynamicCoverage(string[] dynamicCoverageDirs)
        {
            var processMsg = new global::com.velvevio.dottest.messages.coverage.ProcessDynamicCoverageRequestMessage();
            processMsg.setCoverageDirs(dynamicCoverageDirs);
            _javaProcess.SendRequestWaitForResponse<global::com.velvevio.dottest.messages.coverage.ProcessDynamicCoverageRequestMessage,
                global::com.velvevio.dottest.messages.coverage.ProcessDynamicCoverageResponseMessage>(processMsg,
                TimeSpan.FromMinutes(2));
        }

        /// <summary>
        /// This method and the two after it each forward one results file path to the Java process
        /// asynchronously, without reading the file.
        /// </summary>
        public void AfterMetricsResultsReported(string resultsFile)
        {
            var msg = new global::com.velvevio.dottest.messages.metrics.ProcessMetricsResultsMessage();
            msg.setMetricsResultsPath(resultsFile);
            _javaProcess.SendRequestAsync(msg);
        }

        public void AfterRoslynRulesResultsReported(string resultsFile)
        {
            var msg = new global::com.velvevio.dottest.messages.metrics.ProcessRoslynRulesResultsMessage();
            msg.setRoslynRulesResultsPath(resultsFile);
            _javaProcess.SendRequestAsync(msg);
        }

        public void AfterMachineLearningAnalysisCompleted(string resultsFile)
        {
            var msg = new global::com.velvevio.dottest.messages.mlearning.ProcessMachineLearningResultsMessage();
            msg.setResultsPath(resultsFile);
            _javaProcess.SendRequestAsync(msg);
        }

        /// <summary>
        /// Creates a new reporter around the Java process's server on every call. The reporter
        /// takes the message before the severity, the reverse of this method's parameter order.
        /// </summary>
        public void AfterSetupProblem(string problemType, int problemSeverity, string problemMessage, string[] problemErrors)
        {
            SetupProblemReporter setupProblemReporter = new SetupProblemReporter(_javaProcess.Server);
            setupProblemReporter.ReportGenericProblem(problemType, problemMessage, problemSeverity, problemErrors);
        }
    }
}
