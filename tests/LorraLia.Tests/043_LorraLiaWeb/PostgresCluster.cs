using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace LorraLia.Tests.LorraLiaWeb;

/// <summary>
/// A PostgreSQL cluster of the tests' own: initdb in a temporary folder, started on a free loopback port
/// (as nobody when the tests run as root, which postgres refuses), stopped and deleted at the end. Each
/// database made through it holds the web program's Schema.sql.
/// </summary>
public sealed class PostgresCluster : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("lorralia-pg-").FullName;
    private readonly bool asNobody = Environment.UserName == "root";
    private readonly int port;

    public PostgresCluster()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        if (asNobody)
        {
            Run("chown", "nobody", folder);
        }

        Run(FindTool("initdb"), "-D", Path.Combine(folder, "data"), "-A", "trust", "-U", "postgres", "--no-sync");
        Run(FindTool("pg_ctl"), "-D", Path.Combine(folder, "data"), "-l", Path.Combine(folder, "log"), "-w", "start",
            "-o", $"-p {port} -k {folder} -c listen_addresses=127.0.0.1");
    }

    /// <summary>
    /// A folder deleted with the cluster.
    /// </summary>
    public string CreateFolder() => Directory.CreateDirectory(Path.Combine(folder, Guid.NewGuid().ToString("N"))).FullName;

    /// <summary>
    /// A new empty database with the schema applied; its connection string.
    /// </summary>
    public string CreateDatabase()
    {
        var name = "lorralia_" + Guid.NewGuid().ToString("N");
        using var connection = new Npgsql.NpgsqlConnection(ConnectionString("postgres"));
        connection.Open();
        using (var create = new Npgsql.NpgsqlCommand($"CREATE DATABASE {name}", connection))
        {
            create.ExecuteNonQuery();
        }

        using var database = new Npgsql.NpgsqlConnection(ConnectionString(name));
        database.Open();
        using var schema = new Npgsql.NpgsqlCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql")), database);
        schema.ExecuteNonQuery();
        return ConnectionString(name);
    }

    public void Dispose()
    {
        Run(FindTool("pg_ctl"), "-D", Path.Combine(folder, "data"), "-m", "immediate", "-w", "stop");
        Directory.Delete(folder, recursive: true);
    }

    private string ConnectionString(string database) => $"Host=127.0.0.1;Port={port};Username=postgres;Database={database};Pooling=false";

    private static string FindTool(string name)
    {
        var paths = (Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator)
            .Concat(Directory.Exists("/usr/lib/postgresql") ? Directory.GetDirectories("/usr/lib/postgresql").OrderDescending().Select(x => Path.Combine(x, "bin")) : []);
        return paths.Select(x => Path.Combine(x, name)).FirstOrDefault(File.Exists)
               ?? throw new FileNotFoundException($"{name} not found: install PostgreSQL (Debian: apt-get install postgresql)");
    }

    private void Run(string fileName, params string[] arguments)
    {
        var startInfo = new ProcessStartInfo(asNobody && fileName != "chown" ? "runuser" : fileName) { RedirectStandardOutput = true, RedirectStandardError = true };
        if (asNobody && fileName != "chown")
        {
            foreach (var x in new[] { "-u", "nobody", "--", fileName })
            {
                startInfo.ArgumentList.Add(x);
            }
        }

        foreach (var argument in arguments)
        {
            startInfo.ArgumentList.Add(argument);
        }

        using var process = Process.Start(startInfo)!;
        var error = process.StandardError.ReadToEndAsync();
        process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        if (process.ExitCode != 0)
        {
            throw new InvalidOperationException($"{fileName} {string.Join(' ', arguments)} exited with {process.ExitCode}: {error.Result}");
        }
    }
}
