using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>Runs the built game in its own process, with its own PERSISTENT_DATA_PATH, and types commands to it.</summary>
public sealed class Session : IDisposable
{
    public static readonly string Www = Path.Combine(FindRoot(), "stubs", "www");
    public const string Later = "{\"FirstTime\":\"1\"}";
    public const string TapAll = "tap HipTether HandTether LeftLegTether LeftFootTether RightLegTether RightFootTether";
    readonly Process process;
    readonly StringBuilder errors = new StringBuilder();
    public readonly string Data;

    /// <param name="prefs">Saved keys to start from, as the PlayerPrefs file holds them.</param>
    /// <param name="www">The folder that serves as the web; null for the stand-in server, "" for none.</param>
    public Session(string data = null, string prefs = null, string www = null)
    {
        Data = data ?? Directory.CreateTempSubdirectory("game").FullName;
        if (prefs != null) File.WriteAllText(Path.Combine(Data, "PlayerPrefs.json"), prefs);
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Game.dll"));
        start.Environment["PERSISTENT_DATA_PATH"] = Data;
        start.Environment.Remove("WWW_ROOT");
        if (www != "") start.Environment["WWW_ROOT"] = www ?? Www;
        process = Process.Start(start);
        process.ErrorDataReceived += (_, e) => { if (e.Data != null) lock (errors) errors.AppendLine(e.Data); };
        process.BeginErrorReadLine();
    }

    /// <summary>Types one command; returns what was printed up to the end of the screen that follows it.</summary>
    public string Send(string command)
    {
        process.StandardInput.WriteLine(command);
        var text = new StringBuilder();
        for (string line; (line = process.StandardOutput.ReadLine()) != null;)
        {
            text.AppendLine(line);
            if (line.StartsWith("  ride ")) break;
        }
        return text.ToString();
    }

    /// <summary>From the first launch's rider-change screen to the menu, then a new game.</summary>
    public string StartGame() => Send("wait 1") + Send("click Menu") + Send("wait 3") + Send("click Start");

    /// <summary>Keeps every tether charged until the screen shows what is looked for.</summary>
    public string TapUntil(Func<string, bool> done, string tap = TapAll, int most = 200)
    {
        var text = new StringBuilder();
        for (int i = 0; i < most && !done(text.ToString()); i++)
        {
            text.Append(Send(tap));
            text.Append(Send("wait 0.5"));
        }
        return text.ToString();
    }

    public static int Score(string screens) => int.Parse(Regex.Matches(screens, "Score \"(\\d+)\"").Last().Groups[1].Value);
    public static float Time(string screens) => float.Parse(Regex.Matches(screens, "screen at ([\\d.]+) s").Last().Groups[1].Value);

    /// <summary>Ends the game's input and waits for it; what it wrote to standard error.</summary>
    public string Close()
    {
        process.StandardInput.Close();
        process.WaitForExit();
        lock (errors) return errors.ToString();
    }

    public void Dispose()
    {
        if (!process.HasExited) Close();
    }

    static string FindRoot()
    {
        var dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Game.csproj"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }
}
