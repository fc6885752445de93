/*
 * Starts the host: sets the paths (from the first argument, or a "run" folder under the current
 * directory), builds the scene, and then runs EngineLoop on the main thread until a quit command
 * sets bQuit. A background thread reads console lines and hands each one to EngineLoop.post as a
 * call to execute.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: does the host's part of loading the login scene, then runs the frame loop and reads
/// typed commands: click NAME, show, focus false|true, quit.
/// </summary>
public class Program
{
    /// <summary>
    /// Shared by Main, which builds the scene, and by execute, which reads its roots.
    /// </summary>
    static LoginSceneBuilder scene = new LoginSceneBuilder();
    /// <summary>
    /// Read by the condition passed to EngineLoop.run; execute sets it on "quit".
    /// </summary>
    static bool bQuit = false;

    static void Main(string[] args)
    {
        LoginSceneBuilder.setPaths(args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "run"));
        scene.build();
        Thread reader = new Thread(() =>
        {
            string strLine;
            while ((strLine = Console.ReadLine()) != null)
            {
                // The split makes at most two parts, so "click UI Root" gives the command "click"
                // and the name "UI Root". An empty line gives one empty word, which execute
                // ignores.
                string[] words = strLine.Trim().Split(new char[] { ' ' }, 2);
                EngineLoop.post(() => execute(words[0], words.Length > 1 ? words[1] : string.Empty));
            }
        });
        // As a background thread, the reader does not keep the process alive once the loop ends.
        reader.IsBackground = true;
        reader.Start();
        EngineLoop.run(() => bQuit);
    }

    static void execute(string strCommand, string strArg)
    {
        if (strCommand == "click")
        {
            // GameObject.Find only finds active objects, so a button on an inactive popup reports
            // as not found.
            GameObject go = GameObject.Find(strArg);
            if (go == null)
            {
                Console.WriteLine("no active object named " + strArg);
                return;
            }
            go.SendMessage("OnClick");
        }
        else if (strCommand == "show")
        {
            foreach (string strLine in scene.show())
            {
                Console.WriteLine(strLine);
            }
        }
        else if (strCommand == "focus")
        {
            // Any argument other than exactly "true" means losing focus.
            bool bFocus = strArg == "true";
            // The message goes only to these roots' own components, not to their children.
            // "_Global" is looked up by name at the time of the command.
            GameObject[] roots = { GameObject.Find("_Global"), scene.goCamera, scene.goUIRoot, scene.goLoginScene };
            foreach (GameObject go in roots)
            {
                go.SendMessage("OnApplicationFocus", bFocus);
            }
        }
        else if (strCommand == "quit")
        {
            bQuit = true;
        }
        else if (strCommand != string.Empty)
        {
            Console.WriteLine("commands: click NAME, show, focus false|true, quit");
        }
    }
}
