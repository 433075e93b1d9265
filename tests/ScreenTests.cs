/*
 * Checks the menu's side screens and their saved settings on a simulated phone. Sound, sensor and
 * round count survive a restart: a second Phone built on the first one's folder starts with what
 * the first saved. Other tests check the credits' links and hidden logo prize, the share intent
 * sent to the platform, and the small random tilt of buttons. Open presses a button and waits for
 * the new screen to be ready.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ScreenTests
{
    private static Phone Open(Phone phone, string screen)
    {
        phone.Do("press " + screen);
        // Gives the new screen time to open before the next press.
        phone.Wait(0.6f);
        return phone;
    }

    [Fact]
    public void SoundSettingTogglesSavesAndIsAppliedAtTheNextStart()
    {
        var phone = Open(new Phone().ToMenu(), "Settings");
        Assert.Contains("Unmuted", phone.screen);
        phone.Do("press Sound");
        Assert.Contains("Muted", phone.screen);
        Assert.DoesNotContain("Unmuted", phone.screen);
        // The last thing written is a short vibration of 25, the feedback for a button press.
        Assert.EndsWith("vibrate(25)\n", phone.output);
        Assert.Equal(0f, AudioListener.volume);

        // Same folder, so same saved preferences: the mute must hold from the start of the intro
        // onward.
        var again = new Phone(phone.folder);
        again.Wait(2.6f);
        Assert.Equal(0f, AudioListener.volume);
        // Muted at start, the menu music is not reported as played.
        Assert.DoesNotContain("Sound: menu", again.output);
        Assert.Contains("Muted", Open(again, "Settings").screen);
    }

    [Fact]
    public void SensorSettingSwitchesAndIsSaved()
    {
        var phone = Open(new Phone().ToMenu(), "Settings");
        Assert.Contains("SensorOn", phone.screen);
        phone.Do("press Sensor");
        Assert.Contains("SensorOff", phone.screen);
        // The setting is stored under "gyro_enabled", with 0 meaning off; the read's default of 1
        // would pass only if nothing were saved.
        Assert.Equal(0, PlayerPrefs.GetInt("gyro_enabled", 1));
    }

    [Fact]
    public void RoundsStepByTwoWithinOneToNineAndAreSaved()
    {
        var phone = Open(Open(new Phone().ToMenu(), "Play"), "Create");
        Assert.Contains("Count: \"3\"", phone.screen);
        phone.Do("press More");
        Assert.Contains("Count: \"5\" (Western, #F2E8D6) (Bounce)", phone.screen);
        // From 5 the three steps of two would reach 11, but the count stops at 9.
        phone.Do("press More", "press More", "press More");
        Assert.Contains("Count: \"9\"", phone.screen);
        // Five steps down from 9 go 7, 5, 3, 1 and then stay at 1.
        phone.Do("press Less", "press Less", "press Less", "press Less", "press Less");
        Assert.Contains("Count: \"1\"", phone.screen);
        // Two steps up from 1 leave 5, which the next start must show.
        phone.Do("press More", "press More");

        var again = new Phone(phone.folder);
        again.Wait(2.5f);
        Assert.Contains("Count: \"5\"", Open(Open(again, "Play"), "Create").screen);
    }

    [Fact]
    public void CreditsOpenLinksAndTheFifteenthPressShowsTheEasterEggOnce()
    {
        var phone = Open(new Phone().ToMenu(), "Credits");
        phone.Do("press Engine");
        Assert.EndsWith("Open URL: https://unity.com\n", phone.output);
        Assert.Contains("vibrate(25)", phone.output);

        // Fourteen presses are one short of the prize.
        for (int i = 0; i < 14; i++) phone.Do("press Logo");
        Assert.DoesNotContain("Doggo", phone.screen);
        // The sixteenth press, after the fifteenth shows the dog, plays no second bark.
        phone.Do("press Logo", "press Logo");
        Assert.Contains("Doggo", phone.screen);
        Assert.Single(Regex.Matches(phone.output, "Sound: bark"));

        phone.Do("back");
        phone.Wait(0.6f);
        // Reopening the credits resets the count, so fifteen more presses bark a second time.
        Open(phone, "Credits");
        Assert.DoesNotContain("Doggo", phone.screen);
        for (int i = 0; i < 15; i++) phone.Do("press Logo");
        Assert.Equal(2, Regex.Matches(phone.output, "Sound: bark").Count);
    }

    [Fact]
    public void ShareSendsTheChooserWithTheLanguageFilesTexts()
    {
        var phone = new Phone().ToMenu();
        phone.Do("press Share");
        Assert.Contains("vibrate(25)", phone.output);
        // Each line is the log of one call made to build the Android share intent, with texts from
        // the language file.
        Assert.Contains("putExtra(\"android.content.Intent.EXTRA_SUBJECT\", \"Duel\")", phone.output);
        Assert.Contains("putExtra(\"android.content.Intent.EXTRA_TEXT\", \"Fancy a duel? Get two phones and see who draws first.\")", phone.output);
        Assert.Contains("createChooser(android.content.Intent, \"Share with\")", phone.output);
        Assert.EndsWith("currentActivity.startActivity(createChooser())\n", phone.output);
    }

    [Fact]
    public void ButtonsAreTiltedWithinTheirLimitWithLevelLabelsAndVibrate()
    {
        var phone = new Phone().ToMenu();
        // Each "(tilted N°)" annotation gives a button's angle; the pattern also reads a sign and
        // a decimal point.
        var tilts = Regex.Matches(phone.screen, @"\(tilted (-?[\d.]+)°\)").Select(m => float.Parse(m.Groups[1].Value)).ToList();
        Assert.NotEmpty(tilts);
        Assert.All(tilts, t => Assert.InRange(t, -2f, 2f));
        // Labels are shown level: none carries a tilt annotation.
        Assert.DoesNotMatch(@"Label: .*tilted", phone.screen);
        phone.Do("press Settings");
        Assert.EndsWith("vibrate(25)\n", phone.output);
    }
}
