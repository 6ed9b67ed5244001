// Stands in for the dictation web service that [xfyy] url/appid/appkey/appsecret name, an outside server not had here: a WebSocket server on 127.0.0.1 that checks the signed URL and the audio frames it is sent, and answers with the words the device says were spoken when the audio holds sound.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace Speech
{
    public class DictationServer
    {
        private static readonly List<string> spoken = new List<string>();
        private readonly TcpListener listener;
        private readonly string appKey, appSecret;

        /// <summary>Listens on 127.0.0.1 at the port (0: a free one) for URLs signed with the app key and secret.</summary>
        public DictationServer(int port, string appKey, string appSecret)
        {
            (this.appKey, this.appSecret) = (appKey, appSecret);
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            _ = Serve();
        }

        public string Url => $"ws://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/v2/iat";

        /// <summary>The app id and the audio of the last request.</summary>
        public string AppId { get; private set; }
        public byte[] Audio { get; private set; }

        /// <summary>Stub-only: the device tells the service the words a person speaks into the microphone now.</summary>
        public static void Spoken(string words)
        {
            lock (spoken)
            {
                spoken.Clear();
                spoken.Add(words);
            }
        }

        private async Task Serve()
        {
            while (true)
                _ = Exchange(await listener.AcceptTcpClientAsync());
        }

        /// <summary>
        /// The WebSocket handshake of a signed URL, then JSON frames of audio up to the one with status 2, then one answer:
        /// the words spoken since the last request when the audio holds sound, none for silence.
        /// </summary>
        private async Task Exchange(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                var target = (await reader.ReadLineAsync()).Split(' ')[1];
                string key = null;
                for (string line; (line = await reader.ReadLineAsync()) != "";)
                    if (line.StartsWith("Sec-WebSocket-Key:", StringComparison.OrdinalIgnoreCase))
                        key = line.Substring(18).Trim();
                if (!Signed(new Uri("ws://127.0.0.1" + target)))
                {
                    await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 401 Unauthorized\r\nContent-Length: 0\r\n\r\n"));
                    return;
                }
                var accept = Convert.ToBase64String(SHA1.HashData(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
                await stream.WriteAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: {accept}\r\n\r\n"));
                using var socket = WebSocket.CreateFromStream(stream, new WebSocketCreationOptions { IsServer = true });
                var audio = new MemoryStream();
                string appId = null;
                for (var first = true; ; first = false)
                {
                    var frame = JsonNode.Parse(await Receive(socket));
                    var data = frame["data"];
                    if (first && (frame["common"]?["app_id"] == null || frame["business"] == null) || data?["status"] == null
                        || (string)data["format"] != "audio/L16;rate=16000" || (string)data["encoding"] != "raw" || data["audio"] == null)
                    {
                        await Send(socket, new JsonObject { ["code"] = 400, ["message"] = "invalid frame" });
                        return;
                    }
                    appId ??= (string)frame["common"]["app_id"];
                    audio.Write(Convert.FromBase64String((string)data["audio"]));
                    if ((int)data["status"] == 2)
                        break;
                }
                (AppId, Audio) = (appId, audio.ToArray());
                string[] words;
                lock (spoken)
                {
                    words = Audio.Any(b => b != 0) ? spoken.ToArray() : new string[0];
                    spoken.Clear();
                }
                var ws = new JsonArray(words.Select(w => (JsonNode)new JsonObject { ["cw"] = new JsonArray(new JsonObject { ["w"] = w }) }).ToArray());
                await Send(socket, new JsonObject { ["code"] = 0, ["message"] = "success", ["data"] = new JsonObject { ["status"] = 2, ["result"] = new JsonObject { ["ws"] = ws } } });
                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
            }
        }

        /// <summary>Whether the authorization parameter is the host, date and request line signed with the secret under the key.</summary>
        private bool Signed(Uri uri)
        {
            var query = HttpUtility.ParseQueryString(uri.Query);
            var origin = $"host: {query["host"]}\ndate: {query["date"]}\nGET {uri.AbsolutePath} HTTP/1.1";
            var signature = Convert.ToBase64String(HMACSHA256.HashData(Encoding.UTF8.GetBytes(appSecret), Encoding.UTF8.GetBytes(origin)));
            var expected = $"api_key=\"{appKey}\", algorithm=\"hmac-sha256\", headers=\"host date request-line\", signature=\"{signature}\"";
            return query["authorization"] == Convert.ToBase64String(Encoding.UTF8.GetBytes(expected));
        }

        private static async Task<string> Receive(WebSocket socket)
        {
            var message = new MemoryStream();
            var buffer = new byte[8192];
            WebSocketReceiveResult received;
            do
            {
                received = await socket.ReceiveAsync(buffer, CancellationToken.None);
                message.Write(buffer, 0, received.Count);
            } while (!received.EndOfMessage);
            return Encoding.UTF8.GetString(message.ToArray());
        }

        private static Task Send(WebSocket socket, JsonObject answer) =>
            socket.SendAsync(Encoding.UTF8.GetBytes(answer.ToJsonString()), WebSocketMessageType.Text, true, CancellationToken.None);
    }
}
