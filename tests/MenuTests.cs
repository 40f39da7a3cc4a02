/*
 * Drives the menu scenes through World, Commands and Host and checks what the player sees. xUnit
 * builds a new instance for each test, so Menu is loaded before every one, and tests that need
 * settled screens load it again with run time. Child uses Transform.Find, which also reaches
 * inactive children that GameObject.Find skips.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
    public MenuTests()
    {
        World.Load("Menu");
    }

    private static GameObject Child(string path)
    {
        return GameObject.Find("MenuScreens").transform.Find(path).gameObject;
    }

    /// <summary>
    /// Opens the levels screen from a freshly loaded Menu, letting a second pass after Play for the
    /// transition.
    /// </summary>
    private static void OpenLevels()
    {
        World.Load("Menu", 1);
        Commands.Click("Play");
        Host.Run(1);
    }

    [Fact]
    public void FirstSceneFadesInTheLogoThenOpensTheMenu()
    {
        // Timeline: at 0.3 s the logo is transparent, at 1.0 s partly faded in, at 1.9 s opaque
        // with First still loaded, and by 2.6 s First is gone and the main screen is shown.
        World.Load("First", 0.3f);
        var logo = World.Find<SpriteRenderer>("Logo");
        Assert.Equal(0, logo.color.a);
        Host.Run(0.7f);
        Assert.InRange(logo.color.a, 0.2f, 0.8f);
        Host.Run(0.9f);
        Assert.Equal(1, logo.color.a);
        Assert.NotNull(GameObject.Find("First"));
        Host.Run(0.7f);
        Assert.Null(GameObject.Find("First"));
        Assert.NotNull(Commands.Find("MainScreen"));
    }

    [Fact]
    public void PlayOpensLevelsOverTheBackgroundAndBackReturns()
    {
        World.Load("Menu", 1);
        Assert.False(Child("WhiteBack").activeSelf || Child("Back").activeSelf || Child("LevelsScreen").activeSelf);
        OpenLevels();
        Assert.False(Child("MainScreen").activeSelf);
        Assert.True(Child("LevelsScreen").activeSelf && Child("Back").activeSelf);
        Assert.Equal(0.8f, Child("WhiteBack").GetComponent<SpriteRenderer>().color.a, 3);
        var back = Child("Back").transform.position;
        Commands.Click("Back");
        Host.Run(1);
        Assert.True(Child("MainScreen").activeSelf);
        Assert.False(Child("WhiteBack").activeSelf || Child("Back").activeSelf || Child("LevelsScreen").activeSelf);
        // Play again while the background still fades out.
        Commands.Click("Play");
        Host.Run(1);
        Commands.Click("Back");
        // Play comes 0.2 s after Back, mid-transition, yet the overlay and Back must end as after
        // a clean open.
        Host.Run(.2f);
        Commands.Click("Play");
        Host.Run(1);
        Assert.Equal(0.8f, Child("WhiteBack").GetComponent<SpriteRenderer>().color.a, 3);
        Assert.Equal(back, Child("Back").transform.position);
    }

    [Fact]
    public void LockedLevelIsBoughtOnlyWithEnoughCoins()
    {
        App.UserData.SetAndSaveItemBuyStatus("Canyon", false);
        // One coin short of the price of 50, so the click opens no purchase box; with 60, OK
        // spends 50 and leaves 10.
        App.UserData.Coins.SetAndSave(49);
        OpenLevels();
        Commands.Click("Canyon");
        Assert.Null(GameObject.Find("MessageBox/Panel"));
        Assert.NotNull(GameObject.Find("MenuScreens"));
        App.UserData.Coins.SetAndSave(60);
        Commands.Click("Canyon");
        Assert.True(Commands.Click("OK"));
        Assert.Equal(10, App.UserData.Coins.Value);
        Assert.True(App.UserData.GetItemBuyStatus("Canyon"));
        Assert.False(Commands.Find("Canyon").transform.Find("Lock").gameObject.activeSelf);
    }

    [Fact]
    public void PickingALevelOpensTheGameWithIt()
    {
        App.UserData.SetAndSaveItemBuyStatus("Canyon", true);
        OpenLevels();
        Commands.Click("Canyon");
        Host.Frame();
        Assert.Equal("Canyon", Game.Instanse.Level.Name);
        Assert.Null(GameObject.Find("MenuScreens"));
    }
}
