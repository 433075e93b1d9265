/*
 * Plays the far phone through a second Nearby client, under the name "Rival". It advertises or
 * discovers, connects, and sends game messages to the single peer in peerId. Every discovery,
 * request and message that reaches it goes into events as one line, and Got looks for an exact
 * match there.
 */
using System;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Nearby;
using Networking;

// The other phone, played by the test through a second stand-in Nearby client; it notes what
// reaches it as lines such as "found Calamity" or "change_state Steady".
public class Rival : IDiscoveryListener, IMessageListener
{
    public INearbyConnectionClient client;
    public string peerId;
    public readonly List<string> events = new List<string>();

    public Rival()
    {
        // The client arrives through the callback, and every other method depends on it being set.
        PlayGamesPlatform.InitializeNearby(c => client = c);
    }

    public bool Got(string line) => events.Contains(line);

    public void Advertise()
    {
        client.StartAdvertising("Rival", new List<string>(), TimeSpan.Zero, result => { }, request =>
        {
            peerId = request.RemoteEndpoint.EndpointId;
            events.Add("request " + request.RemoteEndpoint.Name);
            // Each incoming request is accepted at once and its sender becomes the peer, so an
            // answer in the game goes out as a separate message.
            client.AcceptConnectionRequest(peerId, new byte[0], this);
        });
    }

    public void Discover() => client.StartDiscovery(client.GetServiceId(), TimeSpan.Zero, this);

    /// <summary>
    /// The connection response is noted as "response" followed by its status.
    /// </summary>
    public void Request() => client.SendConnectionRequest("Rival", peerId, new byte[0], response => events.Add("response " + response.ResponseStatus), this);

    public void Send(string action, string body = "")
    {
        // Every message carries the player name "Rival", which is the name the phone's screens
        // show.
        var message = new Message(action, body) { playerName = "Rival" };
        client.SendReliable(new List<string> { peerId }, message.Serialize());
    }

    public void OnEndpointFound(EndpointDetails endpoint)
    {
        peerId = endpoint.EndpointId;
        events.Add("found " + endpoint.Name);
    }

    public void OnEndpointLost(string id) => events.Add("lost");

    public void OnMessageReceived(string id, byte[] data, bool reliable)
    {
        var message = Message.Deserialize(data);
        // Trimming turns a message with an empty body into the bare action, for example "_accept".
        events.Add((message.action + " " + message.body).Trim());
    }

    public void OnRemoteEndpointDisconnected(string id) => events.Add("disconnected");
}
