/*
 * Shows the splash logo, then initialises App, loads the name and extra data of each replay
 * returned by LoadReplaysNames into App and sorts them, and finally loads the "Menu" scene.
 */
using System.Collections;
using System.Collections.Generic;
using ReplaySystem;
using UnityEngine;

public class FirstScene : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer _logo;

    [SerializeField]
    private float _logoShowDelay = 0.5f;
    [SerializeField]
    private float _logoShowTime = 1f;
    [SerializeField]
    private float _logoStandTime = 1f;

    private IEnumerator Start()
    {
        _logo.color = new Color(1f, 1f, 1f, 0f);

        yield return new WaitForSeconds(_logoShowDelay);

        Go.to(_logo, _logoShowTime, new GoTweenConfig()
            .colorProp("color", Color.white)
            .setEaseType(GoEaseType.Linear));

        // With the default values the logo fades in from 0.5 s to 1.5 s and stays until 2.5 s,
        // when App.Init runs.
        yield return new WaitForSeconds(_logoShowTime + _logoStandTime);

        App.Init();

        // Any failure while loading replays is only logged, so the menu still loads.
        try
        {
            var replaysNames = ReplayManager.LoadReplaysNames();

            for (var i = 0; i < replaysNames.Length; i++)
            {
                App.AddReplayData(replaysNames[i], ReplayManager.LoadReplayAdditionalData<DismountData>(replaysNames[i]), false);
            }

            App.SortReplaysData();
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
        
        Loading.Load("Menu");
    }
}
