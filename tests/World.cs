// Shared by the tests: the example's assets and scenes, set up once on fresh saved data. The
// engine's state is global, so the tests run one at a time.
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class World
{
    static World()
    {
        if (Directory.Exists(Application.persistentDataPath))
            Directory.Delete(Application.persistentDataPath, true);
        Scenes.Setup();
    }

    // Loads the scene as the engine does and runs the given time.
    public static void Load(string scene, float seconds = 0)
    {
        Host.LoadScene(scene);
        Host.Run(seconds);
        Host.Frame();
    }

    public static T Find<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }
}
