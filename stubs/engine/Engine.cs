// Stand-in for the analysis engine: the answer to each request of dottestcli, computed from what it is sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using com.velvevio.dottest.communicator;
using com.velvevio.dottest.messages;
using com.velvevio.dottest.messages.analysis;
using com.velvevio.dottest.messages.analysis.data;
using com.velvevio.dottest.messages.configuration;
using com.velvevio.dottest.messages.coverage;
using com.velvevio.dottest.messages.license;
using com.velvevio.dottest.messages.localsettings;
using com.velvevio.dottest.messages.problems;
using com.velvevio.dottest.messages.report;
using com.velvevio.dottest.messages.results;
using com.velvevio.dottest.messages.rules;
using com.velvevio.dottest.messages.scope;
using com.velvevio.dottest.messages.telemetry;
using com.velvevio.dottest.messages.testimpact;

namespace Velvevio.Dottest.Engine
{
    internal sealed class Engine
    {
        // The rules this engine knows: the one the stand-in coding-standards analyzer reports.
        internal static readonly string[] KnownRules = { "STANDIN.TODO" };
        private const string RulesProvider = "New.BuiltIn";

        private readonly AbstractCommunicator _client;
        private readonly Action _exit;
        private readonly Report _report = new Report();
        private java.util.Properties _settings = new java.util.Properties();

        internal Engine(AbstractCommunicator client, Action exit)
        {
            _client = client;
            _exit = exit;
        }

        internal static void Log(string message)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + message);
        }

        internal void Register()
        {
            On<ExitMessage>(m => _exit());
            On<LocalSettingsRequestMessage>(AnswerLocalSettings);
            On<TestConfigurationsRequestMessage>(AnswerTestConfigurations);
            On<MappingRequestMessage>(m => _client.sendMessage(Mapping()));
            On<RefreshRulesRequestMessage>(m => _client.sendMessage(new RefreshRulesResponseMessage()));
            On<RuntimeModeRequestMessage>(m => _client.sendMessage(new RuntimeModeResponseMessage()));
            On<UpdateLoggersRequestMessage>(m => _client.sendMessage(new UpdateLoggersResponseMessage()));
            On<ChangeContextMessage>(m => _client.sendMessage(new ChangeContextMessage()));
            On<RelationTagsRequestMessage>(m => _client.sendMessage(new RelationTagsResponseMessage()));
            On<MachineIdRequestMessage>(AnswerMachineId);
            On<EncodePassRequestMessage>(m =>
            {
                var response = new EncodePassResponseMessage();
                response.setPassword(Encode(m.getPassword()));
                _client.sendMessage(response);
            });
            On<SensitiveSettingsAnonymizeRequestMessage>(AnswerAnonymize);
            On<EulaStatusRequest>(m => _client.sendMessage(new EulaStatusResponse()));
            foreach (var request in typeof(AbstractLicenseRequest).Assembly.GetTypes()
                         .Where(t => !t.IsAbstract && typeof(AbstractLicenseRequest).IsAssignableFrom(t)))
            {
                _client.addMessageReceivedEventListener(request, new Listener(RefuseLicense));
            }
            On<ProcessScopeRequestMessage>(AnswerScope);
            On<ImpactedTestsRequestMessage>(AnswerImpactedTests);
            On<ReportResultsRequest>(m => _report.AddResults(SerializableResultsCollection.deserialize(new java.io.File(m.getRequestFile()))));
            On<ProcessStaticCoverageMessage>(m => _report.AddStaticCoverage(m.getCoverageFiles()));
            On<ProcessDynamicCoverageRequestMessage>(m =>
            {
                _report.AddDynamicCoverage(m.getCoverageDirs());
                _client.sendMessage(new ProcessDynamicCoverageResponseMessage());
            });
            On<InitializeReportsRequestMessage>(m =>
            {
                _report.Reset();
                _client.sendMessage(new InitializeReportsResponseMessage());
            });
            On<GenerateReportRequestMessage>(m => _client.sendMessage(_report.Write(ReportDirectory())));
            On<GenericProblemMessage>(_report.AddProblem);
            On<AddPropertyMessage>(m =>
            {
                if (m.isOverride() || _settings.getProperty(m.getKey()) == null)
                {
                    _settings.setProperty(m.getKey(), m.getValue());
                }
            });
            foreach (var kept in new[] { typeof(LocalSettingsValidatorMessage), typeof(AnalysisStartedMessage), typeof(AnalysisStopedMessage),
                         typeof(UniversalWindowsAppProjectMessage), typeof(AnalyzerStatisticsMessage), typeof(ReportTelemetryEventMessage),
                         typeof(RunPostBuildAnalyzersRequestMessage) })
            {
                _client.addMessageReceivedEventListener(kept, new Listener(m => Log("Kept " + m)));
            }
        }

        private void On<T>(Action<T> handle) where T : AbstractMessage
        {
            _client.addMessageReceivedEventListener(typeof(T), new Listener(m => handle((T)m)));
        }

        // Files in order, then the command-line settings, then the command-line properties: a later value wins.
        private void AnswerLocalSettings(LocalSettingsRequestMessage request)
        {
            var merged = new java.util.Properties();
            foreach (object file in request.getLocalSettingsFiles().toArray())
            {
                using (var input = new java.io.ByteArrayInputStream(File.ReadAllBytes((string)file)))
                {
                    merged.load(input);
                }
            }
            foreach (object pair in request.getCommandLineSettings().toArray().Concat(request.getCommandLineProperties().toArray()))
            {
                merged.setProperty(((StringPair)pair).getKey(), ((StringPair)pair).getValue());
            }
            _settings = merged;
            if (merged.getProperty("dottest.showsettings") == "true")
            {
                _client.sendMessage(new ShowsettingsContentMessage(string.Join(Environment.NewLine,
                    Names(merged).OrderBy(k => k, StringComparer.Ordinal).Select(k => k + "=" + merged.getProperty(k)))));
            }
            var response = new LocalSettingsResponseMessage();
            using (var output = new java.io.ByteArrayOutputStream())
            {
                merged.store(output, "Local settings");
                response.setLocalSettings(output.toByteArray());
            }
            _client.sendMessage(response);
        }

        // builtin://NAME from the builtin folder, user://NAME from the user folders, else a file path.
        // When a configuration asked for is not found, or none is asked, the answer lists all available names.
        private void AnswerTestConfigurations(TestConfigurationsRequestMessage request)
        {
            var available = new SortedDictionary<string, string>(StringComparer.Ordinal);
            AddConfigurations(available, "builtin://", request.getBuiltinConfigsDir());
            foreach (object dir in request.getUserConfigsDir().toArray())
            {
                AddConfigurations(available, "user://", (string)dir);
            }

            var response = new TestConfigurationsResponseMessage();
            var paths = request.getConfigurationUrls().toArray().Cast<string>()
                .Select(url => available.TryGetValue(url, out string known) ? known : url.Contains("://") ? null : LocalPath(url)).ToList();
            if (paths.Count > 0 && paths.All(path => path != null && File.Exists(path)))
            {
                foreach (string path in paths)
                {
                    var properties = new java.util.Properties();
                    using (var input = new java.io.ByteArrayInputStream(File.ReadAllBytes(path)))
                    {
                        properties.load(input);
                    }
                    response.getConfigurations().add(new TestConfigurationMessagePart(Path.GetFileNameWithoutExtension(path), properties));
                }
            }
            else
            {
                foreach (string name in available.Keys)
                {
                    response.getAllAvailableConfigurations().add(name);
                }
            }
            foreach (string rule in KnownRules)
            {
                response.getRuleIdToProviderMapping().put(rule, RulesProvider);
            }
            _client.sendMessage(response);
        }

        private static void AddConfigurations(IDictionary<string, string> available, string scheme, string dir)
        {
            dir = LocalPath(dir);
            if (dir != null && Directory.Exists(dir))
            {
                foreach (string file in Directory.GetFiles(dir, "*.properties").OrderBy(f => f, StringComparer.Ordinal))
                {
                    string url = scheme + Path.GetFileNameWithoutExtension(file);
                    if (!available.ContainsKey(url))
                    {
                        available[url] = file;
                    }
                }
            }
        }

        private static MappingResponseMessage Mapping()
        {
            var response = new MappingResponseMessage();
            response.setCompletedSuccessfully(true);
            foreach (string rule in KnownRules)
            {
                response.getRuleIds().add(rule);
            }
            return response;
        }

        // An id computed from this machine's name and, where the system has one, its machine id file.
        private void AnswerMachineId(MachineIdRequestMessage request)
        {
            string source = Environment.MachineName + (File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : string.Empty);
            using (var sha = SHA256.Create())
            {
                var response = new MachineIdResponseMessage();
                response.setMachineId(string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(source)).Take(8).Select(b => b.ToString("X2"))));
                response.setEnv(Environment.OSVersion.Platform + " " + Environment.MachineName);
                _client.sendMessage(response);
            }
        }

        private static string Encode(string password)
        {
            return "{enc}" + Convert.ToBase64String(Encoding.UTF8.GetBytes(password).Select(b => (byte)(b ^ 0x5A)).ToArray());
        }

        // Values of settings whose key names a secret are masked, and so are all the values given.
        private void AnswerAnonymize(SensitiveSettingsAnonymizeRequestMessage request)
        {
            var response = new SensitiveSettingsAnonymizeResponseMessage();
            foreach (string setting in request.getSettings().toArray().Cast<string>())
            {
                int separator = setting.IndexOf('=');
                string key = separator < 0 ? setting : setting.Substring(0, separator);
                bool secret = new[] { "password", "pass", "secret", "token" }.Any(word => key.ToLowerInvariant().Contains(word));
                response.getSettings().add(secret && separator >= 0 ? key + "=*****" : setting);
            }
            foreach (object value in request.getValues().toArray())
            {
                response.getValues().add("*****");
            }
            _client.sendMessage(response);
        }

        // Every licence is refused.
        private void RefuseLicense(AbstractMessage request)
        {
            string responseName = request.GetType().FullName.Substring(0, request.GetType().FullName.Length - "Request".Length) + "Response";
            var response = (AbstractLicenseResponse)Activator.CreateInstance(request.GetType().Assembly.GetType(responseName));
            response.setLicensed(false);
            Log("Licence refused: " + ((AbstractLicenseRequest)request).getRequestedLicensedFeatureName());
            _client.sendMessage(response);
        }

        // Every file asked about is in scope.
        private void AnswerScope(ProcessScopeRequestMessage request)
        {
            var reader = new com.velvevio.dottest.common.io.FileIOProvider(new java.io.File(request.getRequestFile())).getReader();
            var writer = new com.velvevio.dottest.common.io.FileIOProvider(new java.io.File(request.getResponseFile())).getWriter();
            try
            {
                ProjectFileTestableInputInfo info;
                while ((info = ProjectFileTestableInputInfo.read(reader)) != null)
                {
                    var inScope = new ProjectFileTestableInputInfo(new java.io.File(info.getFile()), info.getProjectName(), info.getProjectGuid(),
                        new java.io.File(info.getProjectDir()), info.getProjectPath(), info.getProjectRelativePath(), true);
                    inScope.write(writer);
                    _report.AddScopeFile(info.getFile());
                }
            }
            finally
            {
                reader.close();
                writer.close();
            }
            _client.sendMessage(new ProcessScopeResponseMessage());
        }

        // The tests the reference report lists (report.xml's <test id>); not successful when it cannot be read.
        private void AnswerImpactedTests(ImpactedTestsRequestMessage request)
        {
            var response = new ImpactedTestsResponseMessage();
            try
            {
                foreach (var test in XDocument.Load(LocalPath(request.getReferenceReportFile())).Descendants("test"))
                {
                    response.getTestPathsToExecute().add((string)test.Attribute("id"));
                }
                response.setIsSuccessful(true);
            }
            catch (Exception e)
            {
                Log("Reference report not read: " + e.Message);
            }
            _client.sendMessage(response);
        }

        // report.location, else reports/ in the folder dottestcli runs in.
        private string ReportDirectory()
        {
            return LocalPath(_settings.getProperty("report.location")) ??
                   Path.Combine(LocalPath(_settings.getProperty("dottest.run.folder")) ?? Directory.GetCurrentDirectory(), "reports");
        }

        private static IEnumerable<string> Names(java.util.Properties properties)
        {
            for (var names = properties.keys(); names.hasMoreElements();)
            {
                yield return (string)names.nextElement();
            }
        }

        internal static string LocalPath(string path)
        {
            return string.IsNullOrEmpty(path) ? null : path.Replace('\\', Path.DirectorySeparatorChar);
        }

        private sealed class Listener : ICommunicatorMessageListener
        {
            private readonly Action<AbstractMessage> _handle;

            internal Listener(Action<AbstractMessage> handle)
            {
                _handle = handle;
            }

            public void onMessageReceived(object sender, MessageReceivedEventArgs args)
            {
                Log("Received " + args.getMessage());
                _handle(args.getMessage());
            }
        }
    }
}
