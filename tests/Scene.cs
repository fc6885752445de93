using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The one process-wide login scene, as the start builds it, with the game server stand-in on a
/// free port. Each test takes it with Scene.start(), which also brings back the server and the
/// connection that an earlier test may have stopped, and steps its frames.
/// </summary>
public static class Scene
{
    public static LoginSceneBuilder builder;
    public static string strRunPath;
    static Process server;
    static List<string> serverLog = new List<string>();

    public static void start()
    {
        if (builder != null)
        {
            startServer();
            if (!SocketClient.GetInstance().isConnect())
            {
                SocketClient.GetInstance().start();
                Assert.True(runUntil(() => SocketClient.GetInstance().isConnect()), "the socket connects again");
            }
            return;
        }
        strRunPath = Path.Combine(Path.GetTempPath(), "yz-tests-" + Process.GetCurrentProcess().Id);
        if (Directory.Exists(strRunPath))
        {
            Directory.Delete(strRunPath, true);
        }
        LoginSceneBuilder.setPaths(strRunPath);
        startServer();
        AppDomain.CurrentDomain.DomainUnload += (sender, e) =>
        {
            stopServer();
            Directory.Delete(strRunPath, true);
        };
        builder = new LoginSceneBuilder();
        builder.build();
        // Extraction ends in the Lua manager's start, then the login buttons show again.
        Assert.True(runUntil(() => (bool)field(YZLuaManager.getInstance(), "bInit") && find("btnGuest") != null, 20), "the files are extracted");
        // Then the common bundle loads (no sign of it but time), and the buttons show once more.
        runUntil(() => false, 0.5);
    }

    /// <summary>
    /// Starts the game server stand-in on a free port, and points the client at it.
    /// </summary>
    public static void startServer()
    {
        if (server != null && !server.HasExited)
        {
            return;
        }
        string strExe = Path.Combine(Application.dataPath, "stubs/GameServer/bin/Debug/GameServer.exe");
        server = Process.Start(new ProcessStartInfo("mono", "\"" + strExe + "\" --port 0") { UseShellExecute = false, RedirectStandardOutput = true });
        string strListening = server.StandardOutput.ReadLine();
        int nPort = int.Parse(strListening.Substring(strListening.LastIndexOf(':') + 1));
        typeof(Constant).GetField("SERVER_PORT", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, nPort);
        Process running = server;
        new Thread(() =>
        {
            string strLine;
            while ((strLine = running.StandardOutput.ReadLine()) != null)
            {
                lock (serverLog)
                {
                    serverLog.Add(strLine);
                }
            }
        }) { IsBackground = true }.Start();
    }

    /// <summary>
    /// Whether the server stand-in has logged a line with this text ("cmd ID request -> reply").
    /// </summary>
    public static bool serverGot(string strText)
    {
        lock (serverLog)
        {
            return serverLog.Exists(strLine => strLine.Contains(strText));
        }
    }

    public static void stopServer()
    {
        if (server != null && !server.HasExited)
        {
            server.Kill();
            server.WaitForExit();
        }
    }

    /// <summary>
    /// Steps frames of 1/30 s until cond holds or fSeconds of real time have passed.
    /// </summary>
    public static bool runUntil(Func<bool> cond, double fSeconds = 10)
    {
        DateTime end = DateTime.Now.AddSeconds(fSeconds);
        while (!cond() && DateTime.Now < end)
        {
            EngineLoop.step(1f / 30);
            Thread.Sleep(2);
        }
        return cond();
    }

    /// <summary>
    /// Steps frames for fSeconds of game time.
    /// </summary>
    public static void run(float fSeconds)
    {
        for (float fTime = 0; fTime < fSeconds; fTime += 1f / 30)
        {
            EngineLoop.step(1f / 30);
        }
    }

    public static GameObject find(string strName)
    {
        return GameObject.Find(strName);
    }

    public static void click(string strName)
    {
        GameObject go = find(strName);
        Assert.True(go != null, strName + " is shown");
        go.SendMessage("OnClick");
    }

    /// <summary>
    /// The open popup made from the named prefab, or null.
    /// </summary>
    public static GameObject popup(string strPrefab)
    {
        return find(strPrefab + "(Clone)");
    }

    public static string text(string strPath)
    {
        GameObject go = find(strPath);
        return go == null ? null : go.GetComponent<UILabel>().text;
    }

    public static object field(object target, string strName)
    {
        Type type = target is Type ? (Type)target : target.GetType();
        BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        while (type.GetField(strName, flags) == null)
        {
            type = type.BaseType;
        }
        return type.GetField(strName, flags).GetValue(target is Type ? null : target);
    }

    public static object call(object target, string strMethod, params object[] args)
    {
        Type type = target is Type ? (Type)target : target.GetType();
        BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        return type.GetMethod(strMethod, flags).Invoke(target is Type ? null : target, args);
    }
}
