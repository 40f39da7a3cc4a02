using SimpleLocalization.Models;
using UnityEngine;

/// <summary>
/// Lists the levels with their prices. A bought level is played; a locked one is offered for
/// coins, as Game offers items.
/// </summary>
public class LevelsScreen : BaseMenuScreen
{
    [SerializeField] private ScrollElement _template;

    private void Awake()
    {
        _template.gameObject.SetActive(false);
        for (var i = 0; i < App.LevelNames.Count; i++)
        {
            var element = _template.Clone(i, OnElementClick);
            element.Name = App.LevelNames[i];
            element.Text = App.LevelNames[i];
            element.Price = App.LevelPrices[i];
            element.IsLocked = !App.UserData.GetItemBuyStatus(App.LevelNames[i]);
            element.gameObject.SetActive(true);
        }
    }

    private void OnElementClick(ScrollElement element)
    {
        if (!element.IsLocked)
        {
            App.CurrentLevelName = element.Name;
            Loading.Load("Game");
            return;
        }

        // Without enough coins nothing happens.
        if (App.UserData.Coins.Value < element.Price) return;
        MessageBox.Show(string.Format(Sl.GetValue("BuyDialog"), element.Text), new MessageBoxConfig()
            .SetOkAction(s =>
            {
                App.UserData.Coins.SetAndSave(App.UserData.Coins.Value - element.Price);
                element.IsLocked = false;
                App.UserData.SetAndSaveItemBuyStatus(element.Name, true);
            })
            .SetCancelButton(true));
    }
}
