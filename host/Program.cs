// The Unity player's part and no more: the scene table (what each scene of the Unity project
// holds that the scripts need), loading the first scene, the frame loop for the given seconds.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Host
{
    public const string FirstScene = "ApplicationScene";

    public static void RegisterScenes()
    {
        SceneManager.SceneTable[FirstScene] = () =>
        {
            // The splash logos start at zero scale; ApplicationScene finds them by name in Awake.
            new GameObject("Libiigame").transform.localScale = Vector3.zero;
            new GameObject("Libiigame_1").transform.localScale = Vector3.zero;
            new GameObject("ApplicationScene").AddComponent<ApplicationScene>();
        };
    }

    public static void Start()
    {
        RegisterScenes();
        SceneManager.LoadScene(FirstScene);
    }

    public static int Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 5f;
        Start();
        // One status line each second of frame time: the active scene and the splash logos.
        for (float t = 0; t < seconds; t += 1f)
        {
            EngineLoop.Run(Math.Min(1f, seconds - t));
            string line = "[host] " + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + " s, scene " + SceneManager.GetActiveScene().name;
            foreach (string logo in new[] { "Libiigame", "Libiigame_1" })
            {
                GameObject go = GameObject.Find(logo);
                if (go != null) line += ", " + logo + " scale " + go.transform.localScale;
            }
            Console.WriteLine(line);
        }
        return 0;
    }
}
