/*
 * WCF service, a single instance, that passes analysis requests to a DottestToolApp and closes
 * both apps after an idle period. A timer counts the idle time; Run pauses it for the length of a
 * request and Ping restarts it. The timer, engine and CQA app are shared by every call on the
 * service.
 */
using Velvevio.Dottest.Common.Primitives.Directories;
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using Velvevio.Dottest.Common;
using Velvevio.Dottest.Logging;
using System.Timers;

namespace Velvevio.Dottest.Tool.App
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    internal class DottestToolService : IAnalysisContract
    {
        private static readonly ILog LOG = Log.Get(typeof(DottestToolService));
        private System.Timers.Timer _timer;
        private DottestToolApp _engine;
        private DottestToolApp.DottestCqaApp _cqa;

        public DottestToolService(DottestToolApp engine, DottestToolApp.DottestCqaApp cqa)
        {
            _engine = engine;
            _cqa = cqa;
            _timer = new System.Timers.Timer();
            // Minutes read from the registry, 60 by default.
            double timeoutMinutes = RegistrySwitchesManager.GetRegistrySwitch<double>("DotTest_Dtp", "EngineServiceTimeoutMinutes", false, 60);
            // Minutes become milliseconds before normalizing; 60 gives 3,600,000.
            _timer.Interval = TimeoutUtil.NormalizeTimeout(timeoutMinutes * 60f * 1000f, int.MaxValue, int.MaxValue); // milis
            _timer.Elapsed += OnTimerElapsed;
            _timer.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread whenever the interval passes with no Run or Ping in
        /// between.
        /// </summary>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            LOG.Info("Timeout elapsed, closing service.");
            CloseApp();
        }

        public void CloseApp()
        {
            LOG.Info("Received CloseApp request");
            // The timer keeps running, but with the handler removed, later ticks no longer call
            // CloseApp again.
            _timer.Elapsed -= OnTimerElapsed;
            if (_engine != null)
            {
                _engine.Close();
            }
            // The engine is null-checked, but the CQA app is used as given.
            _cqa.Close();
        }

        public void Run(string[] args)
        {
            try
            {
                // Paused so a long run isn't cut short by the idle timeout; the finally block
                // restarts it on every path.
                _timer.Stop();
                _engine.IsFdaOrOnSave = true;
                LOG.Debug("Current Thread: " + Thread.CurrentThread.GetHashCode());
                // The new log is opened before the arguments are logged, so they land in this
                // run's file.
                SetUpLogFolder();
                LOG.Info("Run arguments: " + string.Join(", ", args));
                // With a connected Java server only Analyze runs. Otherwise the full Run path is
                // taken.
                if (_engine.JavaServerConnected)
                {
                    _engine.SetUpjavaLogFolder();
                    _engine.Analyze(args);
                }
                else
                {
                    _engine.Run(args);
                }
                _engine.FlushContext();
            }
            catch (Exception ex)
            {
                LOG.Error("Exception occurred while running in service mode: " + ex);
            }
            finally
            {
                _timer.Start();
            }
        }
        
        /// <summary>
        /// Prunes old run folders according to the history threshold, then replaces the
        /// process-wide Log.Writer. Every logger switches to the new file.
        /// </summary>
        private void SetUpLogFolder()
        {
            LOG.Info("New run has been requested. Closing log.");

            string parentDir = DotTestDirectoriesManagerSingleton.Instance.GetToolDataDirectory(_engine.ApplicationName, true);
            DotTestDirectoriesManagerSingleton.Instance.SetDataSubfolderForApplication(_engine.ApplicationName, "Run", false);
            int? history = DotTestDirectoriesUtil.GetHistory(LogLevel.ALL, DotTestDirectoriesManagerSingleton.Instance.DeleteThreshold);
            DotTestDirectoriesUtil.DeleteOldDirectories(parentDir, _engine.ApplicationName, history);
            Log.Writer = new FileLoggerWriter(Path.Combine(DotTestDirectoriesManagerSingleton.Instance.GetToolDataDirectory(_engine.ApplicationName), _engine.ApplicationName + ".log.txt"));

            LOG.Info("New run request has been accomplished. Log is initialized.");
            LOG.Info("Started: " + DateTime.Now.ToLongDateString());
        }

        /// <summary>
        /// Stop then Start restarts the countdown from the full interval.
        /// </summary>
        public void Ping()
        {
            _timer.Stop();
            _timer.Start();
        }

        public bool HasRulemapChanged()
        {
            try
            {
                LOG.Info("Received request to check if rulemap has changed.");
                bool result = _engine.HasRulemapChanged();
                LOG.Info("Rulemap change status: " + result);
                return result;
            }
            catch (Exception e)
            {
                LOG.Error("Could not check rulemap change status", e);
                return false;
            }
        }
    }
}
