// Stand-in for the analysis engine ("the Java part", com.velvevio.dottest.app.DottestApp): started by
// dottestcli with -Dcom.velvevio.dottest.communicator.port=N, it connects to dottestcli's socket server
// and answers its requests until ExitMessage, or until dottestcli is gone.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using com.velvevio.dottest.communicator.socket.client;

namespace Velvevio.Dottest.Engine
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var properties = new Dictionary<string, string>();
            foreach (string arg in args)
            {
                if (arg.StartsWith("-D"))
                {
                    int separator = arg.IndexOf('=');
                    if (separator > 0)
                    {
                        properties[arg.Substring(2, separator - 2)] = arg.Substring(separator + 1).Trim('"');
                    }
                }
            }
            if (!properties.TryGetValue("com.velvevio.dottest.communicator.port", out string port))
            {
                Console.Error.WriteLine("Missing -Dcom.velvevio.dottest.communicator.port=N");
                return 2;
            }

            var client = new SocketCommunicatorClient();
            var finished = new ManualResetEvent(false);
            client.Disconnected += (sender, e) => finished.Set();
            var engine = new Engine(client, () => finished.Set());
            engine.Register();
            client.connect(int.Parse(port, CultureInfo.InvariantCulture));
            Engine.Log("Connected to port " + port);

            properties.TryGetValue("com.velvevio.dottest.app.parentProcessPid", out string parentPid);
            while (!finished.WaitOne(1000))
            {
                if (parentPid != null && !IsRunning(int.Parse(parentPid, CultureInfo.InvariantCulture)))
                {
                    Engine.Log("Parent process " + parentPid + " is gone");
                    break;
                }
            }
            Engine.Log("Exiting");
            client.dispose();
            return 0;
        }

        private static bool IsRunning(int pid)
        {
            try
            {
                return !Process.GetProcessById(pid).HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
