// The start: runs the engine stand-in's frames, about 30 a second, from the boot object on.
// A line on standard input stands for a touch: NAME clicks the object of that name as NGUI
// does; NAME=text types the text into its UILabel or UIInput. Settings: UPDATE_SERVER_URL,
// the update server's address (this machine's update server stand-in by default).
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        LoadAsssets.UpdateServerAddress = Environment.GetEnvironmentVariable("UPDATE_SERVER_URL") ?? "http://127.0.0.1:40080/";
        var lines = new ConcurrentQueue<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Enqueue(line.Trim());
            }
        }) { IsBackground = true }.Start();

        Scenes.Boot();
        while (!Application.isQuitting)
        {
            while (lines.TryDequeue(out string line))
            {
                Touch(line);
            }
            EngineLoop.RunFrame();
            Thread.Sleep((int)(Time.FrameLength * 1000));
        }
    }

    /// <summary>Does what a line of input stands for.</summary>
    public static void Touch(string line)
    {
        int eq = line.IndexOf('=');
        GameObject go = GameObject.Find(eq < 0 ? line : line.Substring(0, eq));
        if (go == null)
        {
            Debug.Log("no object named " + line);
        }
        else if (eq < 0)
        {
            UICamera.Click(go);
        }
        else if (go.GetComponent<UIInput>() != null)
        {
            go.GetComponent<UIInput>().text = line.Substring(eq + 1);
        }
        else if (go.GetComponent<UILabel>() != null)
        {
            go.GetComponent<UILabel>().text = line.Substring(eq + 1);
        }
    }
}
