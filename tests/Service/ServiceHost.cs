using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using digiCentral.Tests.Shared;
using Xunit;

namespace digiCentral.Tests.Service
{
    /// <summary>
    /// Every test that drives the running service shares it and the process-wide service settings
    /// (digiCentral.Properties.ApplicationSettings.Default), so they run one after another.
    /// </summary>
    [CollectionDefinition("Service")]
    public class ServiceCollection
    {
    }

    /// <summary>
    /// Test helper: starts the digiCentral service behind the licence and gives its TCP port.
    /// The shared fixture loads the data store (the plug-in's licence check refuses, leaving its
    /// types loaded); then the rest of Service.OnStart runs through the Service class itself:
    /// listeners, the two workers and the temp-file timer, on free loopback ports, with settings
    /// and working folder in a temp folder.
    /// </summary>
    public static class ServiceHost
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Lazy<digiCentral.Service> instance = new Lazy<digiCentral.Service>(() => StartInstance());

        /// <summary>
        /// The shared service instance, started on first use.
        /// </summary>
        public static digiCentral.Service Service => instance.Value;

        /// <summary>
        /// TCP port of the shared service instance.
        /// </summary>
        public static int Port => PortOf(Service);

        /// <summary>
        /// UDP port of the shared instance's company-card broadcast responder.
        /// </summary>
        public static int BroadcastPort => ((IPEndPoint)((Socket)Get(Service, "broadcast")).LocalEndPoint).Port;

        /// <summary>
        /// Starts one more service instance on new free loopback ports (the settings' ports are
        /// changed to them) and returns it; its port is PortOf(service).
        /// </summary>
        public static digiCentral.Service StartInstance()
        {
            ServiceDataStore.EnsureLoaded();
            var settings = digiCentral.Properties.ApplicationSettings.Default;
            settings.IPAddress = IPAddress.Loopback.ToString();
            settings.PortNumber = FreePort(SocketType.Stream, ProtocolType.Tcp);
            settings.BroadcastPortNumber = FreePort(SocketType.Dgram, ProtocolType.Udp);
            var service = new digiCentral.Service();
            Set(service, "application", ServiceDataStore.Get<digiCentral.DataStore.ApplicationBase>("Application"));
            string workingDirectory = Path.Combine(ServiceDataStore.Root, "Working", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(workingDirectory);
            Set(service, "workingDirectory", workingDirectory);
            Invoke(service, "InitialiseListeners");
            Invoke(service, "InitialiseBroadcastResponder");
            StartWorker(service, "workerCompanyCards", "workerCompanyCards_DoWork");
            StartWorker(service, "workerDisconnections", "workerDisconnections_DoWork");
            var cleaner = (TimerCallback)Delegate.CreateDelegate(typeof(TimerCallback), service, "CleanTempFiles");
            Set(service, "timer", new Timer(cleaner, null, 10000, 10000));
            Set(service, "cancel", false);
            foreach (string name in new[] { "threadListener", "threadBroadcast" })
            {
                var thread = (Thread)Get(service, name);
                thread.IsBackground = true;
                thread.Start();
            }
            return service;
        }

        public static int PortOf(digiCentral.Service service)
        {
            return ((IPEndPoint)((TcpListener)Get(service, "listener")).LocalEndpoint).Port;
        }

        /// <summary>
        /// Stops an instance as the service host does (OnStop).
        /// </summary>
        public static void Stop(digiCentral.Service service)
        {
            Invoke(service, "OnStop");
        }

        /// <summary>
        /// The answer a device gives to the D1 challenge (the service's own Numeric cipher).
        /// </summary>
        public static string AuthenticationAnswer(byte[] challenge)
        {
            int value = (challenge[1] << 16) | (challenge[2] << 8) | challenge[3];
            var numeric = typeof(digiCentral.Service).Assembly.GetType("ObveRix.Cryptography.Numeric");
            return (string)numeric.GetMethod("Encrypt", new[] { typeof(int) }).Invoke(null, new object[] { value });
        }

        public static object Get(object target, string name)
        {
            var type = target as Type ?? target.GetType();
            var field = type.GetField(name, Members);
            return field != null ? field.GetValue(target is Type ? null : target) : type.GetProperty(name, Members).GetValue(target is Type ? null : target, null);
        }

        public static void Set(object target, string name, object value)
        {
            target.GetType().GetField(name, Members).SetValue(target, value);
        }

        public static object Invoke(object target, string name, params object[] arguments)
        {
            try
            {
                return target.GetType().GetMethod(name, Members).Invoke(target, arguments);
            }
            catch (TargetInvocationException error)
            {
                throw error.InnerException;
            }
        }

        /// <summary>
        /// The worker is started outside the test's synchronization context: xunit waits for the
        /// async operations a test starts, and the service's workers run until the service stops.
        /// </summary>
        private static void StartWorker(digiCentral.Service service, string field, string method)
        {
            var worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += (DoWorkEventHandler)Delegate.CreateDelegate(typeof(DoWorkEventHandler), service, method);
            Set(service, field, worker);
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                worker.RunWorkerAsync();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        private static int FreePort(SocketType socketType, ProtocolType protocolType)
        {
            using (var socket = new Socket(AddressFamily.InterNetwork, socketType, protocolType))
            {
                socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)socket.LocalEndPoint).Port;
            }
        }
    }

    /// <summary>
    /// The device side of a connection (raw 0x55 framing), as device firmware, a company-card
    /// host or an SMS gateway speaks it.
    /// </summary>
    public sealed class DeviceLink : IDisposable
    {
        private readonly TcpClient client;

        public DeviceLink(int port)
        {
            client = new TcpClient(AddressFamily.InterNetwork);
            client.Connect(IPAddress.Loopback, port);
            client.ReceiveTimeout = 5000;
        }

        public NetworkStream Stream => client.GetStream();

        /// <summary>
        /// Sends one packet (flags go into the high bits of the length) and reads the reply.
        /// </summary>
        public Packet Exchange(byte instruction, byte[] payload, byte flags = 0)
        {
            Write(instruction, payload, flags);
            return Read();
        }

        public void Write(byte instruction, byte[] payload, byte flags = 0)
        {
            var packet = new byte[payload.Length + 5];
            packet[0] = 0x55;
            packet[1] = instruction;
            packet[2] = (byte)(flags | (payload.Length >> 8));
            packet[3] = (byte)payload.Length;
            payload.CopyTo(packet, 4);
            int sum = 0;
            for (int i = 0; i < packet.Length - 1; i++)
                sum += packet[i];
            packet[packet.Length - 1] = (byte)sum;
            Stream.Write(packet, 0, packet.Length);
        }

        public Packet Read()
        {
            byte[] header = ReadExactly(4);
            Assert.Equal(0x55, header[0]);
            int length = ((header[2] << 8) | header[3]) & 0x0FFF;
            byte[] rest = ReadExactly(length + 1);
            var payload = new byte[length];
            Array.Copy(rest, payload, length);
            return new Packet(header[1], header[2], payload);
        }

        /// <summary>
        /// True when the service closes the connection within the timeout.
        /// </summary>
        public bool IsClosedByService(int milliseconds = 5000)
        {
            client.ReceiveTimeout = milliseconds;
            try
            {
                return Stream.Read(new byte[1], 0, 1) == 0;
            }
            catch (IOException)
            {
                return true;
            }
        }

        private byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = Stream.Read(buffer, read, count - read);
                if (n == 0)
                    throw new EndOfStreamException();
                read += n;
            }
            return buffer;
        }

        public void Dispose()
        {
            client.Close();
        }
    }

    public sealed class Packet
    {
        public Packet(byte instruction, byte flags, byte[] payload)
        {
            Instruction = instruction;
            Flags = flags;
            Payload = payload;
        }

        public byte Instruction { get; }
        public byte Flags { get; }
        public byte[] Payload { get; }
    }
}
