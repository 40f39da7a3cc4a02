using UnityEngine;

/// <summary>
/// Starts the Menu scene: the music and the main screen.
/// </summary>
public class MenuController : MonoBehaviour
{
    private void Start()
    {
        App.Init();
        // Leaving a paused or slowed game for the menu can keep its time scale.
        Time.timeScale = 1;
        MusicManager.Init();
        MenuScreensManager.Instanse.Show<MainScreen>();
    }
}
