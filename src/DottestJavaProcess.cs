/*
 * Launches a Java child process and exchanges messages with it through a socket server that this
 * class hosts. Initialize must run first. It routes Java-side logging, starts the server so its
 * port is known, builds a JVM command line carrying that port, starts the process with stdout and
 * stderr copied to files, and blocks until the client connects. The SendRequestWaitForResponse
 * overloads then register temporary listeners, send once, and wait on a per-call lock object that
 * a listener pulses, extending the wait while progress activity keeps arriving. Dispose sends an
 * exit message, waits for the process, stops it if needed, and then disposes the server.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velvevio.TestNET.Common;
using Velvevio.TestNET.Common.Process;
using Velvevio.Dottest.Logging;
using Velvevio.Dottest.Common;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Java.Common;
using Dottest.Framework.InterProcess;
using Velvevio.Dottest.Tool.App.Java;
using Velvevio.Dottest.Tool.App.Java.Logging;
using com.velvevio.dottest.communicator.socket.server;
using com.velvevio.dottest.communicator;
using com.velvevio.dottest.communicator.server;
using Velvevio.Dottest.Java.Common.Collections;
using com.velvevio.dottest.messages;
using com.velvevio.dottest.messages.progress;
using Process = System.Diagnostics.Process;
using com.velvevio.dottest.messages.analysis;
using Velvevio.Dottest.Common.Api.Console;
using System.Windows.Forms;
using Velvevio.Dottest.Common.Primitives.Directories;
using System.Globalization;
using System.Threading;
using com.velvevio.dottest.messages.console;

namespace Velvevio.Dottest.Tool.App
{
    // This class marshals calls from C# to dottest.app.jar
    
    internal sealed class DottestJavaProcess : IDisposable
    {
        /// <summary>
        /// Shared by the outer class and by the nested listeners, which log through it directly.
        /// </summary>
        private static readonly ILog LOG = Log.Get(typeof (DottestJavaProcess));

        /// <summary>
        /// Holds the wrapped interface created in the constructor; Settings and
        /// EngineSystemProperties are read from it while the command line is built.
        /// </summary>
        private readonly IToolCommandLineInterface _commandLineInterface;
        /// <summary>
        /// Set by Dispose(bool) before any cleanup, so cleanup runs at most once.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Null until InitializeJavaCommunicatorServer runs; StopDottestJavaProcess and
        /// StopJavaCommunicatorServer check for null before using it.
        /// </summary>
        private SocketCommunicatorServer _server;
        /// <summary>
        /// Stays null when the Java executable is missing, because StartDottestJavaProcess then
        /// only logs an error.
        /// </summary>
        private ProcessSandboxRunner _javaProcessRunner;
        private ProcessOutputRedirector _javaProcessOutputRedirector;
        /// <summary>
        /// Captured just before the process starts; WaitForJavaProcessToConnect logs the elapsed
        /// time from this value.
        /// </summary>
        private DateTime _javaProcessStartTime;

        /// <summary>
        /// Pairs an asynchronous reader of the runner's output with a writer that copies what the
        /// reader delivers into two files.
        /// </summary>
        class ProcessOutputRedirector : IDisposable
        {
            private ProcessOutputAsyncReader _reader;
            private ProcessOutputFileWriter _writer;

            public ProcessOutputRedirector(ProcessSandboxRunner runner, string stdoutPath, string stderrPath)
            {
                // The reader is built first because the writer takes it as its source.
                _reader = new ProcessOutputAsyncReader(runner);
                _writer = new ProcessOutputFileWriter(_reader, stdoutPath, stderrPath, true);
            }

            #region IDisposable Support
            private bool disposedValue = false;

            /// <summary>
            /// The writer is disposed before the reader it consumes; disposedValue makes later
            /// calls do nothing.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!disposedValue)
                {
                    if (disposing)
                    {
                        if (_writer != null)
                            _writer.Dispose();
                        if (_reader != null)
                            _reader.Dispose();

                    }
                    disposedValue = true;
                }
            }

            public void Dispose()
            {
                // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
                Dispose(true);
            }
            #endregion
        }

        /// <summary>
        /// Forwards progress ticks for one request into an IProgress. Each instance gets a
        /// process-wide unique identifier, which is stamped on the request, so ticks tagged for
        /// other requests are ignored. Accepted ticks also update the inherited LastPing, so they
        /// count as signs of life.
        /// </summary>
        class ProgressEventsListener : ProgressPingListener
        {
            /// <summary>
            /// The counter and its lock are static, so they are shared by all instances; the first
            /// listener gets identifier 1.
            /// </summary>
            static object progressIdentifierMutex = new object();
            static long progressIdentifier = 0;

            private readonly Velvevio.Dottest.Common.Api.Progress.IProgress _progress;
            private readonly long _identifier;
            private readonly MessageSeverity _verbosity;

            public ProgressEventsListener(Velvevio.Dottest.Common.Api.Progress.IProgress progress, MessageSeverity verbosity)
            {
                _progress = progress;
                _verbosity = verbosity;
                // Incrementing and reading under one lock means two listeners created on different
                // threads never get the same identifier.
                lock (progressIdentifierMutex)
                {
                    progressIdentifier++;
                    _identifier = progressIdentifier;
                }
            }

            /// <summary>
            /// Replaces the base ping handling. It casts without checking, so it relies on being
            /// registered only for ProgressTickMessage.
            /// </summary>
            public override void onMessageReceived(object obj, MessageReceivedEventArgs mrea)
            {
                var tickMessage = (ProgressTickMessage)mrea.getMessage();

                if (tickMessage.getProgressIdentifier() == _identifier)
                {
                    // Runs before the verbosity check, so a message demoted here can fall below
                    // the threshold and be dropped.
                    LocalRulesMessageFilter(tickMessage);
                    // Only ticks at or above Verbosity move the bar and refresh LastPing, so
                    // filtered ticks do not extend a caller's wait.
                    if (CommunicatorConsoleMessageListener.adapt(tickMessage.getSeverity()) >= _verbosity)
                    {
                        _progress.Set(tickMessage.getPercentage());
                        _progress.SetSubMessage(tickMessage.getMessage());
                        LastPing = DateTime.Now;
                    }
                    
                }
                
            }

            public long ProgressIdentifier { get { return _identifier; } }

            /// <summary>
            /// Lowers the severity of non-numeric lines under the local-rules prefix. "Refreshing
            /// local rules: 42%" becomes "42" after the prefix is removed and spaces and percent
            /// signs are trimmed; it parses, so its severity is unchanged. "Refreshing local rules:
            /// rules.xml" does not parse, so it becomes LOW.
            /// </summary>
            private void LocalRulesMessageFilter(ProgressTickMessage tickMessage)
            {
                string message = tickMessage.getMessage();
                string refreshingLocalRules = "Refreshing local rules:";

                int result;
                if (message.StartsWith(refreshingLocalRules) && !int.TryParse(message.Remove(0, refreshingLocalRules.Length).Trim().Trim('%'), out result))
                    tickMessage.setSeverity(ConsoleMessageSeverity.LOW);
            }

        }

        /// <summary>
        /// Captures the first message of type TResponse and wakes the waiter by pulsing the
        /// caller's lock object. The waiter checks DidReceive under that same lock before it waits,
        /// so a response that arrives early is not lost.
        /// </summary>
        class CommunicatorMessageListener<TResponse> : ICommunicatorMessageListener where TResponse : AbstractMessage
        {
            private readonly object _semaphore;
            /// <summary>
            /// Volatile because the communicator thread writes these fields and the waiting thread
            /// reads them.
            /// </summary>
            private volatile bool _received;
            private volatile TResponse _response;

            public CommunicatorMessageListener(object semaphore)
            {
                _semaphore = semaphore;
            }

            public void onMessageReceived(object obj, MessageReceivedEventArgs mrea)
            {
                // Only the first response is kept; any later one is logged as an error and
                // discarded.
                if (!_received)
                {
                    // The response is stored before the flag is set, so a reader that sees
                    // DidReceive as true also sees Response.
                    _response = (TResponse)mrea.getMessage();
                    _received = true;
                    LOG.Debug("CommunicatorMessageListener: received reponse: " + _response);
                    // Monitor.Pulse may only be called while holding the monitor, hence the lock.
                    lock (_semaphore)
                    {
                        Monitor.Pulse(_semaphore);
                    }
                }
                else
                {
                    LOG.Error("Received more than one response.");
                }
                
            }

            public TResponse Response
            {
                get { return _response; }
            }

            public bool DidReceive
            {
                get { return _received; }
            }
        }

        /// <summary>
        /// Records the local time of the most recent ProgressPingMessage and ignores every other
        /// message type. LastPing stays null until the first ping arrives.
        /// </summary>
        class ProgressPingListener : ICommunicatorMessageListener
        {
            /// <summary>
            /// The protected setter lets ProgressEventsListener stamp this value when it accepts a
            /// tick.
            /// </summary>
            public DateTime? LastPing { get; protected set; }

            public virtual void onMessageReceived(object obj, MessageReceivedEventArgs mrea)
            {
                if (mrea.getMessage() is ProgressPingMessage)
                {
                    LastPing = DateTime.Now;
                }
            }
        }


        /// <summary>
        /// With the default Verbosity of Warn, ticks whose adapted severity is below Warn never
        /// reach the progress display.
        /// </summary>
        public DottestJavaProcess(ToolCommandLineInterface commandLineInterface)
        {
            // The wrapper returned by ToolCommandLineInterfaceWrapper.Create is stored, not the
            // argument itself.
            _commandLineInterface = ToolCommandLineInterfaceWrapper.Create(commandLineInterface);
            Verbosity = MessageSeverity.Warn;
        }

        public AbstractCommunicator Server
        {
            get { return _server; }
        }

        public MessageSeverity Verbosity { get; set; }

        /// <summary>
        /// The order matters. The server must exist before the process starts, because its port
        /// goes on the command line. The setup is disposed only after the client has connected. A
        /// missing connection throws ApplicationException from the wait step.
        /// </summary>
        public void Initialize()
        {
            InitializeJavaLoggerInThisProcess();

            // The returned listener was registered before the server started listening, so an
            // immediate connection is still observed.
            var listener = InitializeJavaCommunicatorServer();

            using (var setup = new DottestJavaProcessSetup())
            {
                // Done before start so the child process uses the prepared cache directory.
                setup.ClearOrReuseOsgiCache();

                StartDottestJavaProcess(setup);
                // If the Java executable was missing, nothing is started; this wait then ends with
                // ApplicationException after its timeout, unless the debug switch is set.
                WaitForJavaProcessToConnect(listener);
            }
        }

        /// <summary>
        /// The process is stopped first because the exit message travels through the server, which
        /// is disposed second.
        /// </summary>
        private void DisposeJavaProcess()
        {
            StopDottestJavaProcess();
            StopJavaCommunicatorServer();
        }

        /// <summary>
        /// Asks the child to exit, then waits; WaitForFinish returns null when the process has not
        /// finished within the given span. On null, it calls Stop and waits once more. If that also
        /// returns null, it only logs and continues.
        /// </summary>
        private void StopDottestJavaProcess()
        {
            if (_server != null && _javaProcessRunner != null)
            {
                LOG.Info("Sending exit message");
                // Sent only when both the server and the runner exist, that is, after a successful
                // start.
                _server.sendMessage(new ExitMessage());

                LOG.Info("Waiting up to 1 minute for java process to exit.");

                ProcessResult javaProcessResult = _javaProcessRunner.WaitForFinish(new TimeSpan(0, 10, 0));

                if (javaProcessResult == null)
                {
                    LOG.Info("Java process did not exit within 1 minute. Killing it.");
                    _javaProcessRunner.Stop();

                    javaProcessResult = _javaProcessRunner.WaitForFinish(new TimeSpan(0, 1, 0));
                }

                if (javaProcessResult == null)
                {
                    LOG.Info("Java process did not exit within 1 minute. It may remain running.");
                }

            }
            else
            {
                LOG.Info("Java process is already closed.");
            }

            LOG.Info("Closing stdout and stderr pumps");
            // The pumps are closed only after the wait, so they keep running while the process
            // handles the exit message.
            if (_javaProcessOutputRedirector != null)
            {
                _javaProcessOutputRedirector.Dispose();
            }
            
            // The runner is disposed after the redirector, whose reader was built on it.
            if (_javaProcessRunner != null)
            {
                _javaProcessRunner.Dispose();
            }
            
        }

        /// <summary>
        /// Does nothing when Initialize never created the server.
        /// </summary>
        private void StopJavaCommunicatorServer()
        {
            LOG.Info("Disposing communicator sever");
            if (_server != null)
            {
                _server.dispose();
            }
        }

        /// <summary>
        /// Hands the protocol's message classes to the server as a Java Iterable. It registers the
        /// connection listener before startServer and returns that listener so Initialize can wait
        /// on it.
        /// </summary>
        private ClientConnectedEventListener InitializeJavaCommunicatorServer()
        {
            LOG.Info("Initializing Java communicator server");

            java.lang.Iterable messages = new EnumerableToIterableAdapter<java.lang.Class>(MessagesProtocol.Messages);
            _server = new SocketCommunicatorServer(messages);
            var listener = new ClientConnectedEventListener();
            _server.addClientConnectedEventListener(listener);
            _server.startServer();

            // The port is read after startServer and is later passed to the child through a -D
            // switch.
            LOG.Info("Server listens at port: " + _server.getPortNumber().ToString(CultureInfo.InvariantCulture));

            return listener;
        }

        /// <summary>
        /// Routes Java-side log calls in this process through JavaLogWriterAdapter.
        /// </summary>
        private void InitializeJavaLoggerInThisProcess()
        {
            com.velvevio.dottest.logging.Log.setWriter(new JavaLogWriterAdapter());
        }

        /// <summary>
        /// Builds the JVM arguments, starts the process under ProcessSandboxRunner, and attaches
        /// the output redirector. If the Java executable does not exist, it only logs an error and
        /// leaves the runner and redirector null.
        /// </summary>
        private void StartDottestJavaProcess(DottestJavaProcessSetup setup)
        {
            LOG.Info("Initialize dotTEST Java process");

            var approot = setup.BaseDir;
            var javaExePath = setup.JavaExePath;
            var dottestDir = setup.DottestJavaDir;
            var xtestDir = setup.XtestJavaDir;
            var cacheDir = setup.FelixCacheDir;
            // This directory serves as the working directory, the Java logging directory, and the
            // location of java.stdout.txt and java.stderr.txt.
            var loggingDir = DotTestDirectoriesManagerSingleton.Instance.GetToolDataDirectory("DotTest_Dtp", true);

            if (File.Exists(javaExePath))
            {
                var psi = new ProcessStartInfo(javaExePath);

                psi.WorkingDirectory = loggingDir;
                psi.CreateNoWindow = true;
                psi.RedirectStandardError = true;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardInput = true;
                // Redirecting the standard streams requires UseShellExecute to be false.
                psi.UseShellExecute = false;

                // commonSwitches appear in the log; hiddenSwitches, filled from the engine
                // properties file, are only counted there.
                List<string> commonSwitches = new List<string>();
                List<string> hiddenSwitches = new List<string>();

                var className = "com.velvevio.dottest.app.DottestApp";
                // The jar paths are joined with ';', the Windows classpath separator. The whole
                // classpath is quoted below so that paths containing spaces remain one argument.
                var classpath = string.Join(";",
                    new string[]
                    {
                        Path.Combine(dottestDir, "com.velvevio.dottest.app.jar"),
                        Path.Combine(dottestDir, "com.velvevio.dottest.logging.jar"),
                        Path.Combine(dottestDir, "com.velvevio.dottest.common.jar"),
                        Path.Combine(dottestDir, "felix.jar"),
                        Path.Combine(dottestDir, "jna-3.5.1.jar"),
                        Path.Combine(dottestDir, "platform-3.5.1.jar")
                    });

                
                commonSwitches.Add("-cp");

                commonSwitches.Add("\"" + classpath + "\"");

                // Tells the child which local port to connect back to.
                commonSwitches.Add("-Dcom.velvevio.dottest.communicator.port=" +
                                   _server.getPortNumber().ToString(CultureInfo.InvariantCulture));
                // Java side may mix a lot of different logs in one, so better to put Java log into dottest tools directory and not to user directory
                commonSwitches.Add("-Dcom.velvevio.dottest.logging.dir=\"" + loggingDir + "\"");
                commonSwitches.Add("-Dcom.velvevio.dottest.app.dottestJavaDir=\"" + dottestDir + "\"");
                commonSwitches.Add("-Dcom.velvevio.dottest.app.xtestJavaDir=\"" + xtestDir + "\"");
                // Passes this process's id to the child.
                commonSwitches.Add("-Dcom.velvevio.dottest.app.parentProcessPid=" +
                                   Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture));
                commonSwitches.Add("-Dcom.velvevio.dottest.app.osgiStorageDir=\"" + cacheDir + "\"");
                // Chooses the verbose configuration when this logger's level is below Info,
                // otherwise the basic one. A missing file is only logged; the switch is still
                // added.
                var javaLoggingConfigurationPath = Path.Combine(dottestDir,
                    LOG.Level < LogLevel.Info
                        ? "Logging\\logging.verbose.xml"
                        : "Logging\\logging.basic.xml");
                if (!File.Exists(javaLoggingConfigurationPath))
                {
                    LOG.Error("Configuration file for 'log4j' does not exist: " + javaLoggingConfigurationPath);
                    LOG.Error("xtest.java.log will not be created.");
                }

                commonSwitches.Add("-Ddottest.version=" + ToolVersionUtil.ShortVersion);
                commonSwitches.Add("-Ddottest.analyzer.version=" + ToolVersionUtil.InternalVersion);

                var settingsFiles = _commandLineInterface.Settings;

                // Several settings files are joined with ';' into one quoted property; the switch
                // is omitted when the list is null or empty.
                if (settingsFiles != null && settingsFiles.Count > 0)
                {
                    var localSettings = string.Join(";", settingsFiles);
                    commonSwitches.Add("-Dcom.velvevio.dottest.app.localsettings=\"" + localSettings + "\"");
                }

                commonSwitches.Add("-Dcom.velvevio.xtest.logging.config.file=\"" +
                                   javaLoggingConfigurationPath + "\"");

                // When this registry switch is on, a JDWP agent is added with suspend=y, so the
                // JVM waits for a debugger before running. A message box then blocks after Start,
                // and the connection wait has no timeout.
                bool attachOnlyDebug = RegistrySwitchesManager.GetRegistrySwitch(@"DotTest_Dtp\Java", "debug", false, false);
                if (attachOnlyDebug)
                {
                    commonSwitches.Add(
                        "-agentlib:jdwp=transport=dt_socket,suspend=y,server=y,address=7826"
                      );

                }

                // Custom lines from the JVM file are appended after this heap switch.
                commonSwitches.Add("-Xmx1024m");

                commonSwitches.AddRange(ReadJvmCustomProperties(approot));

                // Adds nothing unless the language environment variable holds exactly two
                // dash-separated parts.
                commonSwitches.AddRange(GetDebugChangeLanguageSwitches());

                string xbootclasspath = RegistrySwitchesManager.GetRegistrySwitch( @"DotTest_Dtp\Java\VisualVM", "Xbootclasspath", true, String.Empty);
                if (!String.IsNullOrEmpty(xbootclasspath))
                {
                    // NEEDED FOR PROFILING ONLY
                    commonSwitches.Add($"\"-Xbootclasspath/a:{xbootclasspath}\"");
                    // Lists the packages that the OSGi framework delegates to the boot class
                    // loader, so classes on the appended boot path can be seen from bundles.
                    commonSwitches.Add("-Dorg.osgi.framework.bootdelegation=org.netbeans.lib.profiler.*,sun.*,com.sun.*,javax.*,org.w3c.*,org.xml.*");

                }

                // Engine properties go into the hidden list, so their values never appear in the
                // command line that is logged.
                hiddenSwitches.AddRange(ReadEngineSystemProperties());

                // Logged before the arguments are assembled, and without the hidden switches.
                SafeLogJavaCommandLine(javaExePath, commonSwitches, hiddenSwitches, className);

                // The order is common switches, then hidden switches, then the class name. The
                // class name must come last so that everything before it is read as a JVM option.
                psi.Arguments = string.Join(" ", commonSwitches) + " " + string.Join(" ", hiddenSwitches) + " " + className;

                

                _javaProcessRunner = new ProcessSandboxRunner(psi);

                _javaProcessRunner.PerformanceLoggingInterval = GetPerformanceLoggingInterval();
                _javaProcessRunner.SetLogger(new ProcessSandboxLog(LOG));
                // Turns off the runner's own command-line logging whenever hidden switches exist,
                // so their values stay out of that log as well.
                _javaProcessRunner.LogCommandLineInvocation = !hiddenSwitches.Any();

                _javaProcessOutputRedirector = new ProcessOutputRedirector(_javaProcessRunner, Path.Combine(loggingDir, "java.stdout.txt"), Path.Combine(loggingDir, "java.stderr.txt"));

                // Set immediately before Start so the logged connect time covers only startup and
                // connection.
                _javaProcessStartTime = DateTime.Now;

                _javaProcessRunner.Start();

                // Blocks this thread until the user confirms, while the suspended JVM waits for a
                // debugger.
                if (attachOnlyDebug)
                {
                    MessageBox.Show("Use 'Attach To Process' in IntelliJ to attach to Java part and then click Ok.");
                }
            }
            else
            {
                LOG.Error("Java is missing: " + javaExePath + ". Cannot run dotTEST Java process.");
            }
        }

        /// <summary>
        /// Maps the environment variable to JVM locale switches. For example, "de-DE" becomes
        /// -Duser.language=de and -Duser.region=DE. "en" or a value with three parts adds nothing.
        /// Any exception is logged at debug level, and whatever was added so far is returned.
        /// </summary>
        private IEnumerable<string> GetDebugChangeLanguageSwitches()
        {
            List<string> commonSwitches = new List<string>();

            try
            {
                string enforced = Environment.GetEnvironmentVariable("VELVEVIO_DOTTEST_ENFORCE_LANGUAGE");
                if (!String.IsNullOrEmpty(enforced))
                {
                    string[] enforcedLocales = enforced.Split('-');
                    if (enforcedLocales.Length == 2)
                    {
                        commonSwitches.Add("-Duser.language=" + enforcedLocales[0]);
                        commonSwitches.Add("-Duser.region=" + enforcedLocales[1]);
                    }
                }
            }
            catch
            {
                LOG.Debug("Could not enforce langage change using VELVEVIO_DOTTEST_ENFORCE_LANGUAGE");
            }

            return commonSwitches;
        }

        /// <summary>
        /// Logs the executable, the common switches and the class name. Hidden switches are
        /// reported only as a count, when there are any.
        /// </summary>
        private void SafeLogJavaCommandLine(string javavm, List<string> commonSwitches, List<string> hiddenSwitches, string classToExecute)
        {
            if (hiddenSwitches.Any())
            {
                LOG.Info(String.Format("Java command line contains additional {0} hidden switches", hiddenSwitches.Count));
            }

            LOG.Info("\"" + javavm + "\" " + string.Join(" ", commonSwitches) + " " + classToExecute);
        }

        /// <summary>
        /// Prefixes each line of the engine properties file with -D, without trimming or skipping
        /// any line; for example, "a=b" becomes "-Da=b". ReadAllLines throws before the loop
        /// starts, so a read error is logged and yields an empty list.
        /// </summary>
        IEnumerable<string> ReadEngineSystemProperties()
        {
            var _props = new List<string>();
            if (!String.IsNullOrWhiteSpace(_commandLineInterface.EngineSystemProperties))
            {
                try
                {
                    foreach (var line in File.ReadAllLines(_commandLineInterface.EngineSystemProperties))
                    {
                        _props.Add("-D" + line);
                    }
                }
                catch (Exception e)
                {
                    LOG.Error("Could not read engine system properties from " + _commandLineInterface.EngineSystemProperties, e);
                }
            }
            return _props;
        }

        /// <summary>
        /// The registry value is in milliseconds. Any negative value, including the -1 returned
        /// when the value is absent or unreadable, yields null. For example, 5000 becomes five
        /// seconds and 0 becomes TimeSpan.Zero.
        /// </summary>
        private TimeSpan? GetPerformanceLoggingInterval()
        {
            int millis = GetRegKeyIntValue("JavaPerformanceLoggingIntervalMSecs");
            if (millis < 0)
                return null;
            else
                return new TimeSpan(0, 0, 0, 0, millis);
        }

        /// <summary>
        /// Any exception from the registry lookup is logged, and -1 is returned instead.
        /// </summary>
        private int GetRegKeyIntValue(string valueId)
        {
            try
            {
                return RegistrySwitchesManager.GetRegistrySwitch("DotTest_Dtp", valueId, false, -1);
            }
            catch (Exception e)
            {
                LOG.Info("Could not get registry value '" + valueId + "' from key HKCU\\Software\\Velvevio\\Dottest\\DotTest_Dtp", e);
            }
            return -1;
        }

        /// <summary>
        /// Yields JVM options from etc\dottestcli.jvm under the given directory. Whitespace-only
        /// lines and lines whose untrimmed text starts with '#' are skipped; the rest are trimmed.
        /// The method is lazy, so the file is read only when AddRange enumerates it.
        /// </summary>
        private static IEnumerable<string> ReadJvmCustomProperties(string dottestDirectory)
        {
            string potentialCustomPropertyFile = Path.Combine(Path.Combine(dottestDirectory, "etc"), "dottestcli.jvm");

            if (File.Exists(potentialCustomPropertyFile))
            {
                string[] lines = null;
                // The file is read in full before the loop because C# forbids yield return inside
                // a try block that has a catch; a read failure ends the sequence with no lines.
                try
                {
                    lines = File.ReadAllLines(potentialCustomPropertyFile);
                }
                catch (Exception e)
                {
                    LOG.Error("Unable to read JVM custom properties file. Make sure that file is available for read."+ potentialCustomPropertyFile, e);
                    yield break;
                }

                foreach (string line in lines)
                {
                    if (!line.StartsWith("#") && !String.IsNullOrWhiteSpace(line))
                    {
                        yield return line.Trim();
                    }
                }
            }
        }

        /// <summary>
        /// Waits on the listener's lock until Connected is true. Monitor.Wait releases the lock
        /// while waiting, and the loop re-checks the flag after every wake-up. The listener sets
        /// the flag before it pulses, so a connection made before this lock was taken is still
        /// seen.
        /// </summary>
        private void WaitForJavaProcessToConnect(ClientConnectedEventListener listener)
        {
            lock (listener.Semaphore)
            {
                while (!listener.Connected)
                {
                    // The debug switch is read again on each pass; when it is on, the wait has no
                    // timeout.
                    if (RegistrySwitchesManager.GetRegistrySwitch(@"DotTest_Dtp\Java",
                        "debug", false, false))
                    {
                        LOG.Info("Debug mode of Java part is enabled, waiting for connection without a timeout.");
                        Monitor.Wait(listener.Semaphore);
                    }
                    else
                    {
                        TimeSpan waitForClientTimeout = new TimeSpan(0, 10, 0);
                        // Monitor.Wait returns false when the span passes without a pulse, which
                        // ends Initialize with an exception.
                        if (!Monitor.Wait(listener.Semaphore, waitForClientTimeout))
                        {
                            throw new ApplicationException(
                                "dotTEST Java process did not connect within timeout: " +
                                waitForClientTimeout);
                        }
                    }
                }

                // The listener is removed once connected, because it is only needed for startup.
                _server.removeClientConnectedEventListener(listener);
            }
            LOG.Info("dotTEST Java process connected within: " + (DateTime.Now - _javaProcessStartTime));
        }

        /// <summary>
        /// Registers the response and ping listeners before sending, so a fast reply is not missed;
        /// they are always removed in finally. For example, with a 30 s timeout, suppose the first
        /// wait ends at 30 s and the last ping was at 25 s; since 5 s is less than 30 s, it waits
        /// again. If no ping has arrived by 60 s, 35 s is not less than 30 s, so it gives up and
        /// returns default(TResponse), which is null for reference types.
        /// </summary>
        public TResponse SendRequestWaitForResponse<TRequest, TResponse>(TRequest request, TimeSpan timeout)
            where TRequest : AbstractMessage
            where TResponse : AbstractMessage
        {
            DateTime start = DateTime.Now;
            object semaphore = new object();
            var responseListener = new CommunicatorMessageListener<TResponse>(semaphore);
            Server.addMessageReceivedEventListener(typeof(TResponse), responseListener);
            var progressListener = new ProgressPingListener();
            Server.addMessageReceivedEventListener(typeof(ProgressPingMessage), progressListener);

            try
            {
                LOG.Info("Sending request: " + typeof(TRequest).Name);

                bool wasRequestSent = false;

                while (true)
                {
                    bool didTimeout = false;

                    lock (semaphore)
                    {
                        if (!wasRequestSent)
                        {
                            // Sending while holding the lock means the listener's pulse, which
                            // needs the same lock, cannot run until Wait has released it.
                            SendRequestAsync(request);
                            wasRequestSent = true;
                        }

                        if (!responseListener.DidReceive)
                        {
                            didTimeout = !Monitor.Wait(semaphore, timeout);
                        }
                    }

                    if (responseListener.DidReceive)
                    {
                        LOG.Info("Received " + typeof(TResponse).Name + " within: " + (DateTime.Now - start));
                        return responseListener.Response;
                    }

                    // Wait returned without timing out, yet no response arrived, so the loop ends.
                    if (!didTimeout)
                        break;

                    DateTime? lastPing = progressListener.LastPing;

                    // A timeout with no ping ever received is final.
                    if (lastPing == null)
                        break;

                    if (DateTime.Now - progressListener.LastPing < timeout)
                    {
                        LOG.Debug("Original timeout of " + timeout + " occured while waiting for " + typeof(TRequest).Name + " response, but still waiting, as last progress ping was received on " + progressListener.LastPing);
                        continue;
                    }

                    break;
                }

                LOG.Error("Did not receive response: " + typeof(TResponse).Name + " after timeout: " + timeout);
                return default(TResponse);
            }
            finally
            {
                Server.removeMessageReceivedEventListener(typeof(TResponse), responseListener);
                this.Server.removeMessageReceivedEventListener(typeof(ProgressPingMessage), progressListener);
            }
        }

        /// <summary>
        /// Any exception from sendMessage is logged as a warning and swallowed, so callers that
        /// wait on a response reach the timeout path instead.
        /// </summary>
        public void SendRequestAsync<TRequest>(TRequest request)
            where TRequest : AbstractMessage
        {
            try
            {
                Server.sendMessage(request);
            }
            catch (Exception e)
            {
                LOG.Warn("Could not send message " + request, e);
            }
        }

        /// <summary>
        /// Works like the other overload, but also forwards the request's progress ticks to
        /// progress. BeginTask(100) matches the tick percentages, which are passed to Set as they
        /// are. Either a ping or an accepted tick counts as activity, and progress.Done runs in
        /// finally on every exit.
        /// </summary>
        public TResponse SendRequestWaitForResponse<TRequest, TResponse>(TRequest request, TimeSpan timeout,  IProgress progress)
            where TRequest : AbstractProgressMessage
            where TResponse : AbstractMessage
        {
            DateTime start = DateTime.Now;
            object semaphore = new object();

            progress.BeginTask(100);

            var responseListener = new CommunicatorMessageListener<TResponse>(semaphore);
            Server.addMessageReceivedEventListener(typeof(TResponse), responseListener);
            var progressListener = new ProgressPingListener();
            Server.addMessageReceivedEventListener(typeof(ProgressPingMessage), progressListener);
            var progressOutputListner = new ProgressEventsListener(progress, Verbosity);
            Server.addMessageReceivedEventListener(typeof (ProgressTickMessage), progressOutputListner);
            // Must happen before sending, so the identifier is on the request that the listener
            // filters by.
            request.setProgressIdentifier(progressOutputListner.ProgressIdentifier);
            try
            {
                LOG.Info("Sending request: " + typeof(TRequest).Name);

                bool wasRequestSent = false;

                while (true)
                {
                    bool didTimeout = false;

                    lock (semaphore)
                    {
                        if (!wasRequestSent)
                        {
                            SendRequestAsync(request);
                            wasRequestSent = true;
                        }

                        if (!responseListener.DidReceive)
                        {
                            didTimeout = !Monitor.Wait(semaphore, timeout);
                        }
                    }

                    if (responseListener.DidReceive)
                    {
                        LOG.Info("Received response: " + typeof(TResponse).Name + " within: " + (DateTime.Now - start));
                        return responseListener.Response;
                    }

                    DateTime? lastTimestamp = GetFreshestPing(progressListener.LastPing, progressOutputListner.LastPing);

                    // Continues only when the wait actually timed out and the freshest ping or
                    // tick is more recent than one timeout span.
                    if (didTimeout && lastTimestamp.HasValue && DateTime.Now - lastTimestamp.Value < timeout)
                    {
                        LOG.Debug("Original timeout of " + timeout + " occured while waiting for " + typeof(TRequest).Name + " response, but still waiting, as last progress ping was received on " + lastTimestamp);
                        continue;
                    }

                    break;
                }

                LOG.Error("Did not receive response: " + typeof(TResponse).Name + " after timeout: " + timeout + " msec");
                return default(TResponse);
            }
            finally
            {
                Server.removeMessageReceivedEventListener(typeof(TResponse), responseListener);
                Server.removeMessageReceivedEventListener(typeof(ProgressPingMessage), progressListener);
                this.Server.removeMessageReceivedEventListener(typeof(ProgressTickMessage), progressOutputListner);
                progress.Done();
            }
        }

        /// <summary>
        /// Returns the latest non-null timestamp, or null when all are null. For example, (null,
        /// 10:00:05) gives 10:00:05.
        /// </summary>
        private DateTime? GetFreshestPing(params DateTime?[] pings)
        {
            IEnumerable<DateTime?> nonEmptyPings = pings.Where(ping => ping != null);
            DateTime? firstPing = nonEmptyPings.FirstOrDefault();

            if (!firstPing.HasValue)
                return null;

            // Max over nullable DateTime ignores nulls; at least one value is non-null here.
            return nonEmptyPings.Max();
        }

        /// <summary>
        /// Sends without waiting for any reply; a send failure is only logged.
        /// </summary>
        public void RunPostBuildJavaAnalyzersAsync()
        {
            RunPostBuildAnalyzersRequestMessage request = new RunPostBuildAnalyzersRequestMessage();
            SendRequestAsync(request);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // The flag is set before cleanup, so a repeated or re-entrant call does nothing,
                // and a failure during cleanup is not retried.
                _disposed = true;
                if (disposing)
                {
                    DisposeJavaProcess();
                }
            }
        }

        /// <summary>
        /// Signals the first client connection. The flag is set before the lock is taken to pulse,
        /// and WaitForJavaProcessToConnect reads it under the same lock.
        /// </summary>
        private class ClientConnectedEventListener : IClientConnectedEventListener
        {
            private readonly object _semaphore = new object();

            private bool _connected;

            public void onClientConnected(object obj, com.velvevio.dottest.common.JavaEventArgs jea)
            {
                _connected = true;

                lock (_semaphore)
                {
                    Monitor.Pulse(_semaphore);
                }
            }

            public object Semaphore
            {
                get { return _semaphore; }
            }

            public bool Connected
            {
                get { return _connected; }
            }
        }
    }
}
