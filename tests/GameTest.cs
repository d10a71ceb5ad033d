using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is a new install: its own data folder, fresh engine and game state, and the host's scenes
/// started from the splash. Restart() is a later start of the same install.
/// </summary>
public abstract class GameTest : IDisposable
{
    private static readonly Dictionary<FieldInfo, object> startingValues = typeof(CloudVariables)
        .GetFields(BindingFlags.Public | BindingFlags.Static).ToDictionary(f => f, f => Copy(f.GetValue(null)));

    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "idle-factory-test-" + Guid.NewGuid().ToString("N"));
    private StringWriter output;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable(Application.DataDirSetting, DataDir);
        Environment.SetEnvironmentVariable(Application.WwwBaseSetting, null);
        Restart();
    }

    private static object Copy(object value)
    {
        return value is Array array ? array.Clone() : value;
    }

    /// <summary>A new start of the game on the same data folder, as a new process would be.</summary>
    protected void Restart()
    {
        foreach (KeyValuePair<FieldInfo, object> pair in startingValues) pair.Key.SetValue(null, Copy(pair.Value));
        Engine.Output = output = new StringWriter();
        Program.Start();
        UnityEngine.Random.InitState(1);
    }

    /// <summary>Runs host commands and returns what they printed.</summary>
    protected string Run(params string[] commands)
    {
        output.GetStringBuilder().Clear();
        foreach (string command in commands) Program.Execute(command);
        return output.ToString();
    }

    /// <summary>Through splash, consent and loading into the gameplay scene.</summary>
    protected void EnterGame()
    {
        Run("wait 3.5", "call InitialLoadingManager.GUI_AcceptTOS", "press Btn_Continue", "wait 2");
        Assert.Equal("02_Gameplay", Engine.ActiveScene);
    }

    private HttpListener server;

    /// <summary>Gives the game a connection: a local HTTP server that answers every GET.</summary>
    protected void Connect()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        Task.Run(async () =>
        {
            while (server.IsListening)
            {
                HttpListenerContext context = await server.GetContextAsync();
                byte[] body = Encoding.UTF8.GetBytes("ok");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        });
        Environment.SetEnvironmentVariable(Application.WwwBaseSetting, "http://127.0.0.1:" + port);
    }

    public void Dispose()
    {
        server?.Close();
        Engine.Reset();
        Environment.SetEnvironmentVariable(Application.WwwBaseSetting, null);
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
