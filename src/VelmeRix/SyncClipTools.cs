/*
 * Syncs clipboard text across the local network over UDP port 53000. Init binds a listener and
 * starts an asynchronous receive loop. Each packet is a compressed, MemoryPack-serialized
 * ClipMessage, and its text goes to the callback when ToUser matches the configured ClipSyncId.
 * BroadcastMsg sends the same kind of packet from the listening socket to other hosts that share
 * the first three address bytes of each active IPv4 interface. Both paths share the last received
 * text so that it is not sent back out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using MemoryPack;

namespace VelmeRix;

public class SyncClipTools
{
	private static int _port = 53000;
	private static UdpClient _client;
	private static Action<string> _callback;
	private static string _receiveText;

	public static void Init(Action<string> callback)
	{
		try {
			ConfigManager.Logger?.Log($"开启剪贴板同步监听:{_port}");
			_client = new UdpClient(new IPEndPoint(IPAddress.Any, _port));
			_client.BeginReceive(EndReceive, null);
		}
		catch (Exception ex) {
			ConfigManager.Logger?.Log($"剪贴板同步监听失败:{_port}", ex);
		}

		// The callback is stored even when binding fails, but then no receive loop runs.
		_callback = callback;
	}

	private static void EndReceive(IAsyncResult ar)
	{
		try {
			IPEndPoint point = null;
			if (_client == null) {
				return;
			}

			var data = _client?.EndReceive(ar, ref point);

			// 将 byte[] 反序列化为对象
			var deMessage = MemoryPackSerializer.Deserialize<ClipMessage>(data.DeCompress());
			if (deMessage.ToUser == ConfigManager.Current.ClipSyncId) {
				_receiveText = deMessage.Message;
				ConfigManager.Logger?.Log($"剪贴板同步,接收到{point?.Address}:{_receiveText?.Length ?? 0}");
				_callback?.Invoke(_receiveText);
			}
		}
		catch (Exception) {
		}
		finally {
			try {
				// Re-arming in finally keeps the loop alive after a bad or foreign packet, and the
				// loop stops once Close has nulled the client.
				_client?.BeginReceive(EndReceive, null);
			}
			catch (Exception) {
			}
		}
	}

	public static void BroadcastMsg(string text)
	{
		if (!ConfigManager.Current.ClipSync) {
			return;
		}

		if (string.IsNullOrEmpty(text)) {
			return;
		}

		// Skipping text that just arrived stops clipboard updates from echoing back and forth
		// between machines.
		if (_receiveText == text) {
			return;
		}

		var sendMessage = new ClipMessage {
			ToUser = ConfigManager.Current.ClipSyncId,
			Message = text
		};

		var byteMessage = MemoryPackSerializer.Serialize(sendMessage);
		var compressData = byteMessage.Compress();

		Task.Run(() => {
			// 本机ip
			var ips = new List<IPAddress>();
			var Nics = NetworkInterface.GetAllNetworkInterfaces();
			foreach (var Nic in Nics) {
				if (Nic.OperationalStatus == OperationalStatus.Up && Nic.NetworkInterfaceType != NetworkInterfaceType.Loopback) {
					var addresses = Nic.GetIPProperties().UnicastAddresses;
					foreach (var ip in addresses) {
						if (ip.Address.AddressFamily == AddressFamily.InterNetwork) {
							ips.Add(ip.Address);
						}
					}
				}
			}

			foreach (var ip in ips) {
				var bs = ip.GetAddressBytes();
				var originBs = ip.GetAddressBytes();
				for (var i = 1; i < 255; i++) {
					if (i == originBs[3]) {
						continue;
					}

					bs[3] = (byte)i;
					var point = new IPEndPoint(new IPAddress(bs), _port);
					try {
						ConfigManager.Logger?.Log($"剪贴板同步,向{point.Address}->发送:{text.Length}");
						_client?.Send(compressData, point);
					}
					catch (Exception) {
					}

					Thread.Sleep(0);
				}
			}
		});
	}

	public static void Close()
	{
		_client?.Close();
		_client = null;
	}
}

[MemoryPackable]
public partial class ClipMessage
{
	public string ToUser { get; set; }
	public string Message { get; set; }
}
