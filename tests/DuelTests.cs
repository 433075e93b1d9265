/*
 * Plays out duels between one simulated phone and a scripted Rival, with the phone either hosting
 * or joining. Hosted and Joined build on the MatchmakingTests helpers, and ToFire and Outcome
 * drive one round forward by waiting on lines the Rival has recorded. When the phone hosts, the
 * tests check what it sends: state changes, round counts and outcomes. When the Rival hosts, the
 * tests send those messages by hand and check what the phone shows and sends back. Most tests
 * cover both roles in turn.
 */
using System.Text.RegularExpressions;
using Xunit;

public class DuelTests
{
    // The phone hosts a match that the rival has joined.
    private static (Phone, Rival) Hosted(Phone phone = null)
    {
        var (host, rival) = MatchmakingTests.Requested(phone);
        phone = host;
        phone.Do("press Accept");
        // The phone hosts, so it sends the round count itself after Accept, and 3 is the count a
        // fresh Create screen shows. Seeing it arrive proves the accept reached the rival.
        Assert.True(phone.Until(() => rival.Got("round_count 3")));
        return (phone, rival);
    }

    // The phone has joined the rival's match, and the rival runs it as a host would.
    private static (Phone, Rival) Joined()
    {
        var (phone, rival) = MatchmakingTests.Joining();
        rival.Send("_accept");
        // The phone answers the accept by reporting it faces Forward. Waiting for that report
        // makes the round count and Ready arrive after the phone has taken in the accept.
        Assert.True(phone.Until(() => rival.Got("device_direction Forward")));
        rival.Send("round_count", "3");
        rival.Send("change_state", "Ready");
        return (phone, rival);
    }

    // Both down, then the host's random wait until Fire.
    private static void ToFire(Phone phone, Rival rival)
    {
        // Got searches the whole list, so without this clear a "change_state Fire" from an earlier
        // round would end the wait at once.
        rival.events.Clear();
        // Tilt 0 lays the phone flat. Together with the rival's Down, both sides are down and the
        // host starts its random wait.
        phone.Do("tilt 0");
        rival.Send("device_direction", "Down");
        Assert.True(phone.Until(() => rival.Got("change_state Fire")));
    }

    private static void Outcome(Phone phone, Rival rival, string outcome)
    {
        Assert.True(phone.Until(() => rival.Got("outcome " + outcome)));
        // The tenth of a second of frames lets the phone's screen catch up with the outcome before
        // the caller checks it.
        phone.Wait(0.1f);
    }

    [Fact]
    public void TheFirstAimedTapAfterFireScoresOnBothPhones()
    {
        var (phone, rival) = Hosted();
        phone.Do("tilt 0");
        rival.Send("device_direction", "Down");
        // Once the rival reports Down, the host shows both players ready and only then moves on to
        // Steady.
        Assert.True(phone.Until(() => phone.screen.Contains("OpponentReady")));
        Assert.Contains("PlayerReady", phone.screen);
        Assert.True(phone.Until(() => rival.Got("change_state Steady")));
        phone.Wait(0.1f);
        Assert.Contains("Steady: \"Steady...\"", phone.screen);
        Assert.Contains("Sound: heartbeat", phone.output);
        Assert.True(phone.Until(() => rival.Got("change_state Fire")));
        Assert.Contains("vibrate(200)", phone.output);
        // A tilt of 90 is the aimed position; the misses in the next test use 130 and 30.
        phone.Do("tilt 90", "tap");
        Assert.Contains("Sound: bang", phone.output);
        // The shown reaction time matches a value below one second with three decimals, for
        // example "0.234 s".
        Assert.Matches("Time: \"0\\.\\d{3} s\"", phone.screen);
        Outcome(phone, rival, "host");
        Assert.Contains("PlayerScore: \"1\"", phone.screen);
        Assert.Contains("PlayerScored", phone.screen);

        // Here the rival is the host, so the states come from it directly and the phone's tap
        // reaches it as "fire" followed by the reaction time.
        var (joiner, host) = Joined();
        joiner.Do("tilt 0");
        host.Send("change_state", "Steady");
        Assert.True(joiner.Until(() => joiner.screen.Contains("Steady: \"Steady...\"")));
        host.Send("change_state", "Fire");
        Assert.True(joiner.Until(() => joiner.output.Contains("vibrate(200)")));
        joiner.Do("tilt 90", "tap");
        Assert.True(joiner.Until(() => host.events.Exists(e => e.StartsWith("fire 0."))));
        // The joiner is the client, so this outcome is a point for the phone.
        host.Send("outcome", "client");
        Assert.True(joiner.Until(() => joiner.screen.Contains("PlayerScore: \"1\"")));
    }

    [Fact]
    public void AMissDoesNotScoreAndAnEarlyTapCancelsSteady()
    {
        var (phone, rival) = Hosted();
        ToFire(phone, rival);
        // Tilted past the aim (130) the shot misses high and is told to aim lower; tilt 30 further
        // down is told to aim higher.
        phone.Do("tilt 130", "tap");
        Assert.Contains("Sound: ricochet", phone.output);
        Assert.Contains("Missed: \"Aim lower\"", phone.screen);
        Outcome(phone, rival, "none");
        Assert.Contains("PlayerScore: \"0\"", phone.screen);

        rival.events.Clear();
        phone.Do("tilt 0");
        Assert.True(phone.Until(() => rival.Got("change_state Steady")));
        // A tap during Steady, before Fire, sends the host back to Ready.
        phone.Do("tap");
        Assert.True(phone.Until(() => rival.Got("change_state Ready")));
        // The rival's own tap in Steady, arriving after the host is back on Ready and up, holds
        // up no round.
        phone.Do("tilt 90");
        // The phone is up again and Ready has had over a second to settle before the late cancel
        // arrives.
        phone.Wait(1.2f);
        rival.events.Clear();
        rival.Send("steady_cancelled");
        // The phone's log shows the message as "(steady_cancelled)", which proves it was handled.
        // Lowering the phone then still starts Steady.
        Assert.True(phone.Until(() => phone.output.Contains("(steady_cancelled)")));
        phone.Do("tilt 0");
        Assert.True(phone.Until(() => rival.Got("change_state Steady")));

        var (joiner, host) = Joined();
        joiner.Do("tilt 0");
        host.Send("change_state", "Steady");
        Assert.True(joiner.Until(() => joiner.screen.Contains("Steady")));
        // As joiner, an early tap does not change the state locally; it asks the host with
        // "steady_cancelled".
        joiner.Do("tap");
        Assert.True(joiner.Until(() => host.Got("steady_cancelled")));
        host.Send("change_state", "Ready");
        host.Send("change_state", "Steady");
        host.Send("change_state", "Fire");
        Assert.True(joiner.Until(() => joiner.output.Contains("vibrate(200)")));
        // Tilt 30 is below the aimed 90, so the shot misses low.
        joiner.Do("tilt 30", "tap");
        Assert.Contains("Missed: \"Aim higher\"", joiner.screen);
    }

    [Fact]
    public void NoShotWithinTheWindowGoesToNobody()
    {
        var (phone, rival) = Hosted();
        ToFire(phone, rival);
        Outcome(phone, rival, "none");
        Assert.Contains("NoneScored", phone.screen);
    }

    [Fact]
    public void WithTheSensorOffEveryShotIsAimed()
    {
        // This phone gets its sensor switched off before hosting, and Hosted is handed it so the
        // setting carries into the match.
        var phone = new Phone().ToMenu();
        phone.Do("press Settings");
        phone.Wait(0.6f);
        phone.Do("press Sensor");
        phone.Wait(0.6f);
        phone.Do("back");
        phone.Wait(0.5f);
        var (host, rival) = Hosted(phone);
        // The phone is never tilted here: with the sensor off, the rival's Down alone is enough to
        // reach Fire.
        rival.Send("device_direction", "Down");
        Assert.True(host.Until(() => rival.Got("change_state Fire")));
        host.Do("tap");
        Assert.Contains("Sound: bang", host.output);
        Outcome(host, rival, "host");
    }

    [Fact]
    public void HostJudgesWhoFiredFirstAimAndLateShots()
    {
        var (phone, rival) = Hosted();
        ToFire(phone, rival);
        // The rival faces Forward and reports a 0.01 s shot before the host taps, so the client
        // wins.
        rival.Send("device_direction", "Forward");
        rival.Send("fire", "0.01");
        phone.Do("tilt 90", "tap");
        Outcome(phone, rival, "client");

        ToFire(phone, rival);
        // No Forward this time: the rival is still Down from ToFire, so its faster shot does not
        // count and the host wins.
        rival.Send("fire", "0.01");
        phone.Do("tilt 90", "tap");
        Outcome(phone, rival, "host");

        ToFire(phone, rival);
        // The rival's 0.01 s shot arrives 1.1 s after the host's tap and is ignored despite its
        // smaller time.
        phone.Do("tilt 90", "tap");
        phone.Wait(1.1f);
        rival.Send("device_direction", "Forward");
        rival.Send("fire", "0.01");
        Outcome(phone, rival, "host");
    }

    [Fact]
    public void TheEndScreenShowsTheResultAndASecondMatchWorks()
    {
        var (phone, rival) = Hosted();
        // Three rounds with no shots use up the default of 3 rounds and leave it at 0 to 0.
        for (int round = 0; round < 3; round++)
        {
            ToFire(phone, rival);
            Outcome(phone, rival, "none");
        }
        Assert.True(phone.Until(() => rival.Got("change_state Finish")));
        phone.Wait(0.3f);
        Assert.Contains("Draw: \"A draw\"", phone.screen);
        Assert.Contains("Opponent: \"Rival\"", phone.screen);
        Assert.Contains("Sound: drumroll", phone.output);
        // Back is ignored too soon after a screen opens, as StartTests checks, hence the wait.
        phone.Wait(0.6f);
        phone.Do("back");
        phone.Wait(0.3f);
        Assert.Contains("Matches", phone.screen);

        var (joiner, host) = Joined();
        // The host sends the outcome before Finish, so the joiner's end screen counts the round as
        // lost.
        host.Send("outcome", "host");
        host.Send("change_state", "Finish");
        Assert.True(joiner.Until(() => joiner.screen.Contains("Loser: \"You lose\"")));
        joiner.Wait(0.6f);
        joiner.Do("back");
        // The rival is still advertising, so after leaving the match the list shows it again and a
        // second request can be made.
        Assert.True(joiner.Until(() => joiner.screen.Contains("Rival: \"Rival\"")));
        host.events.Clear();
        joiner.Do("press Rival");
        Assert.True(joiner.Until(() => host.Got("request Calamity")));
        host.Send("_accept");
        host.Send("change_state", "Ready");
        host.Send("change_state", "Steady");
        Assert.True(joiner.Until(() => joiner.screen.Contains("Steady: \"Steady...\"")));
        Assert.DoesNotContain("Exception", joiner.output);
    }

    [Fact]
    public void ADroppedMatchReturnsToTheListWithTheError()
    {
        var (phone, rival) = Hosted();
        // Cutting the rival's connections mid-match brings the phone back to the list with an
        // error.
        rival.client.StopAllConnections();
        Assert.True(phone.Until(() => phone.screen.Contains("Error: \"The match was lost\"")));

        var (joiner, host) = Joined();
        joiner.Wait(0.6f);
        joiner.Do("back");
        // The rival sees the phone leave as a dropped endpoint.
        Assert.True(joiner.Until(() => host.Got("disconnected")));
    }
}
