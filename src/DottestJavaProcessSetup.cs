/*
 * Manages a Felix OSGi cache folder kept under local application data, keyed by the tool's base
 * directory. ClearOrReuseOsgiCache hashes the jar files and compares the result with the stored
 * hash. When they differ, it takes a cross-process named event and clears the cache. Dispose then
 * writes the new hash and releases the event. Expected order: construct (or ChangeBaseDir), call
 * ClearOrReuseOsgiCache, then Dispose. Other processes using the same event name wait on the event
 * in the meantime.
 */
using Velvevio.Dottest.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using Velvevio.Dottest.Common.Collections;
using Velvevio.Dottest.Foundation;

namespace Velvevio.Dottest.Tool.App
{
    public class DottestJavaProcessSetup : IDisposable
    {
        public enum OsgiUpdateStatus
        {
            UpdateError,
            Reused,
            Updated,
            UpdatedByConcurrentProcess
        }
        
        private static readonly ILog LOG = Log.Get(typeof (DottestJavaProcessSetup));

        /// <summary>
        /// Defaults to UpdateError, the first enum member. It keeps that value if the lock is taken
        /// but clearing fails.
        /// </summary>
        private OsgiUpdateStatus status;
        /// <summary>
        /// Non-null from a successful wait until Dispose, which must Set it or other processes wait
        /// out their five-minute timeout.
        /// </summary>
        private EventWaitHandle ipcEvent;
        private string ipcEventName;
        private string osgiDir;
        private String baseDir;

        /// <summary>
        /// Kept so Dispose can persist the hash computed during ClearOrReuseOsgiCache.
        /// </summary>
        private long computedJarHash;
        private bool disposedValue;

        public OsgiUpdateStatus UpdateStatus
        {
            get { return status; }
        }

        public String BaseDir
        {
            get { return baseDir; }
        }

        public String OsgDir
        {
            get { return osgiDir; }
        }

        public String XtestJavaDir
        {
            get { return Path.Combine(baseDir, "xtest\\java\\plugins"); }
        }

        public String DottestJavaDir
        {
            get { return Path.Combine(baseDir, "bin\\dottest\\java"); }
        }

        public String FelixCacheDir
        {
            get { return Path.Combine(osgiDir, "felix"); }
        }

        public String FelixCacheHashFile
        {
            get { return Path.Combine(osgiDir, "hash.info"); }
        }

        public String JavaExePath
        {
            get { return Path.Combine(baseDir, "bin\\dottest\\jre_x64\\bin\\java.exe"); }
        }
        public DottestJavaProcessSetup()
        {
            // The base directory defaults to the folder holding the running assembly.
            ChangeBaseDir(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
        }

        public void ChangeBaseDir(string dir)
        {
            baseDir = dir;
            String tempDir = Path.Combine(Velvevio.Dottest.Net20.Wrappers.System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, 
                BackupLocationProvider.Instance.GetBackupFolder(BackupLocationProvider.LOCALAPPDATA)), "Xtest\\Dottest\\Tool");
            // The hex form of the base directory's string hash names both the cache folder and the
            // event. This ties a given cache folder to its lock.
            String versionId = baseDir.GetHashCode().ToString("X");
            String tempBaseDir = Path.Combine(tempDir, versionId);
            osgiDir = Path.Combine(tempBaseDir, "Osgi");
            ipcEventName = "Velvevio.Dottest.Tool.App." + versionId;
        }

        public void ClearOrReuseOsgiCache()
        {
            try
            {
                string[] dottestJars = Directory.GetFiles(DottestJavaDir, "*.jar", SearchOption.TopDirectoryOnly);
                string[] xtestJars = Directory.GetFiles(XtestJavaDir, "*.jar", SearchOption.TopDirectoryOnly);
                computedJarHash = ComputeJarsHash(dottestJars, xtestJars);

                // Unlocked first check; an unchanged hash avoids any cross-process locking.
                if (ReadPreviousHash() != computedJarHash)
                {
                    LOG.Info("Java bundles have changed. Locking on event: " + baseDir);

                    // Created signaled, with AutoReset. The first waiter passes and resets it;
                    // later waiters block until Dispose calls Set. If the named event already
                    // exists, the initial state is ignored.
                    ipcEvent = new EventWaitHandle(true, EventResetMode.AutoReset, ipcEventName);
                    TimeSpan timeout = new TimeSpan(0, 5, 0);
                    bool wasSignalled = ipcEvent.WaitOne(timeout);
                    
                    // On timeout the handle is dropped and the exception is caught below, leaving
                    // status UpdateError.
                    if (!wasSignalled) 
                    {
                        ipcEvent.Close();
                        ipcEvent = null;
                        throw new ApplicationException("Failed to acquire lock with timeout: " + timeout);
                    }                  
                   
                    LOG.Info("Lock acquired.");

                    // Checked again under the lock, since another process may have rebuilt the
                    // cache and written the hash while this one waited.
                    if (ReadPreviousHash() != computedJarHash)
                    {
                        if (ClearOsgiStorageDir())
                        {
                            status = OsgiUpdateStatus.Updated;
                        }
                    }
                    else
                    {
                        status = OsgiUpdateStatus.UpdatedByConcurrentProcess;
                    }
                 }
                else
                {
                    status = OsgiUpdateStatus.Reused;
                }
            }
            catch (System.Exception e)
            {
                LOG.Error("Failed to clear or reuse OSGI cache", e);
                status = OsgiUpdateStatus.UpdateError;
            }

            switch (status)
            {
                case OsgiUpdateStatus.UpdateError:
                    LOG.Error("Java bundles update error.");
                    break;
                case OsgiUpdateStatus.Reused:
                    LOG.Info("Java bundles have not changed. Reusing previous felix cache.");
                    break;
                case OsgiUpdateStatus.Updated:
                    LOG.Info("Java bundles updated.");
                    break;
                case OsgiUpdateStatus.UpdatedByConcurrentProcess:
                    LOG.Info("Java bundles updated by concurrent process. Reusing previous felix cache.");
                    break;
            }
        }

        /// <summary>
        /// XORs each jar's path hash, last-write ticks and length, so the result doesn't depend on
        /// file order. A changed path, timestamp or size normally changes it.
        /// </summary>
        private long ComputeJarsHash(string[] dottestJars, string[] xtestJars)
        {
            long hash = 0;

            foreach (string jarFile in CollectionUtil.Join<string>(new IEnumerable<string>[] { dottestJars, xtestJars }))
            {
                try
                {
                    System.IO.FileInfo fi = new System.IO.FileInfo(jarFile);
                    hash = hash ^ jarFile.GetHashCode();
                    hash = hash ^ fi.LastWriteTimeUtc.Ticks;
                    hash = hash ^ fi.Length;
                }
                catch (System.IO.IOException ioe)
                {
                    LOG.Error("Failed to compute hash for jar: " + jarFile);
                    throw ioe;
                }
            }
            return hash;
        }

        /// <summary>
        /// Returns 0 when the file is missing, unreadable or its first line isn't hex. A missing
        /// file therefore reads as a changed hash, since computed hashes are rarely 0.
        /// </summary>
        private long ReadPreviousHash()
        {
            long previousHash = 0;
            string hashFilePath = FelixCacheHashFile;

            try
            {
                if (File.Exists(hashFilePath))
                {
                    using (TextReader reader = new StreamReader(hashFilePath))
                    {
                        string input = reader.ReadLine();

                        if (!Int64.TryParse(input, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out previousHash))
                        {
                            LOG.Error("Cannot parse line: " + input + " from file: " + hashFilePath);
                        }
                    }
                }
            }
            catch (System.IO.IOException e)
            {
                LOG.Warn("Could not read hash from file: " + hashFilePath);
                LOG.Warn(e.ToString());
            }

            return previousHash;
        }

        private bool ClearOsgiStorageDir()
        {
            String osgiStorageDir = FelixCacheDir;
            string hashFilePath = FelixCacheHashFile;

            // The hash file is removed before the cache folder. If folder deletion then fails, no
            // stale hash remains to mark the cache as valid.
            if (File.Exists(hashFilePath))
            {
                LOG.Info("Deleting old hash info file: " + hashFilePath);
                
                try
                {
                    File.Delete(hashFilePath);
                }
                catch (System.IO.IOException e)
                {
                    LOG.Error("Failed to delete hash info file: " + hashFilePath, e);
                    return false;
                }
            }

            if (Directory.Exists(osgiStorageDir))
            {
                LOG.Info("Deleting felix cache dir: " + osgiStorageDir);

                try
                {
                    Directory.Delete(osgiStorageDir, true);
                }
                catch (System.IO.IOException e)
                {
                    LOG.Error("Failed to delete felix cache dir. Java OSGI may get corrupted.", e);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The first line holds the hex hash that ReadPreviousHash parses; the next two lines
        /// aren't read back. A negative hash prints as 16 hex digits, for example -1 as
        /// FFFFFFFFFFFFFFFF, which Int64 HexNumber parsing turns back into -1.
        /// </summary>
        private void WriteNewHash(long hash)
        {
            string hashFilePath = FelixCacheHashFile;

            LOG.Info("Writing new hash info file: " + hash.ToString("X") + " to " + hashFilePath);

            try
            {
                String dirOfHashFile = Path.GetDirectoryName(hashFilePath);
                if (dirOfHashFile != null && !Directory.Exists(dirOfHashFile))
                {
                    try
                    {
                        Directory.CreateDirectory(dirOfHashFile);
                    }
                    catch (System.Exception e)
                    {
                        LOG.Error("Directory creation failed: " + dirOfHashFile, e);
                    }
                }

                using (StreamWriter outfile = new StreamWriter(hashFilePath))
                {
                    outfile.WriteLine(hash.ToString("X", CultureInfo.InvariantCulture));
                    outfile.WriteLine("dotTEST: " + DottestJavaDir);
                    outfile.WriteLine("xtest: " + XtestJavaDir);
                }
            }
            catch (System.IO.IOException e)
            {
                LOG.Error("Failed to write hash info file: " + hashFilePath, e);
            }
        }
        
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The hash is written only after this process cleared the cache. It is written
                    // before the event is Set, so a waiting process's second check sees it and
                    // reports UpdatedByConcurrentProcess.
                    if (status == OsgiUpdateStatus.Updated)
                    {
                        WriteNewHash(computedJarHash);
                    }
                    if (ipcEvent != null)
                    {
                        LOG.Info("Signaling event: " + baseDir);
                        // With AutoReset, Set lets exactly one waiting process through.
                        ipcEvent.Set();
                        ipcEvent.Close();
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
