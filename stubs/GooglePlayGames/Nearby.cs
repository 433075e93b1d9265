// Stand-in for Google Play Games' Nearby Connections: copies of the game on this machine find
// each other through a folder that they all read (NEARBY_FOLDER, by default in the temp folder)
// and talk over loopback TCP. Callbacks are queued and run on the game's main thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Nearby;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public enum ResponseStatus { Success, InternalError, LicenseCheckFailed, NotAuthorized, Timeout, VersionUpdateRequired }
}

namespace GooglePlayGames.BasicApi.Nearby
{
    public struct EndpointDetails
    {
        public string EndpointId { get; }
        public string Name { get; }
        public string ServiceId { get; }
        public EndpointDetails(string endpointId, string name, string serviceId) { EndpointId = endpointId; Name = name; ServiceId = serviceId; }
    }

    public struct AdvertisingResult
    {
        public ResponseStatus Status { get; }
        public bool Succeeded => Status == ResponseStatus.Success;
        public AdvertisingResult(ResponseStatus status) { Status = status; }
    }

    /// <summary>
    /// Here a request carries only the endpoint, and the bytes sent with it are read and dropped;
    /// the library's ConnectionRequest also hands over the payload.
    /// </summary>
    public struct ConnectionRequest
    {
        public EndpointDetails RemoteEndpoint { get; }
        public ConnectionRequest(EndpointDetails remoteEndpoint) { RemoteEndpoint = remoteEndpoint; }
    }

    public struct ConnectionResponse
    {
        /// <summary>
        /// This stub has two statuses and never sends a rejection, so a requester gets Accepted or
        /// ErrorEndpointNotConnected; the library's Status also has Rejected and other errors.
        /// </summary>
        public enum Status { Accepted, ErrorEndpointNotConnected }
        public Status ResponseStatus { get; }
        public string RemoteEndpointId { get; }
        public ConnectionResponse(string remoteEndpointId, Status status) { RemoteEndpointId = remoteEndpointId; ResponseStatus = status; }
    }

    public interface IDiscoveryListener
    {
        void OnEndpointFound(EndpointDetails discoveredEndpoint);
        void OnEndpointLost(string lostEndpointId);
    }

    public interface IMessageListener
    {
        void OnMessageReceived(string remoteEndpointId, byte[] data, bool isReliableMessage);
        void OnRemoteEndpointDisconnected(string remoteEndpointId);
    }

    /// <summary>
    /// The library's interface also has RejectConnectionRequest, SendUnreliable and payload size
    /// limits, which this stub leaves out.
    /// </summary>
    public interface INearbyConnectionClient
    {
        string GetAppBundleId();
        string GetServiceId();
        void StartAdvertising(string name, List<string> appIdentifiers, TimeSpan? advertisingDuration,
            Action<AdvertisingResult> resultCallback, Action<ConnectionRequest> connectionRequestCallback);
        void StopAdvertising();
        void StartDiscovery(string serviceId, TimeSpan? advertisingDuration, IDiscoveryListener listener);
        void StopDiscovery(string serviceId);
        void SendConnectionRequest(string name, string remoteEndpointId, byte[] payload,
            Action<ConnectionResponse> responseCallback, IMessageListener listener);
        void AcceptConnectionRequest(string remoteEndpointId, byte[] payload, IMessageListener listener);
        void SendReliable(List<string> recipientEndpointIds, byte[] payload);
        void DisconnectFromEndpoint(string remoteEndpointId);
        void StopAllConnections();
    }
}

namespace GooglePlayGames
{
    public static class PlayGamesPlatform
    {
        // Each call makes a new endpoint with an id of its own.
        public static void InitializeNearby(Action<INearbyConnectionClient> callback)
        {
            if (NearbyDispatcher.instance == null)
                NearbyDispatcher.instance = new GameObject("NearbyDispatcher").AddComponent<NearbyDispatcher>();
            // The library keeps the first client and hands that same one to later calls.
            callback(new LoopbackNearbyClient());
        }
    }

    // Runs the queued callbacks from its Update, on the game's main thread; a scene's callbacks
    // end with it.
    internal class NearbyDispatcher : MonoBehaviour
    {
        internal static NearbyDispatcher instance;
        internal readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

        private void Update()
        {
            while (queue.TryDequeue(out var action)) action();
        }
    }

    internal class LoopbackNearbyClient : INearbyConnectionClient
    {
        private class Link
        {
            public string id;
            public TcpClient tcp;
            public BinaryWriter writer;
            public IMessageListener listener;
            public Action<ConnectionResponse> response;
        }

        private readonly string _id = Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly NearbyDispatcher _dispatcher = NearbyDispatcher.instance;
        private readonly string _folder;
        private readonly Dictionary<string, Link> _links = new Dictionary<string, Link>();
        private TcpListener _server;
        private string _advertisement;
        private CancellationTokenSource _discovery;

        public LoopbackNearbyClient()
        {
            _folder = Path.Combine(Environment.GetEnvironmentVariable("NEARBY_FOLDER") ?? Path.Combine(Path.GetTempPath(), "nearby"), GetServiceId());
        }

        public string GetAppBundleId() => GetServiceId();
        /// <summary>
        /// The service id here is the entry assembly's name, or "app"; the library reads the Nearby
        /// service id configured for the app.
        /// </summary>
        public string GetServiceId() => Assembly.GetEntryAssembly()?.GetName().Name ?? "app";

        private void Post(Action action) => _dispatcher.queue.Enqueue(action);

        public void StartAdvertising(string name, List<string> appIdentifiers, TimeSpan? advertisingDuration,
            Action<AdvertisingResult> resultCallback, Action<ConnectionRequest> connectionRequestCallback)
        {
            try
            {
                StopAdvertising();
                _server = new TcpListener(IPAddress.Loopback, 0);
                _server.Start();
                Directory.CreateDirectory(_folder);
                _advertisement = Path.Combine(_folder, _id);
                File.WriteAllText(_advertisement + ".tmp", $"{((IPEndPoint)_server.LocalEndpoint).Port}\n{Environment.ProcessId}\n{name}");
                File.Move(_advertisement + ".tmp", _advertisement, true);
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is UnauthorizedAccessException)
            {
                StopAdvertising();
                Post(() => resultCallback(new AdvertisingResult(ResponseStatus.InternalError)));
                return;
            }
            var server = _server;
            new Thread(() => Accept(server, connectionRequestCallback)) { IsBackground = true }.Start();
            Post(() => resultCallback(new AdvertisingResult(ResponseStatus.Success)));
            if (advertisingDuration > TimeSpan.Zero)
                Task.Delay(advertisingDuration.Value).ContinueWith(_ => Post(() => { if (_server == server) StopAdvertising(); }));
        }

        // Each incoming connection starts with a request naming the requester.
        private void Accept(TcpListener server, Action<ConnectionRequest> connectionRequestCallback)
        {
            try
            {
                while (true)
                {
                    var tcp = server.AcceptTcpClient();
                    var reader = new BinaryReader(tcp.GetStream());
                    if (reader.ReadString() != "request") { tcp.Close(); continue; }
                    var link = new Link { id = reader.ReadString(), tcp = tcp, writer = new BinaryWriter(tcp.GetStream()) };
                    var name = reader.ReadString();
                    reader.ReadBytes(reader.ReadInt32());
                    lock (_links) _links[link.id] = link;
                    Post(() => connectionRequestCallback(new ConnectionRequest(new EndpointDetails(link.id, name, GetServiceId()))));
                    new Thread(() => Read(link, reader)) { IsBackground = true }.Start();
                }
            }
            catch (Exception e) when (e is SocketException || e is IOException || e is ObjectDisposedException) { }
        }

        public void StopAdvertising()
        {
            if (_advertisement != null) File.Delete(_advertisement);
            _advertisement = null;
            _server?.Stop();
            _server = null;
        }

        public void StartDiscovery(string serviceId, TimeSpan? advertisingDuration, IDiscoveryListener listener)
        {
            StopDiscovery(serviceId);
            var discovery = _discovery = new CancellationTokenSource();
            if (advertisingDuration > TimeSpan.Zero) discovery.CancelAfter(advertisingDuration.Value);
            var folder = Path.Combine(Path.GetDirectoryName(_folder), serviceId);
            new Thread(() =>
            {
                var found = new Dictionary<string, string>();
                while (!discovery.IsCancellationRequested)
                {
                    var now = Advertisers(folder);
                    foreach (var (id, name) in now.Where(a => !found.ContainsKey(a.Key)))
                        Post(() => { if (!discovery.IsCancellationRequested) listener.OnEndpointFound(new EndpointDetails(id, name, serviceId)); });
                    foreach (var id in found.Keys.Where(id => !now.ContainsKey(id)))
                        Post(() => { if (!discovery.IsCancellationRequested) listener.OnEndpointLost(id); });
                    found = now;
                    discovery.Token.WaitHandle.WaitOne(200);
                }
            }) { IsBackground = true }.Start();
        }

        // The live advertisers in folder, by id, other than this one.
        private Dictionary<string, string> Advertisers(string folder)
        {
            var advertisers = new Dictionary<string, string>();
            if (!Directory.Exists(folder)) return advertisers;
            foreach (var file in Directory.GetFiles(folder).Where(f => !f.EndsWith(".tmp")))
            {
                try
                {
                    var lines = File.ReadAllText(file).Split('\n', 3);
                    if (Path.GetFileName(file) != _id && Alive(int.Parse(lines[1]))) advertisers[Path.GetFileName(file)] = lines[2];
                }
                catch (Exception e) when (e is IOException || e is FormatException || e is IndexOutOfRangeException) { }
            }
            return advertisers;
        }

        private static bool Alive(int pid)
        {
            try { return !Process.GetProcessById(pid).HasExited; }
            catch (ArgumentException) { return false; }
        }

        public void StopDiscovery(string serviceId)
        {
            _discovery?.Cancel();
            _discovery = null;
        }

        public void SendConnectionRequest(string name, string remoteEndpointId, byte[] payload,
            Action<ConnectionResponse> responseCallback, IMessageListener listener)
        {
            var link = new Link { id = remoteEndpointId, listener = listener, response = responseCallback, tcp = new TcpClient() };
            lock (_links) _links[remoteEndpointId] = link;
            new Thread(() =>
            {
                try
                {
                    var port = int.Parse(File.ReadAllText(Path.Combine(_folder, remoteEndpointId)).Split('\n')[0]);
                    link.tcp.Connect(IPAddress.Loopback, port);
                    link.writer = new BinaryWriter(link.tcp.GetStream());
                    Write(link, "request", _id, name, payload);
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is FormatException || e is ObjectDisposedException)
                {
                    lock (_links) if (_links.GetValueOrDefault(remoteEndpointId) == link) _links.Remove(remoteEndpointId);
                    Post(() => responseCallback(new ConnectionResponse(remoteEndpointId, ConnectionResponse.Status.ErrorEndpointNotConnected)));
                    return;
                }
                Read(link, new BinaryReader(link.tcp.GetStream()));
            }) { IsBackground = true }.Start();
        }

        public void AcceptConnectionRequest(string remoteEndpointId, byte[] payload, IMessageListener listener)
        {
            Link link;
            lock (_links) link = _links.GetValueOrDefault(remoteEndpointId);
            if (link == null) return;
            link.listener = listener;
            Write(link, "accept", payload);
        }

        public void SendReliable(List<string> recipientEndpointIds, byte[] payload)
        {
            foreach (var id in recipientEndpointIds)
            {
                Link link;
                lock (_links) link = _links.GetValueOrDefault(id);
                if (link != null) Write(link, "message", payload);
                else UnityEngine.Debug.LogWarning("Nearby: no connection to " + id);
            }
        }

        private static void Write(Link link, string kind, params object[] parts)
        {
            try
            {
                lock (link)
                {
                    link.writer.Write(kind);
                    foreach (var part in parts)
                    {
                        if (part is string s) link.writer.Write(s);
                        else { var bytes = (byte[])part; link.writer.Write(bytes.Length); link.writer.Write(bytes); }
                    }
                    link.writer.Flush();
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
        }

        // Reads frames until the link closes; the other side closing it is told to the listener.
        private void Read(Link link, BinaryReader reader)
        {
            try
            {
                while (true)
                {
                    var kind = reader.ReadString();
                    var payload = reader.ReadBytes(reader.ReadInt32());
                    if (kind == "accept")
                        Post(() => link.response?.Invoke(new ConnectionResponse(link.id, ConnectionResponse.Status.Accepted)));
                    else if (kind == "message")
                        Post(() => link.listener?.OnMessageReceived(link.id, payload, true));
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException) { }
            Post(() =>
            {
                bool open;
                lock (_links) open = _links.GetValueOrDefault(link.id) == link && _links.Remove(link.id);
                link.tcp.Close();
                if (open) link.listener?.OnRemoteEndpointDisconnected(link.id);
            });
        }

        public void DisconnectFromEndpoint(string remoteEndpointId)
        {
            Link link;
            lock (_links)
            {
                link = _links.GetValueOrDefault(remoteEndpointId);
                _links.Remove(remoteEndpointId);
            }
            link?.tcp.Close();
        }

        public void StopAllConnections()
        {
            StopAdvertising();
            StopDiscovery(GetServiceId());
            List<string> ids;
            lock (_links) ids = _links.Keys.ToList();
            ids.ForEach(DisconnectFromEndpoint);
        }
    }
}
