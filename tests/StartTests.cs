/*
 * Checks the game's start on a simulated phone: the intro's look and sound, the checks and saving
 * of the player name, and which screens Back can leave. A second Phone built on the same folder
 * restarts the game with the saved name and tutorial progress. It also shows that the first run's
 * name field no longer listens for name changes.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsTheIntroStyledFromTheLanguageFile()
    {
        var phone = new Phone();
        phone.Wait(0.2f);
        Assert.Contains("Background (image #2B2623)", phone.screen);
        Assert.Contains("Intro\n    Title: \"Duel\" (Western, #EFAD4F)", phone.screen);
        // Keeping the screen awake is set as part of the start.
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        Assert.Contains("Sound: menu (loop)", phone.output);
        Assert.DoesNotContain("Sound stops", phone.output);
    }

    [Fact]
    public void NameIsCheckedSavedAndKeptForTheNextStart()
    {
        var phone = new Phone();
        phone.Wait(2.5f);
        // With no saved name the field starts with "Gunslinger" followed by digits, and no error
        // is shown.
        Assert.Matches(@"Name: \[Gunslinger\d+\]", phone.screen);
        Assert.DoesNotContain("Error", phone.screen);

        phone.Do("type Name ab");
        // Two letters fall below the three-letter minimum, and the rejected name does not count as
        // edited.
        Assert.Contains("Error: \"A name takes 3 to 20 letters\"", phone.screen);
        Assert.False(Profile.UsernameEdited());

        phone.Do("type Name Calamity", "press Continue");
        phone.Wait(0.5f);
        // A first accepted name leads to the tutorial before the menu.
        Assert.Contains("Tutorial", phone.screen);
        phone.Do("press Continue");
        phone.Wait(0.5f);
        Assert.Contains("Username: \"Calamity\"", phone.screen);

        // The name screen leads to the menu once the tutorial was shown.
        phone.Wait(0.5f);
        phone.Do("press Name");
        phone.Wait(0.5f);
        phone.Do("press Continue");
        phone.Wait(0.5f);
        // With the tutorial already seen, the name screen leads straight back to the menu.
        Assert.Contains("Menu", phone.screen);

        var again = new Phone(phone.folder);
        again.Wait(2.5f);
        // A restart with a saved name skips the name screen and goes to the menu.
        Assert.Contains("Menu", again.screen);
        Assert.Contains("Username: \"Calamity\"", again.screen);
        // The first start's name field went with its scene and hears no more changes.
        again.Wait(0.5f);
        again.Do("press Name");
        again.Wait(0.5f);
        // Only the current name field is subscribed, so the first start's field was unsubscribed
        // when its scene went.
        Assert.Single(Profile.onUsernameChanged.GetInvocationList());
    }

    [Fact]
    public void BackReturnsOneScreenButNotTooSoonNorFromTheNameScreen()
    {
        var phone = new Phone();
        phone.Wait(2.5f);
        phone.Wait(0.6f);
        // On the name screen Back does nothing, even once enough time has passed.
        phone.Do("back");
        phone.Wait(0.5f);
        Assert.Contains("ChangeName", phone.screen);

        phone.ToMenu();
        phone.Do("press Play");
        phone.Wait(0.6f);
        phone.Do("press Create");
        phone.Wait(0.2f);
        // This Back comes only 0.2 s after Create opened, so it is ignored. The next one, about
        // 0.7 s after, goes back to the list.
        phone.Do("back");
        phone.Wait(0.5f);
        Assert.Contains("CreateMatch", phone.screen);
        phone.Do("back");
        phone.Wait(0.5f);
        Assert.Contains("Matches", phone.screen);
        phone.Wait(0.6f);
        phone.Do("back");
        phone.Wait(0.5f);
        Assert.Contains("Menu", phone.screen);
        foreach (var screen in new[] { "Settings", "Credits" })
        {
            phone.Wait(0.6f);
            phone.Do("press " + screen);
            phone.Wait(0.5f);
            Assert.Contains(screen, phone.screen);
            phone.Wait(0.6f);
            phone.Do("back");
            phone.Wait(0.5f);
            Assert.Contains("Menu", phone.screen);
        }
    }
}
