// Stand-in for the live-streaming service: its live list, room info and HLS playlists, made from
// the rooms in rooms.json. It answers by path, so requests for the service's hosts reach it through
// the proxy setting HTTP_PROXY=http://127.0.0.1:5280.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using System.Text.Json.Nodes;

namespace LiveService
{
    public class Program
    {
        public static void Main(string[] args)
        {
            Create(args).Run();
        }

        /// <summary>
        /// The service on 127.0.0.1:5280 unless --urls says otherwise.
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls("http://127.0.0.1:5280");
            }
            var app = builder.Build();
            var rooms = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "rooms.json"))).AsArray()
                .Select(room => room.AsObject()).ToList();

            app.MapGet("/live/list", (string gameId, string page, string count) =>
            {
                int p, c;
                if (!int.TryParse(page, out p) || !int.TryParse(count, out c) || p < 1 || c < 1)
                {
                    return Reply(1, "参数错误", null);
                }
                var live = rooms.Where(room => (string)room["status"] == "2" && (string.IsNullOrEmpty(gameId) || (string)room["gameId"] == gameId)).ToList();
                var list = new JsonArray(live.Skip((p - 1) * c).Take(c).Select(room => Summary(room)).ToArray());
                return Reply(0, "", new JsonObject { ["ctn"] = live.Count, ["rooms"] = list });
            });

            app.MapGet("/room/info", (string roomId) =>
            {
                var room = rooms.FirstOrDefault(r => (string)r["id"] == roomId);
                if (room == null)
                {
                    return Reply(1, "房间不存在", null);
                }
                var detail = Summary(room);
                var bitrates = room["stream"]["bitrates"].AsArray().Select(b => (int)b).ToList();
                detail["flashvars"] = new JsonObject
                {
                    ["VideoId"] = (string)room["videoId"],
                    ["RoomId"] = (string)room["id"],
                    ["Status"] = (string)room["status"],
                    ["VideoTitle"] = (string)room["title"],
                    ["VideoLevels"] = Base64(string.Join(",", bitrates)),
                    ["Cdns"] = Base64("hls.stream.example"),
                };
                return Reply(0, "", detail);
            });

            // {videoId}.m3u8 is the master playlist, {videoId}_{bitrate}.m3u8 a variant's segments.
            app.MapGet("/{folder}/{name}.m3u8", (string name) =>
            {
                foreach (var room in rooms)
                {
                    var videoId = (string)room["videoId"];
                    var bitrates = room["stream"]["bitrates"].AsArray().Select(b => (int)b).ToList();
                    var text = new StringBuilder("#EXTM3U\n");
                    if (name == videoId)
                    {
                        foreach (var bitrate in bitrates)
                        {
                            text.Append("#EXT-X-STREAM-INF:PROGRAM-ID=1,BANDWIDTH=" + bitrate + "\n" + videoId + "_" + bitrate + ".m3u8\n");
                        }
                        return Results.Text(text.ToString(), "application/vnd.apple.mpegurl");
                    }
                    var variant = bitrates.FirstOrDefault(b => name == videoId + "_" + b);
                    if (variant != 0)
                    {
                        text.Append("#EXT-X-TARGETDURATION:10\n#EXT-X-MEDIA-SEQUENCE:0\n");
                        for (int i = 0; i < (int)room["stream"]["segments"]; i++)
                        {
                            text.Append("#EXTINF:10.0,\n" + name + "_" + i + ".ts\n");
                        }
                        return Results.Text(text.ToString(), "application/vnd.apple.mpegurl");
                    }
                }
                return Results.NotFound();
            });
            return app;
        }

        /// <summary>
        /// The room as the data holds it, without its stream.
        /// </summary>
        private static JsonObject Summary(JsonObject room)
        {
            var copy = room.DeepClone().AsObject();
            copy.Remove("stream");
            return copy;
        }

        private static IResult Reply(int code, string message, JsonNode data)
        {
            var body = new JsonObject { ["code"] = code, ["message"] = message, ["data"] = data };
            var options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            return Results.Text(body.ToJsonString(options), "application/json; charset=utf-8");
        }

        private static string Base64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
