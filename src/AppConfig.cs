/*
 * Builds the configuration once per instance. AddJsonFile without the optional flag makes the file
 * required, so construction fails when it is absent, and GetConnectionString throws on an unknown
 * name.
 */
using Microsoft.Extensions.Configuration;

namespace CytaVo;

/// <summary>
/// Reads appsettings.json from the program's own folder.
/// </summary>
public class AppConfig
{
    private readonly IConfiguration _configuration = new ConfigurationBuilder()
        .SetBasePath(AppContext.BaseDirectory)
        .AddJsonFile("appsettings.json")
        .Build();

    public string GetConnectionString(string name)
    {
        return _configuration.GetConnectionString(name)
            ?? throw new InvalidOperationException($"appsettings.json has no connection string '{name}'.");
    }
}
