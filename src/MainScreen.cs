/*
 * The main menu screen, whose play button switches the menu to the levels screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainScreen : BaseMenuScreen
{
    [SerializeField] private Button _playButton;

    private void Awake()
    {
        _playButton.onClick.AddListener(() => MenuScreensManager.Instanse.Show<LevelsScreen>());
    }
}
