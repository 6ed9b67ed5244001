/*
 * Relays text and key presses between devices over UDP on port 53100. Init binds a socket on all
 * interfaces and starts an asynchronous receive. EndReceive accepts a datagram only while
 * ConfigManager.Current.CrossInput is on and the sender is listed in CrossInputIps; it
 * decompresses and MemoryPack-deserializes the datagram, applies it to the stored InputService,
 * and re-arms the receive in its finally block. BroadcastMsg serializes and compresses a message
 * and sends it to each configured address on the same port, and Close ends the receive loop.
 */
#nullable enable
using System.Net;
using System.Net.Sockets;
using MemoryPack;
using VelmeRix.Maui;

namespace VelmeRix;

[MemoryPackable]
public partial class CrossInputMessage
{
    public CrossInputCommand Command { get; set; }
    public string InputContent { get; set; } = string.Empty;
    public KeyType KeyCode { get; set; }
    
    public int DeleteLen {get;set;}

    /// <summary>
    /// Builds a log line with Chinese labels for committed text, a sent key, or a correction with
    /// its delete length and text; any other command falls back to object.ToString.
    /// </summary>
    public override string ToString()
    {
        if (Command == CrossInputCommand.InputText)
        {
            return "上屏文字:" + InputContent;
        }else  if (Command == CrossInputCommand.KeyEvent)
        {
            return $"发送按键:{KeyCode}";
        } else if (Command == CrossInputCommand.FixInputText)
        {
            return $"纠错上屏:删除长度-{DeleteLen},上屏:{InputContent}";
        }
        return base.ToString();
    }
}

internal class CrossInputTools
{
    private static int _port = 53100;
    private static UdpClient? _client;
    private static InputService? _service = null;

    public static void Init()
    {
        try
        {
            // If binding fails, for example because the port is taken, the exception is swallowed
            // and _client stays null, so nothing is received or sent.
            _client = new UdpClient(new IPEndPoint(IPAddress.Any, _port));
            _client.BeginReceive(EndReceive, null);
            ConfigManager.Logger?.Log($"开启跨屏监听:{_port}");
        }
        catch (Exception e)
        {
            // ignored
        }
    }

    /// <summary>
    /// BroadcastMsg sends nothing while _service is null, so only this overload enables sending.
    /// </summary>
    public static void Init(InputService inputService)
    {
        Init();
        _service = inputService;
    }


    private static void EndReceive(IAsyncResult ar)
    {
        try
        {
            IPEndPoint? iPEndPoint = null;
            // EndReceive fills iPEndPoint with the sender's address, which IsKnownPeer then
            // checks.
            var data = _client?.EndReceive(ar, ref iPEndPoint);
            if(data==null)return;
            // Datagrams that arrive while cross input is off, or from an unlisted address, are
            // dropped, but the finally block still re-arms the receive.
            if (!ConfigManager.Current.CrossInput) return;
            if (!IsKnownPeer(iPEndPoint)) return;
            var result = MemoryPackSerializer.Deserialize<CrossInputMessage>(data.DeCompress());
            ConfigManager.Logger?.Log($"接收到消息:{result}");
            switch (result?.Command)
            {
                case CrossInputCommand.InputText:
                    _service.PushString(result.InputContent);
                    break;
                case CrossInputCommand.FixInputText:
                    // A correction deletes DeleteLen characters before the cursor and none after
                    // it, then pushes the replacement text.
                    _service.CurrentInputConnection?.DeleteSurroundingText(result.DeleteLen,0);
                    _service.PushString(result.InputContent);
                    break;
                case CrossInputCommand.KeyEvent:
                    // Only Enter and Backspace act; any other key code is ignored.
                    if (result.KeyCode == KeyType.Enter)
                        _service.DealCommit();
                    else if (result.KeyCode == KeyType.Backspace)
                        _service.DealBack();

                    break;
            }
        }
        catch (Exception e)
        {
            // ignored
        }
        finally
        {
            try
            {
                // Re-arming here keeps the loop alive after dropped or malformed datagrams; once
                // Close has cleared _client this does nothing and the loop ends.
                _client?.BeginReceive(EndReceive, null);
            }
            catch (Exception e)
            {
                // ignored
            }
        }
    }

    private static bool IsKnownPeer(IPEndPoint? endPoint)
    {
        if (endPoint == null) return false;
        // A sender seen as an IPv4-mapped IPv6 address is converted back so it can equal a
        // configured IPv4 string; entries that don't parse are skipped.
        var address = endPoint.Address.IsIPv4MappedToIPv6 ? endPoint.Address.MapToIPv4() : endPoint.Address;
        foreach (var ip in ConfigManager.Current.CrossInputIps)
        {
            if (IPAddress.TryParse(ip, out var peer) && peer.Equals(address))
                return true;
        }
        return false;
    }

    public static void BroadcastMsg(CrossInputMessage msg)
    {
        if (!ConfigManager.Current.CrossInput)  return;
        try
        {
            if(_service==null)return;
            if(!_service.CrossInputMode)return;
            // The payload is built once and reused for every address.
            var data = msg.Serialize().Compress();
            foreach (var ip in ConfigManager.Current.CrossInputIps)
            {
                if (_client != null)
                {
                    try
                    {
                        ConfigManager.Logger?.Log($"跨屏输入,向{ip}->发送:{msg}");
                        // A malformed address makes IPAddress.Parse throw inside the inner try, so
                        // the remaining addresses are still sent to.
                        _client?.Send(data, new IPEndPoint(IPAddress.Parse(ip), _port));
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
        }
        catch (Exception e)
        {
            // ignored
        }
    }


    /// <summary>
    /// Clearing the field stops both sending and the receive loop; calling Init again binds a new
    /// socket.
    /// </summary>
    public static void Close()
    {
        _client?.Close();
        _client = null;
    }
}
