/*
 * Runs the built example host as a child dotnet process, with a prefs file path as its argument
 * and a script fed on standard input, then checks the printed transcript. The test runs the host a
 * second time on the same prefs file to see that the progress saved by the first run is read back.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// The example host run as a user runs it: example/play.txt piped in, then a restart on the same prefs file.
public class ExampleHostTests
{
    // tests/bin/<configuration>/<framework>/ -> example/bin/<configuration>/<framework>/
    static readonly DirectoryInfo bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/', '\\'));
    /// <summary>
    /// The trailing separator is trimmed from the base directory above, so each Parent climbs one
    /// real folder. Four steps up from the framework folder reach the repository root.
    /// </summary>
    static readonly string root = bin.Parent.Parent.Parent.Parent.FullName;

    static string Run(string prefs, string script)
    {
        var host = Path.Combine(root, "example", "bin", bin.Parent.Name, bin.Name, "Example.dll");
        Assert.True(File.Exists(host), "build example/ first: " + host);
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
        start.ArgumentList.Add(host);
        start.ArgumentList.Add(prefs);
        using var process = Process.Start(start);
        process.StandardInput.Write(script);
        // Closing input marks the end of the script for the host. Reading all output before
        // WaitForExit keeps a full output pipe from blocking the child.
        process.StandardInput.Close();
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    [Fact]
    public void TheFirstLevelIsPlayedToTheSecondAndTheProgressIsKept()
    {
        var prefs = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        var output = Run(prefs, File.ReadAllText(Path.Combine(root, "example", "play.txt")));

        Assert.Contains("Selected MiniIni", output);
        Assert.Contains("  Ini (420,108) CharacterActivatingSwitch", output);
        Assert.Contains("  Porta DoorControler State 1", output);
        Assert.Contains("  Doce CandyController State 1", output);
        Assert.Contains("Analytics Finish Level:001:labFase01 100", output);
        Assert.Contains("> ui BotaoContinue\nLevel labFase02", output.Replace("\r", ""));

        // The second run reads the prefs file written by the first, so the levels it shows carry
        // the first run's scores.
        output = Run(prefs, "show\n");
        Assert.Contains("  labFase01 open, best score 100", output);
        Assert.Contains("  labFase02 open, best score 0", output);
        File.Delete(prefs);
    }
}
