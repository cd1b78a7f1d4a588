using System.Diagnostics;
using System.IO;

namespace VelsaVel.Tests;

/// <summary>
/// Starts a net10 stand-in from stubs/, built beside this test assembly's configuration, as
/// <c>dotnet NAME.dll ARGUMENTS --data FILE</c> on a free 127.0.0.1 port, waits until it listens,
/// and stops it and deletes its data file on Dispose.
/// </summary>
public abstract class StandInServer : IDisposable
{
    private readonly Process _process;
    private readonly string _dataFile = Path.GetTempFileName();

    /// <param name="name">The stand-in's folder under stubs/ and its assembly's name.</param>
    /// <param name="arguments">Its arguments, asking for port 0: the port taken is read from its "Now listening on:" line.</param>
    /// <param name="data">The text of its data file.</param>
    protected StandInServer(string name, string arguments, string data)
    {
        File.WriteAllText(_dataFile, data);
        string dll = Path.Combine(RepositoryRoot, "stubs", name, "bin", new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent!.Name, "net10.0", name + ".dll");
        _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" {arguments} --data \"{_dataFile}\"")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
        })!;

        const string listening = "Now listening on: ";
        var readUri = Task.Run(() =>
        {
            for (string? line; (line = _process.StandardOutput.ReadLine()) != null;)
                if (line.Contains(listening))
                    return line.Substring(line.IndexOf(listening) + listening.Length).Trim() + "/";
            throw new InvalidOperationException($"The {name} stand-in stopped without listening.");
        });
        if (!readUri.Wait(TimeSpan.FromSeconds(30)))
        {
            Dispose();
            throw new TimeoutException($"The {name} stand-in did not start.");
        }

        // Keep reading, so the stand-in never blocks on a full output pipe.
        Task.Run(() => _process.StandardOutput.ReadToEnd());
        BaseUri = readUri.Result;
    }

    /// <summary>The repository's root, above tests/VelsaVel.Tests/bin/CONFIGURATION/TARGET/.</summary>
    protected static string RepositoryRoot => Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", ".."));

    /// <summary>The stand-in's address, as <c>http://127.0.0.1:PORT/</c>.</summary>
    public string BaseUri { get; }

    public void Dispose()
    {
        _process.Kill();
        _process.Dispose();
        File.Delete(_dataFile);
    }
}
