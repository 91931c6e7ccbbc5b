using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, with the player's preferences in a folder of its own.
/// </summary>
public static class Game
{
    public static void Start(int frames = 1)
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "lopital-tests-" + Guid.NewGuid().ToString("N"));
        PlayerPrefs.Reload();
        Time.deltaTime = 1f / 30f;
        UnityEngine.Random.InitState(1);
        foreach (MonoBehaviour behaviour in MonoBehaviour.sm_live.ToArray())
        {
            UnityEngine.Object.DestroyImmediate(behaviour.gameObject);
        }
        Program.BuildScene();
        Program.Run("frames " + frames);
    }
}
