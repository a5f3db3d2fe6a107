/*
 * Runs the built example host as a child dotnet process for each Play call. Environment variables
 * point it at this Player's temporary save folder, a connection-check address and optional
 * database and remote-config files. The commands go in on standard input, and everything printed
 * comes back as a string. Fields, Saved and File must be set before Play, since they are passed at
 * start. OnlinePage serves fixed HTML on a free loopback port and points ConnectionCheck at it.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// Starts the example host as the README does, in a fresh saved-data folder, types the commands
/// and returns all that it printed.
/// </summary>
sealed class Player
{
    /// <summary>
    /// One folder per Player, reused by every Play, so saves carry over between runs.
    /// </summary>
    public readonly string Data = Directory.CreateTempSubdirectory("maze").FullName;
    public string ConnectionCheck = "http://127.0.0.1:1/";
    public string Database = "";
    public string RemoteConfig = "";

    /// <summary>A saved game, as PlayerPrefs keeps it.</summary>
    public Player Saved(string prefsJson)
    {
        System.IO.File.WriteAllText(Path.Combine(Data, "prefs.json"), prefsJson);
        return this;
    }

    public string File(string name, string text)
    {
        string path = Path.Combine(Data, name);
        System.IO.File.WriteAllText(path, text);
        return path;
    }

    public string Play(params string[] commands)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            Environment =
            {
                ["MAZE_DATA_DIR"] = Data,
                ["MAZE_CONNECTION_CHECK_URL"] = ConnectionCheck,
                ["MAZE_DATABASE_FILE"] = Database,
                ["MAZE_REMOTE_CONFIG_FILE"] = RemoteConfig
            }
        };
        using Process host = Process.Start(start);
        // Reading starts before any command is written, so the host's output cannot fill the pipe
        // and stall the run.
        Task<string> output = host.StandardOutput.ReadToEndAsync();
        host.StandardInput.Write(string.Join("\n", commands) + "\n");
        // Closing input marks the end of the commands.
        host.StandardInput.Close();
        Assert.True(host.WaitForExit(120000), "the host did not end");
        return output.Result;
    }

    /// <summary>A page on this machine; by default it answers as the connection check expects.</summary>
    public static HttpListener OnlinePage(Player player, string html = "<html itemscope itemtype=\"http://schema.org/WebPage\" lang=\"en\"><head></head></html>")
    {
        // Binding port 0 lets the system pick a free port, which is released for the HttpListener
        // to take.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        HttpListener page = new HttpListener();
        page.Prefixes.Add("http://127.0.0.1:" + port + "/");
        page.Start();
        Task.Run(async () =>
        {
            while (page.IsListening)
            {
                HttpListenerContext call = await page.GetContextAsync();
                byte[] body = Encoding.UTF8.GetBytes(html);
                await call.Response.OutputStream.WriteAsync(body);
                call.Response.Close();
            }
        });
        player.ConnectionCheck = "http://127.0.0.1:" + port + "/";
        return page;
    }
}
