// A plain stand-in for the game's level server, not the real one: it keeps levels in memory only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Threading;

// One custom level, with the fields (in this order) that the game's JsonUtility writes and reads.
public class Level
{
    public string levelId, levelName, deviceId;
    public long createdTimestamp;
    public string groundConfigs, moveableConfigs;
}

public static class Program
{
    static readonly List<Level> Levels = new List<Level>();
    static readonly object Gate = new object();
    static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static int Main(string[] args)
    {
        int port;
        if (args.Length != 1 || !int.TryParse(args[0], out port) || port < 1 || port > 65535)
        {
            Console.Error.WriteLine("usage: LevelServer PORT   (1-65535)");
            return 2;
        }
        string prefix = "http://127.0.0.1:" + port;
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(prefix + "/");
        try { listener.Start(); }
        catch (HttpListenerException e)
        {
            Console.Error.WriteLine("Cannot listen on " + prefix + ": " + e.Message);
            return 1;
        }
        Console.WriteLine("Level server listening on " + prefix);
        Console.Out.Flush();
        while (true)
        {
            HttpListenerContext ctx = listener.GetContext();
            ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
        }
    }

    static void Handle(HttpListenerContext ctx)
    {
        try
        {
            HttpListenerRequest req = ctx.Request;
            bool isLevelPath = req.Url.AbsolutePath == "/api/level";
            if (isLevelPath && req.HttpMethod == "GET")
            {
                string json;
                lock (Gate) json = JsonSerializer.Serialize(new { levels = Levels }, Options);
                Reply(ctx, 200, "application/json; charset=utf-8", json);
            }
            else if (isLevelPath && req.HttpMethod == "POST")
            {
                MemoryStream body = new MemoryStream();
                req.InputStream.CopyTo(body);
                Reply(ctx, 200, "text/plain; charset=utf-8", Save(body.ToArray()));
            }
            else if (req.HttpMethod == "DELETE" && req.Url.AbsolutePath.StartsWith("/api/level/"))
                Reply(ctx, 200, "text/plain; charset=utf-8", Delete(Uri.UnescapeDataString(req.Url.AbsolutePath.Substring("/api/level/".Length))));
            else Reply(ctx, 404, "text/plain; charset=utf-8", "Not Found");
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("request failed: " + e.Message);
            try { ctx.Response.Abort(); } catch (Exception) { }
        }
    }

    // Returns the level's id, or "Failed" when the body is not a JSON object that can be read.
    static string Save(byte[] body)
    {
        Level level = new Level();
        try
        {
            using JsonDocument doc = JsonDocument.Parse(body);
            JsonElement obj = doc.RootElement, ts;
            if (obj.ValueKind != JsonValueKind.Object) return "Failed";
            level.levelId = Text(obj, "levelId");
            level.levelName = Text(obj, "levelName");
            level.deviceId = Text(obj, "deviceId");
            level.groundConfigs = Text(obj, "groundConfigs");
            level.moveableConfigs = Text(obj, "moveableConfigs");
            // Anything that is not a whole number that fits a long counts as missing.
            if (obj.TryGetProperty("createdTimestamp", out ts) && ts.ValueKind == JsonValueKind.Number)
                ts.TryGetInt64(out level.createdTimestamp);
        }
        // Unparseable text, and strings System.Text.Json cannot decode (e.g. a lone \ud800).
        catch (Exception) { return "Failed"; }
        if (level.levelId == "") level.levelId = Guid.NewGuid().ToString();
        if (level.createdTimestamp == 0) level.createdTimestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        lock (Gate)
        {
            int index = Levels.FindIndex(l => l.levelId == level.levelId);
            if (index >= 0) Levels[index] = level;
            else Levels.Add(level);
        }
        return level.levelId;
    }

    // Removes the level with this id and answers its id, or "Failed" when no level has it.
    static string Delete(string levelId)
    {
        lock (Gate) return Levels.RemoveAll(l => l.levelId == levelId) > 0 ? levelId : "Failed";
    }

    // A string field as given; missing or null becomes "", any other JSON value is kept as its JSON text.
    static string Text(JsonElement obj, string name)
    {
        JsonElement e;
        if (!obj.TryGetProperty(name, out e) || e.ValueKind == JsonValueKind.Null) return "";
        return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
    }

    static void Reply(HttpListenerContext ctx, int status, string contentType, string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = contentType;
        ctx.Response.ContentLength64 = bytes.Length;
        if (ctx.Request.HttpMethod != "HEAD") ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        ctx.Response.Close();
    }
}
