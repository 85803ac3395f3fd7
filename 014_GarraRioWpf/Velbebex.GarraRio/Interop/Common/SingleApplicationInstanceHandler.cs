using System;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Text;
using System.Threading;

namespace Velbebex.Interop.Common.SingleApplicationInstanceHandling
{
    /// <summary>
    /// The command-line arguments a later launch of the program handed to the running one.
    /// </summary>
    public sealed class StartUpEventArgs : EventArgs
    {
        public StartUpEventArgs(string[] args)
        {
            Args = args;
        }

        public string[] Args { get; }
    }

    /// <summary>
    /// Keeps the program to one running instance per user: the first launch listens on a named pipe
    /// (named after the program and the user); a later launch finds it there, hands it its
    /// command-line arguments, and ends once the running one has confirmed them. The running
    /// instance reports each hand-over through <see cref="NewInstanceStarted"/>, on a thread of
    /// its own. Named pipes work alike on Windows and under Mono.
    /// </summary>
    public sealed class SingleApplicationInstanceHandler : IDisposable
    {
        private const int ConnectTimeoutMilliseconds = 500;
        private const int HandOverTimeoutMilliseconds = 5000;
        private const byte Confirmed = 1;

        private readonly string _pipeName;
        private Thread _listener;
        private volatile bool _disposed;

        public SingleApplicationInstanceHandler()
        {
            string program = Assembly.GetEntryAssembly()?.GetName().Name ?? "GarraRio";
            _pipeName = program + ".SingleInstance." + Environment.UserName;
        }

        /// <summary>
        /// Whether only one instance may run; while false a launch without a setup file to import
        /// runs beside the running one.
        /// </summary>
        public static bool SingleInstanceLimitActive { get; set; } = true;

        /// <summary>
        /// Raised in the running instance with the arguments of each later launch.
        /// </summary>
        public event EventHandler<StartUpEventArgs> NewInstanceStarted;

        /// <summary>
        /// True when another instance of the program is running (and listening).
        /// </summary>
        public bool HasExistingInstance()
        {
            try
            {
                using (var client = new NamedPipeClientStream(".", _pipeName, PipeDirection.Out))
                {
                    client.Connect(ConnectTimeoutMilliseconds);
                    return true;
                }
            }
            catch (TimeoutException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Makes this launch the running instance, when none runs yet, and returns true; else hands
        /// <paramref name="args"/> to the running instance and returns false (this launch should end).
        /// </summary>
        public bool Start(string[] args)
        {
            if (TrySend(args))
            {
                return false;
            }

            NamedPipeServerStream server;
            try
            {
                server = CreateServer();
            }
            catch (IOException)
            {
                // Another launch became the running instance in the meantime.
                return !TrySend(args);
            }

            _listener = new Thread(() => Listen(server)) { IsBackground = true, Name = "SingleApplicationInstanceHandler" };
            _listener.Start();
            return true;
        }

        /// <summary>
        /// Stops listening for later launches.
        /// </summary>
        public void Dispose()
        {
            if (_disposed || _listener == null)
            {
                _disposed = true;
                return;
            }

            _disposed = true;
            // Wakes the listener, which waits for a connection.
            do
            {
                HasExistingInstance();
            }
            while (!_listener.Join(100));
        }

        private NamedPipeServerStream CreateServer() => new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 1);

        private void Listen(NamedPipeServerStream server)
        {
            while (true)
            {
                string[] args = null;
                using (server)
                {
                    server.WaitForConnection();
                    if (_disposed)
                    {
                        return;
                    }

                    try
                    {
                        var reader = new BinaryReader(server, Encoding.UTF8);
                        args = new string[reader.ReadInt32()];
                        for (int i = 0; i < args.Length; i++)
                        {
                            args[i] = reader.ReadString();
                        }

                        server.WriteByte(Confirmed);
                        server.Flush();
                    }
                    catch (IOException)
                    {
                        // A launch that only looked for this instance (or went away).
                        args = null;
                    }
                }

                if (args != null)
                {
                    NewInstanceStarted?.Invoke(this, new StartUpEventArgs(args));
                }

                server = CreateServer();
            }
        }

        /// <summary>
        /// Hands <paramref name="args"/> to the running instance; false when none answers. A
        /// connection that the running instance drops before confirming (it was between two
        /// listens) is tried again.
        /// </summary>
        private bool TrySend(string[] args)
        {
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(HandOverTimeoutMilliseconds);
            while (true)
            {
                try
                {
                    using (var client = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut))
                    {
                        client.Connect(ConnectTimeoutMilliseconds);
                        var writer = new BinaryWriter(client, Encoding.UTF8);
                        writer.Write(args.Length);
                        foreach (string arg in args)
                        {
                            writer.Write(arg);
                        }

                        writer.Flush();
                        if (client.ReadByte() == Confirmed)
                        {
                            return true;
                        }
                    }
                }
                catch (TimeoutException)
                {
                    return false;
                }
                catch (IOException)
                {
                }

                if (DateTime.UtcNow > deadline)
                {
                    return false;
                }

                Thread.Sleep(20);
            }
        }
    }
}
