// Stand-in for the controller (PLC) behind the MCom core library: a simulated controller that
// answers on a TCP port and keeps its state (login, variables, volumes, directories, files,
// message stack, terminal) for as long as it runs, so that what is written can be read back.
// It also plays the Lidat service (machines and modems) and answers controller discovery.
// Protocol: one request line, one answer line; fields separated by TAB, binary data in Base64.
// Answers start with "OK" or with "ERR<TAB>code<TAB>text".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Welvalia.MCom.Simulation
{
    public class SimulatedController
    {
        public const uint ErrAccessCode = 0x21000031;
        public const uint ErrUnknownVariable = 0x21000044;
        public const uint ErrReadOnly = 0x21000045;
        public const uint ErrNotLoggedIn = 0x21000046;
        public const uint ErrFileNotFound = 0x21000050;
        public const uint ErrDirectoryNotFound = 0x21000051;
        public const uint ErrVolume = 0x21000052;
        public const uint ErrCommand = 0x21000060;

        private class SimVariable
        {
            public string Type;
            public bool Writeable;
            public string Value;
            public string Description;
            public string Unit;
            public string Min;
            public string Max;
        }

        private class SimVolume
        {
            public string Name;
            public bool Mounted = true;
            public string FileSystem = "FAT32";
            public long Size = 64L * 1024 * 1024;
        }

        private class SimMessage
        {
            public int Index;
            public int Number;
            public string Text;
            public DateTime Time;
            public bool Acknowledged;
        }

        private readonly object _lock = new object();
        private readonly Dictionary<string, SimVariable> _variables = new Dictionary<string, SimVariable>(StringComparer.OrdinalIgnoreCase);
        private readonly List<SimVolume> _volumes = new List<SimVolume>();
        // Qualified path (upper case) -> content; directories have null content.
        private readonly SortedDictionary<string, byte[]> _entries = new SortedDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> _originalNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, DateTime> _changeTimes = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
        private readonly List<SimMessage> _messages = new List<SimMessage>();
        private TcpListener _listener;
        private Thread _acceptThread;
        private volatile bool _running;

        public string ControllerType { get; set; } = "MC4";
        public string SubClass { get; set; } = "MCC01";
        public string AccessCode { get; set; } = "1234";
        public int AccessLevel { get; set; } = 3;
        public string SystemCode { get; set; } = "SC-4711";
        public int Baudrate { get; private set; } = 19200;
        public int Port { get; private set; }

        public string Liuid
        {
            get { return "PME1.ID:SIM:PRESS:S1:4711:" + ControllerType + ":" + SubClass + ":0815:1.0:42:1"; }
        }

        public SimulatedController()
        {
            AddVariable("sysstate.state", "Int", false, "1", "System state", "", "0", "15");
            AddVariable("Machine.Speed", "Float", true, "12.5", "Machine speed", "m/min", "0", "100");
            AddVariable("Machine.Name", "String", true, "Simulated machine", "Machine name", "", "", "");
            AddVariable("Cycle.Counter", "Int", true, "0", "Cycle counter", "", "0", "2147483647");
            AddVariable("Heater.On", "Bool", true, "0", "Heater switched on", "", "0", "1");
            AddVariable("Serial.Number", "String", false, "4711", "Serial number", "", "", "");

            _volumes.Add(new SimVolume { Name = "A" });
            _volumes.Add(new SimVolume { Name = "B", FileSystem = "FAT", Size = 8L * 1024 * 1024 });
            PutEntry("A:\\prog", null);
            PutEntry("A:\\data", null);
            PutEntry("A:\\prog\\config.ini", Encoding.ASCII.GetBytes("[machine]\r\nspeed=12.5\r\n"));

            AddMessage(1001, "Door open");
            AddMessage(2002, "Lubrication level low");
            AddMessage(3003, "Cycle finished");
        }

        public void AddVariable(string name, string type, bool writeable, string value, string description, string unit, string min, string max)
        {
            _variables[name] = new SimVariable { Type = type, Writeable = writeable, Value = value, Description = description, Unit = unit, Min = min, Max = max };
        }

        public void AddMessage(int number, string text)
        {
            lock (_lock)
            {
                _messages.Add(new SimMessage { Index = _messages.Count + 1, Number = number, Text = text, Time = DateTime.UtcNow });
            }
        }

        public void Start(IPAddress address, int port)
        {
            _listener = new TcpListener(address, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _running = true;
            _acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "SimulatedController" };
            _acceptThread.Start();
        }

        public void Stop()
        {
            _running = false;
            try { _listener.Stop(); } catch (Exception) { }
        }

        private void AcceptLoop()
        {
            while (_running)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                var thread = new Thread(() => Serve(client)) { IsBackground = true };
                thread.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            var session = new Session();
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, new UTF8Encoding(false));
                    var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
                    string line;
                    while (_running && (line = reader.ReadLine()) != null)
                    {
                        string answer;
                        try
                        {
                            answer = "OK\t" + Handle(session, line.Split('\t'));
                        }
                        catch (SimulatedControllerException e)
                        {
                            answer = "ERR\t" + e.Code.ToString(CultureInfo.InvariantCulture) + "\t" + e.Message;
                        }
                        catch (Exception e)
                        {
                            answer = "ERR\t" + ErrCommand.ToString(CultureInfo.InvariantCulture) + "\t" + e.Message;
                        }
                        writer.WriteLine(answer);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private class Session
        {
            public bool LoggedIn;
        }

        private static string B64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? ""));
        }

        private static string UnB64(string text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }

        private string Handle(Session session, string[] f)
        {
            lock (_lock)
            {
                switch (f[0])
                {
                    case "HELLO":
                        return Liuid + "\t" + ControllerType + "\t" + SubClass;
                    case "LOGIN":
                        if (f[1] != AccessCode)
                            throw new SimulatedControllerException(ErrAccessCode, "Access code refused");
                        session.LoggedIn = true;
                        return AccessLevel.ToString(CultureInfo.InvariantCulture);
                    case "LEVEL":
                        return session.LoggedIn ? AccessLevel.ToString(CultureInfo.InvariantCulture) : "0";
                    case "SYSTEMCODE":
                        return SystemCode;
                    case "BAUD":
                        Baudrate = int.Parse(f[1], CultureInfo.InvariantCulture);
                        return f[1];
                    case "INFO":
                        {
                            var v = Variable(f[1]);
                            return string.Join("\t", new[] { v.Type, v.Writeable ? "W" : "R", B64(v.Value), B64(v.Description), B64(v.Unit), B64(v.Min), B64(v.Max) });
                        }
                    case "GET":
                        return B64(Variable(f[1]).Value);
                    case "SET":
                        {
                            var v = Variable(f[1]);
                            if (!v.Writeable)
                                throw new SimulatedControllerException(ErrReadOnly, "Variable " + f[1] + " is read-only");
                            if (!session.LoggedIn)
                                throw new SimulatedControllerException(ErrNotLoggedIn, "Login required to write " + f[1]);
                            string value = UnB64(f[2]);
                            if (!IsValid(v.Type, value))
                                throw new SimulatedControllerException(ErrCommand, "Value '" + value + "' is not a valid " + v.Type + " for " + f[1]);
                            v.Value = value;
                            return B64(v.Value);
                        }
                    case "VARS":
                        return string.Join("\t", _variables.Keys);
                    case "VOLUMES":
                        return string.Join("\t", _volumes.Where(v => v.Mounted).Select(v => v.Name + "|" + v.FileSystem + "|" + v.Size.ToString(CultureInfo.InvariantCulture) + "|" + UsedBytes(v).ToString(CultureInfo.InvariantCulture)));
                    case "LIST":
                        return string.Join("\t", List(f[1]));
                    case "STAT":
                        return Stat(f[1]);
                    case "READ":
                        {
                            byte[] content;
                            if (!_entries.TryGetValue(Normalize(f[1]), out content) || content == null)
                                throw new SimulatedControllerException(ErrFileNotFound, "File not found: " + f[1]);
                            return Convert.ToBase64String(content);
                        }
                    case "WRITE":
                        CheckParent(f[1]);
                        PutEntry(f[1], Convert.FromBase64String(f[2]));
                        return "";
                    case "MKDIR":
                        CheckParent(f[1]);
                        PutEntry(f[1], null);
                        return "";
                    case "DELETE":
                        {
                            string key = Normalize(f[1]);
                            if (!_entries.ContainsKey(key))
                                throw new SimulatedControllerException(ErrFileNotFound, "File not found: " + f[1]);
                            foreach (var k in _entries.Keys.Where(k => k.Equals(key, StringComparison.OrdinalIgnoreCase) || k.StartsWith(key + "\\", StringComparison.OrdinalIgnoreCase)).ToList())
                                _entries.Remove(k);
                            return "";
                        }
                    case "COPY":
                        {
                            byte[] content;
                            if (!_entries.TryGetValue(Normalize(f[1]), out content))
                                throw new SimulatedControllerException(ErrFileNotFound, "File not found: " + f[1]);
                            CheckParent(f[2]);
                            PutEntry(f[2], content);
                            return "";
                        }
                    case "RENAME":
                        {
                            byte[] content;
                            string from = Normalize(f[1]);
                            if (!_entries.TryGetValue(from, out content))
                                throw new SimulatedControllerException(ErrFileNotFound, "File not found: " + f[1]);
                            _entries.Remove(from);
                            PutEntry(f[2], content);
                            return "";
                        }
                    case "MESSAGES":
                        return string.Join("\t", _messages.Where(m => !m.Acknowledged).Select(m => m.Index + "|" + m.Number + "|" + m.Time.ToString("o", CultureInfo.InvariantCulture) + "|" + B64(m.Text)));
                    case "ACTION":
                        return B64(Action(session, UnB64(f[1])));
                    case "TERM":
                        return B64(Terminal(session, UnB64(f[1])));
                    case "LIDATMACHINES":
                        return "Machine|Welvalia|M|SIM-1|S1|4711|" + Liuid + "|SIM-1\tStatus|Welvalia|||||||Status";
                    case "LIDATMODEMS":
                        return "Modem|Welvalia|||||" + Liuid + "|MODEM-1\tModem|Welvalia||||||Status";
                    default:
                        throw new SimulatedControllerException(ErrCommand, "Unknown request " + f[0]);
                }
            }
        }

        private static bool IsValid(string type, string value)
        {
            double number;
            switch (type)
            {
                case "Int":
                    long integer;
                    return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out integer);
                case "Float":
                    return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
                case "Bool":
                    return value == "0" || value == "1";
                default:
                    return true;
            }
        }

        private SimVariable Variable(string name)
        {
            SimVariable v;
            if (!_variables.TryGetValue(name, out v))
                throw new SimulatedControllerException(ErrUnknownVariable, "Unknown variable " + name);
            return v;
        }

        private static string Normalize(string path)
        {
            path = path.Replace('/', '\\').TrimEnd('\\');
            while (path.Contains("\\\\"))
                path = path.Replace("\\\\", "\\");
            return path;
        }

        private static string ParentOf(string path)
        {
            int i = path.LastIndexOf('\\');
            return i < 0 ? "" : path.Substring(0, i);
        }

        private SimVolume VolumeOf(string path)
        {
            string name = path.Split(':')[0];
            var volume = _volumes.FirstOrDefault(v => v.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (volume == null || !volume.Mounted)
                throw new SimulatedControllerException(ErrVolume, "Volume not mounted: " + name);
            return volume;
        }

        private void CheckParent(string path)
        {
            path = Normalize(path);
            VolumeOf(path);
            string parent = ParentOf(path);
            if (parent.EndsWith(":"))
                return;
            byte[] content;
            if (!_entries.TryGetValue(parent, out content) || content != null)
                throw new SimulatedControllerException(ErrDirectoryNotFound, "Directory not found: " + parent);
        }

        private void PutEntry(string path, byte[] content)
        {
            path = Normalize(path);
            _entries[path] = content;
            _originalNames[path] = path;
            _changeTimes[path] = DateTime.UtcNow;
        }

        private long UsedBytes(SimVolume volume)
        {
            return _entries.Where(e => e.Key.StartsWith(volume.Name + ":", StringComparison.OrdinalIgnoreCase) && e.Value != null).Sum(e => (long)e.Value.Length);
        }

        private IEnumerable<string> List(string directory)
        {
            string dir = Normalize(directory);
            VolumeOf(dir);
            if (!dir.EndsWith(":"))
            {
                byte[] content;
                if (!_entries.TryGetValue(dir, out content) || content != null)
                    throw new SimulatedControllerException(ErrDirectoryNotFound, "Directory not found: " + directory);
            }
            return _entries.Keys.Where(k => ParentOf(k).Equals(dir, StringComparison.OrdinalIgnoreCase)).Select(Stat).ToList();
        }

        private string Stat(string path)
        {
            string key = Normalize(path);
            byte[] content;
            if (!_entries.TryGetValue(key, out content))
                throw new SimulatedControllerException(ErrFileNotFound, "File not found: " + path);
            return _originalNames[key] + "|" + (content == null ? "D" : "F") + "|" + (content == null ? 0 : content.Length).ToString(CultureInfo.InvariantCulture)
                   + "|" + _changeTimes[key].Ticks.ToString(CultureInfo.InvariantCulture) + "|" + (content == null ? 0 : Crc32(content)).ToString(CultureInfo.InvariantCulture);
        }

        public static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }

        /// <summary>The controller's command line, reached through action requests.</summary>
        private string Action(Session session, string command)
        {
            string[] words = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return "";
            switch (words[0].ToLowerInvariant())
            {
                case "msgstack":
                    // msgstack /k /g <begin> <end>: acknowledge the messages of the stack range.
                    if (words.Length >= 5 && words[1] == "/k" && words[2] == "/g")
                    {
                        int begin = int.Parse(words[3], CultureInfo.InvariantCulture);
                        int end = int.Parse(words[4], CultureInfo.InvariantCulture);
                        int count = 0;
                        foreach (var m in _messages.Where(m => m.Index >= begin && m.Index <= end && !m.Acknowledged))
                        {
                            m.Acknowledged = true;
                            count++;
                        }
                        return count.ToString(CultureInfo.InvariantCulture);
                    }
                    if (words.Length >= 2 && words[1] == "/c")
                    {
                        _messages.Clear();
                        return "0";
                    }
                    return _messages.Count(m => !m.Acknowledged).ToString(CultureInfo.InvariantCulture);
                case "level":
                    {
                        // level /c "<code>" <interface>
                        string code = command.Contains("\"") ? command.Split('"')[1] : (words.Length > 2 ? words[2] : "");
                        if (code != AccessCode)
                            throw new SimulatedControllerException(ErrAccessCode, "Access code refused");
                        session.LoggedIn = true;
                        return AccessLevel.ToString(CultureInfo.InvariantCulture);
                    }
                case "mount":
                case "umount":
                case "format":
                    {
                        if (words.Length < 2)
                            throw new SimulatedControllerException(ErrCommand, "Volume missing");
                        string name = words[1].TrimEnd(':', '\\');
                        var volume = _volumes.FirstOrDefault(v => v.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                        if (volume == null)
                            throw new SimulatedControllerException(ErrVolume, "Unknown volume " + name);
                        if (words[0] == "mount")
                            volume.Mounted = true;
                        else if (words[0] == "umount")
                            volume.Mounted = false;
                        else
                        {
                            if (!volume.Mounted)
                                throw new SimulatedControllerException(ErrVolume, "Volume not mounted: " + name);
                            foreach (var k in _entries.Keys.Where(k => k.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase)).ToList())
                                _entries.Remove(k);
                            if (words.Length > 2)
                                volume.FileSystem = words[2].Replace("/fs:", "").ToUpperInvariant();
                        }
                        return "";
                    }
                case "ver":
                    {
                        string text = "Simulated controller " + ControllerType + " " + SubClass + " 1.0";
                        // ver /s <file>: write the version into a file.
                        if (words.Length >= 3 && words[1] == "/s")
                            PutEntry("UEC3FileSytem\\" + words[2], Encoding.ASCII.GetBytes(text));
                        return text;
                    }
                case "sysinfo":
                    return "Controller=" + ControllerType + "\r\nLiuid=" + Liuid + "\r\nBaudrate=" + Baudrate;
                case "echo":
                    return command.Length > 5 ? command.Substring(5) : "";
                default:
                    throw new SimulatedControllerException(ErrCommand, "Unknown command: " + words[0]);
            }
        }

        /// <summary>The monitor terminal: runs a line as a command and answers with the prompt.</summary>
        private string Terminal(Session session, string input)
        {
            string prompt = "\r\nCOM" + Port + ">";
            var line = input.Replace("\x1b", "").Trim('\r', '\n', ' ');
            if (line == "LO" || line == "exit")
            {
                session.LoggedIn = false;
                return "\r\nlogin: ";
            }
            if (line.Length == 0)
                return prompt;
            string answer;
            try
            {
                answer = Action(session, line);
            }
            catch (SimulatedControllerException e)
            {
                answer = e.Message;
            }
            return answer + prompt;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 5012;
            var controller = new SimulatedController();
            if (args.Length > 1)
                controller.AccessCode = args[1];
            if (args.Length > 2)
                controller.ControllerType = args[2];
            controller.Start(IPAddress.Loopback, port);
            Console.WriteLine("Simulated controller " + controller.ControllerType + " listening on 127.0.0.1:" + controller.Port + ", access code " + controller.AccessCode);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public class SimulatedControllerException : Exception
    {
        public SimulatedControllerException(uint code, string message) : base(message)
        {
            Code = code;
        }

        public uint Code { get; }
    }
}
