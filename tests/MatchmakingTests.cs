/*
 * Tests finding, requesting, accepting, rejecting and cancelling a match between the phone and a
 * scripted Rival. The public helpers also prepare the matches DuelTests plays. Hosting and
 * Requested leave the phone hosting with a request pending. Joining leaves the Rival hosting with
 * the phone's request sent. The phone goes by the name "Calamity" that ToMenu saves, and Rival's
 * events show it in lines such as "found Calamity".
 */
using Xunit;

public class MatchmakingTests
{
    // The phone hosts; the rival finds it and asks to join.
    public static (Phone, Rival) Hosting(Phone phone = null)
    {
        // Callers that need settings changed first pass in a prepared phone; otherwise a fresh one
        // is taken to the menu.
        phone = phone ?? new Phone().ToMenu();
        phone.Do("press Play");
        phone.Wait(0.6f);
        phone.Do("press Create");
        phone.Wait(0.6f);
        phone.Do("press Host");
        phone.Wait(0.6f);
        var rival = new Rival();
        rival.Discover();
        // "found Calamity" shows the phone is advertising under the saved name.
        Assert.True(phone.Until(() => rival.Got("found Calamity")));
        return (phone, rival);
    }

    public static (Phone, Rival) Requested(Phone phone = null)
    {
        var (host, rival) = Hosting(phone);
        phone = host;
        rival.Request();
        // The request appears on the host's screen under the requester's name, "Rival".
        Assert.True(phone.Until(() => phone.screen.Contains("Requester: \"Rival\"")));
        return (phone, rival);
    }

    // The rival hosts; the phone asks to join.
    public static (Phone, Rival) Joining()
    {
        var phone = new Phone().ToMenu();
        var rival = new Rival();
        rival.Advertise();
        phone.Do("press Play");
        Assert.True(phone.Until(() => phone.screen.Contains("Rival: \"Rival\"")));
        phone.Do("press Rival");
        // The rival accepts the connection at the Nearby level on its own. Whether the game goes
        // ahead is decided later by an "_accept" or "_reject" message, so the phone is still
        // waiting for an answer.
        Assert.True(phone.Until(() => rival.Got("request Calamity")));
        Assert.Contains("Waiting: \"Waiting for an answer", phone.screen);
        return (phone, rival);
    }

    [Fact]
    public void AHostIsListedWhileItHosts()
    {
        var (phone, rival) = Hosting();
        Assert.Contains("Waiting: \"Waiting for a challenger", phone.screen);
        phone.Do("back");
        // Leaving the host screen stops advertising, which the rival sees as the endpoint being
        // lost.
        Assert.True(phone.Until(() => rival.Got("lost")));
        Assert.Contains("Matches", phone.screen);
    }

    [Fact]
    public void AcceptBringsBothToThePlayScreenKnowingEachOther()
    {
        var (host, rival) = Requested();
        host.Do("press Accept");
        Assert.True(host.Until(() => rival.Got("_accept")));
        host.Wait(0.3f);
        // The screen text nests the opponent under the Play screen with a four-space indent, so
        // this checks both the screen and the name.
        Assert.Contains("Play\n    Opponent: \"Rival\"", host.screen);

        var (joiner, other) = Joining();
        other.Send("_accept");
        Assert.True(joiner.Until(() => joiner.screen.Contains("Play\n    Opponent: \"Rival\"")));
    }

    [Fact]
    public void ARejectedRequestIsToldAndTheHostKeepsWaiting()
    {
        var (host, rival) = Requested();
        host.Do("press Reject");
        Assert.True(host.Until(() => rival.Got("_reject")));
        // A rejected request leaves nothing with "Request" on the host's screen, while it keeps
        // waiting.
        Assert.DoesNotContain("Request", host.screen);
        Assert.Contains("Waiting: \"Waiting for a challenger", host.screen);

        var (joiner, other) = Joining();
        other.Send("_reject");
        Assert.True(joiner.Until(() => joiner.screen.Contains("Rejected: \"Your challenge was turned down\"")));
        Assert.DoesNotContain("Waiting", joiner.screen);
    }

    [Fact]
    public void ACancelledRequestDisappears()
    {
        var (host, rival) = Requested();
        // Disconnecting before an answer withdraws the request from the host's screen.
        rival.client.DisconnectFromEndpoint(rival.peerId);
        Assert.True(host.Until(() => !host.screen.Contains("Requester")));

        var (joiner, other) = Joining();
        joiner.Wait(0.6f);
        joiner.Do("back");
        Assert.True(joiner.Until(() => other.Got("disconnected")));
    }
}
