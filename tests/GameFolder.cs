using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace UnitValidator.Tests;

// A copy of tests/game in a temporary folder, where a program is started under mono as a user starts it.
sealed class GameFolder : IDisposable
{
    public string Root { get; } = Path.Combine(Path.GetTempPath(), "unitvalidator-" + Guid.NewGuid().ToString("N"));

    public int ExitCode { get; private set; }

    public GameFolder()
    {
        string source = Path.Combine(AppContext.BaseDirectory, "game");
        foreach (string path in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(Root, Path.GetRelativePath(source, path));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(path, target);
        }
    }

    public void Write(string path, string text) => File.WriteAllText(Path.Combine(Root, path), text);

    // Runs the built exe with TERM=dumb, as the README starts it, answers its prompts and returns what it printed.
    public string Run(string exe, string answers)
    {
        var start = new ProcessStartInfo("mono", Path.Combine(AppContext.BaseDirectory, exe))
        {
            WorkingDirectory = Root,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        start.Environment["TERM"] = "dumb";
        using Process process = Process.Start(start)!;
        process.StandardInput.Write(answers);
        process.StandardInput.Close();
        var output = process.StandardOutput.ReadToEndAsync();
        if (!process.WaitForExit(30000))
        {
            process.Kill(true);
            throw new TimeoutException(exe + " did not end");
        }
        ExitCode = process.ExitCode;
        return output.Result;
    }

    public bool Exists(string log) => File.Exists(Path.Combine(Root, log));

    // The log's lines after its dated header of five lines.
    public string[] Log(string log) => File.ReadAllLines(Path.Combine(Root, log)).Skip(5).ToArray();

    public void Dispose() => Directory.Delete(Root, true);
}
