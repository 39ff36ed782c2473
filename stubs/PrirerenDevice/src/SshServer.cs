// Stand-in for the PrireRen device's SSH service (024) over Microsoft.DevTunnels.Ssh: root with a password,
// "exec" commands, an interactive shell, and SCP uploads (scp -t) and downloads (scp -f) into the device folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.DevTunnels.Ssh;
using Microsoft.DevTunnels.Ssh.Algorithms;
using Microsoft.DevTunnels.Ssh.Events;
using Microsoft.DevTunnels.Ssh.Messages;

namespace PrirerenDevice
{
    public class SshServer
    {
        private const string Prompt = "root@prireren:/root # ";
        private readonly Device _device;
        private readonly int _port;
        private Microsoft.DevTunnels.Ssh.Tcp.SshServer _server;

        public SshServer(Device device, int port)
        {
            _device = device;
            _port = port;
        }

        public void Start()
        {
            // Algorithms the tool's SSH.NET client runs under Mono: RSA host key, DH group 14, AES-CTR, HMAC-SHA2.
            var config = new SshSessionConfiguration();
            config.KeyExchangeAlgorithms.Clear();
            config.KeyExchangeAlgorithms.Add(SshAlgorithms.KeyExchange.DHGroup14Sha256);
            config.PublicKeyAlgorithms.Clear();
            config.PublicKeyAlgorithms.Add(SshAlgorithms.PublicKey.RsaWithSha512);
            config.PublicKeyAlgorithms.Add(SshAlgorithms.PublicKey.RsaWithSha256);
            config.EncryptionAlgorithms.Clear();
            config.EncryptionAlgorithms.Add(SshAlgorithms.Encryption.Aes256Ctr);
            config.HmacAlgorithms.Clear();
            config.HmacAlgorithms.Add(SshAlgorithms.Hmac.HmacSha256);

            _server = new Microsoft.DevTunnels.Ssh.Tcp.SshServer(config, new System.Diagnostics.TraceSource("ssh"));
            _server.Credentials = new[] { SshAlgorithms.PublicKey.RsaWithSha512.GenerateKeyPair(2048) };
            _server.SessionAuthenticating += (sender, e) =>
            {
                if (e.AuthenticationType == SshAuthenticationType.ClientPassword && e.Username == "root")
                    e.AuthenticationTask = Task.FromResult(new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, "root") }, "password")));
            };
            _server.ChannelRequest += (sender, e) => e.IsAuthorized = true;
            _server.SessionOpened += (sender, session) =>
                session.ChannelOpening += (s, e) => e.Channel.Request += (s2, r) => OnRequest(e.Channel, r);
            _ = _server.AcceptSessionsAsync(_port, Program.Address);
        }

        public void DropSessions()
        {
            foreach (var session in _server.Sessions.ToArray())
                _ = session.CloseAsync(SshDisconnectReason.ByApplication, "reboot");
        }

        private void OnRequest(SshChannel channel, SshRequestEventArgs<ChannelRequestMessage> e)
        {
            e.IsAuthorized = true;
            if (e.RequestType == "exec")
            {
                string command = e.Request.ConvertTo<CommandRequestMessage>().Command;
                Console.WriteLine("ssh$ " + command);
                var stream = new SshStream(channel);
                if (command.StartsWith("scp "))
                    Task.Run(() => Scp(channel, stream, command));
                else
                    Task.Run(async () =>
                    {
                        string output = _device.Execute(command, out int status);
                        await stream.WriteAsync(Encoding.UTF8.GetBytes(output));
                        await channel.CloseAsync((uint)status);
                    });
            }
            else if (e.RequestType == "shell")
                Task.Run(() => Shell(channel, new SshStream(channel)));
        }

        private void Shell(SshChannel channel, SshStream stream)
        {
            try
            {
                var reader = new StreamReader(stream, Encoding.UTF8);
                var writer = new StreamWriter(stream, Encoding.UTF8) { AutoFlush = true };
                writer.Write(Prompt);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length > 0)
                    {
                        Console.WriteLine("ssh shell$ " + line);
                        writer.Write(_device.Execute(line, out _).Replace("\n", "\r\n"));
                    }
                    writer.Write(Prompt);
                }
            }
            catch (Exception)
            {
            }
        }

        // The SCP protocol: each step is acknowledged with a zero byte.
        private async Task Scp(SshChannel channel, SshStream stream, string command)
        {
            string target = _device.Local(command.Split(' ').Last());
            try
            {
                if (command.Contains(" -t"))
                {
                    stream.WriteByte(0);
                    string header = ReadLine(stream);                       // C0644 <size> <name>
                    string[] parts = header.Split(' ', 3);
                    string file = Directory.Exists(target) ? Path.Combine(target, parts[2]) : target;
                    stream.WriteByte(0);
                    using (var output = File.Create(file))
                        Copy(stream, output, long.Parse(parts[1]));
                    stream.ReadByte();
                    stream.WriteByte(0);
                    Console.WriteLine("scp: received " + file);
                }
                else
                {
                    stream.ReadByte();
                    byte[] content = File.ReadAllBytes(target);
                    await stream.WriteAsync(Encoding.ASCII.GetBytes("C0644 " + content.Length + " " + Path.GetFileName(target) + "\n"));
                    stream.ReadByte();
                    await stream.WriteAsync(content);
                    stream.WriteByte(0);
                    stream.ReadByte();
                    Console.WriteLine("scp: sent " + target);
                }
                await channel.CloseAsync(0u);
            }
            catch (Exception ex)
            {
                await stream.WriteAsync(Encoding.ASCII.GetBytes("\u0001scp: " + ex.Message + "\n"));
                await channel.CloseAsync(1u);
            }
        }

        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
                line.Append((char)b);
            return line.ToString();
        }

        private static void Copy(Stream input, Stream output, long size)
        {
            var buffer = new byte[32768];
            while (size > 0)
            {
                int n = input.Read(buffer, 0, (int)Math.Min(buffer.Length, size));
                if (n <= 0)
                    throw new EndOfStreamException();
                output.Write(buffer, 0, n);
                size -= n;
            }
        }
    }
}
