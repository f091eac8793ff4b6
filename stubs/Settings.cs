// The KART_* settings (environment variables) that every stand-in reads through.
using System;
using System.IO;

internal static class KartSettings
{
    // KART_DATA_DIR, default <system temp>/kart-data.
    public static string DataDir
    {
        get
        {
            string dir = Environment.GetEnvironmentVariable("KART_DATA_DIR");
            return string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "kart-data") : dir;
        }
    }

    // KART_ASSETS_DIR, default the `assets` folder found walking up from the program, then from the current directory.
    public static string AssetsDir
    {
        get
        {
            string dir = Environment.GetEnvironmentVariable("KART_ASSETS_DIR");
            if (!string.IsNullOrEmpty(dir)) return dir;
            return FindUp(AppContext.BaseDirectory) ?? FindUp(Directory.GetCurrentDirectory()) ?? Path.Combine(Directory.GetCurrentDirectory(), "assets");
        }
    }

    static string FindUp(string start)
    {
        for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
        {
            string candidate = Path.Combine(d.FullName, "assets");
            if (Directory.Exists(candidate)) return candidate;
        }
        return null;
    }

    // Applies KART_HOST_MAP ("host=ip:port;host2=ip:port") to a URI whose host is named there.
    public static Uri MapUri(Uri uri)
    {
        string map = Environment.GetEnvironmentVariable("KART_HOST_MAP");
        if (string.IsNullOrEmpty(map) || uri == null) return uri;
        foreach (string entry in map.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            int eq = entry.IndexOf('=');
            if (eq <= 0 || !string.Equals(entry.Substring(0, eq), uri.Host, StringComparison.OrdinalIgnoreCase)) continue;
            string target = entry.Substring(eq + 1);
            int colon = target.LastIndexOf(':');
            var b = new UriBuilder(uri) { Host = colon < 0 ? target : target.Substring(0, colon) };
            if (colon >= 0) b.Port = int.Parse(target.Substring(colon + 1));
            return b.Uri;
        }
        return uri;
    }
}
