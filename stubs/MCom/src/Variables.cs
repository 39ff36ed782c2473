// Stand-in for the MCom core library: controller variables and the variable service
// (Welvalia.MCom.SpsMonitoring.Variable, Welvalia.MCom.CommunicationLayer.Impl.Variable).
// Values are read from and written to the simulated controller; registered variables are polled.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Welvalia.MCom.CommunicationLayer.Impl.Connection;
using Welvalia.MCom.Internal;
using Welvalia.MCom.Simulation;
using Welvalia.MCom.SpsMonitoring.Files;

namespace Welvalia.MCom.SpsMonitoring.Variable
{
    public enum VariableState
    {
        Undefined,
        Unrequested,
        Requested,
        Resolving,
        Defined,
        Binding,
        Bound,
        Running,
        Invalid
    }

    public enum VariableStateEvent
    {
        Defined,
        Undefined,
        Invalid
    }

    public enum VariableUpdateState
    {
        NotUpdated,
        Registering,
        Registered,
        RegisteredByLisual,
        RegisteredByLiPassive
    }

    public enum VariableWriteState
    {
        None,
        Pending,
        Confirmed,
        Succeeded,
        Failed
    }

    public enum VariableQuality
    {
        Valid,
        Invalid
    }

    public enum VariableForceState
    {
        NotForced,
        Forced
    }

    public interface IVariableIdentifier
    {
        string GetIdentifier();
    }

    public class VariableIdentifier : IVariableIdentifier
    {
        private readonly string _identifier;

        public VariableIdentifier(string identifier)
        {
            _identifier = identifier;
        }

        public string GetIdentifier()
        {
            return _identifier;
        }

        public override bool Equals(object obj)
        {
            var other = obj as IVariableIdentifier;
            return other != null && string.Equals(other.GetIdentifier(), _identifier, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return (_identifier ?? "").ToLowerInvariant().GetHashCode();
        }

        public override string ToString()
        {
            return _identifier;
        }
    }

    /// <summary>A value as the controller transmits it (text), with conversions.</summary>
    public class Value
    {
        private readonly string _text;

        public Value(string text)
        {
            _text = text ?? "";
        }

        public string AsString() { return _text; }
        public int AsInt() { return (int)double.Parse(_text, CultureInfo.InvariantCulture); }
        public long AsLong() { return (long)double.Parse(_text, CultureInfo.InvariantCulture); }
        public float AsFloat() { return float.Parse(_text, CultureInfo.InvariantCulture); }
        public double AsDouble() { return double.Parse(_text, CultureInfo.InvariantCulture); }
        public int AsIntBool() { return _text == "1" || _text.Equals("true", StringComparison.OrdinalIgnoreCase) ? 1 : 0; }

        /// <summary>The text is seconds since 1970 (UTC).</summary>
        public DateTime AsDateTime()
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(double.Parse(_text, CultureInfo.InvariantCulture));
        }

        public string AsDateTimeString(string format)
        {
            return AsDateTime().ToString(format, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return _text;
        }
    }

    public delegate void VariableErrorEventHandler(object sender, MComRuntimeError error);

    public delegate void VariablesChangedHandler(IEnumerable<IVariable> changedVariables);

    public delegate void VariableUpdateFinishedHandler();

    public interface IVariable
    {
        IVariableIdentifier Identifier { get; }
        VariableState VariableState { get; }
        VariableUpdateState VariableUpdateState { get; }
        VariableWriteState VariableWriteState { get; }
        VariableQuality VariableQuality { get; }
        VariableForceState ForceState { get; }
        Value CurrentValue { get; }
        ParameterType GetValueType();
        Type VarDataType { get; }
        bool IsWriteable { get; }
        string Description { get; }
        string DescriptionByLanguage(string isoLanguage);
        string Category { get; }
        string AbsoluteAddress { get; }
        string HyperLink { get; }
        object BaseDefaultValue { get; }
        string MinValue { get; }
        string MaxValue { get; }
        string PhysicalUnit { get; }
        string DefaultFormatString { get; }
        long MillisecondsSinceLastUpdate { get; }
        Task<IVariable> WriteValueAsync(Value value);
        Task UnforceAsync();
        event VariableErrorEventHandler OnVariableError;
    }

    public interface IVariableService
    {
        IEnumerable<IVariable> GetVariables();
        IVariable GetVariableByIdentifier(IVariableIdentifier identifier);
        IVariable GetVariable(IVariableIdentifier identifier);
        int GetCurrentVariableCount();
        IEnumerable<IVariableIdentifier> GetActiveVariableIdentifiers();
        int VariableUpdateRateMilliseconds { get; set; }
        Task<IEnumerable<IVariable>> RetrieveVariableInformationAsync(IEnumerable<IVariableIdentifier> identifiers);
        Task<IEnumerable<IVariable>> RetrieveVariableValueAsync(IVariableIdentifier identifier);
        Task<IEnumerable<IVariable>> RetrieveVariableValuesAsync(IEnumerable<IVariableIdentifier> identifiers);
        Task<IEnumerable<IVariable>> RetrieveVariableMinMaxValuesAsync(IEnumerable<IVariableIdentifier> identifiers);
        Task<int> RetrieveGlobalVariableIdentifiersAsync();
        object RegisterVariablesForUpdate(IEnumerable<IVariableIdentifier> identifiers, VariablesChangedHandler handler);
        void AppendVariablesToUpdateReceipt(IEnumerable<IVariableIdentifier> identifiers, object receipt);
        void UnregisterVariables(object receipt, IEnumerable<IVariableIdentifier> identifiers);
        void UnregisterVariableUpdateHandler(object receipt);
        void RegisterVariableUpdateFinishEventHandler(VariableUpdateFinishedHandler handler);
        void ForceReadingForceState();
        void SetModuleNummber(int canline, string moduleIdentifier, int currentNumber, int newNumber, int serialNumber);
        Task<string> RetrieveVariableSnapshotAsync(string storeFolderPath, string isoLanguage, string nativeLanguage, IEnumerable<IVariableIdentifier> identifiers);
        Task<string> RetrieveIecCheckInformationForUec3(CancellationToken token, FileOperationEventHandler progress);
        Task UpdateVariablesFromFileUec3Async(int dongleLevel, string language, string filePathToArchive);
        Task<string> UpdateVariableAndGroupsInformation();
    }
}

namespace Welvalia.MCom.CommunicationLayer.Impl.Variable
{
    using Welvalia.MCom.SpsMonitoring.Variable;

    public class Variable : IVariable
    {
        private readonly VariableService _service;
        private DateTime _lastUpdate = DateTime.MinValue;

        public Variable(VariableService service, VariableIdentifier identifier)
        {
            _service = service;
            Identifier = identifier;
        }

        public IVariableIdentifier Identifier { get; }
        public VariableState VariableState { get; set; } = VariableState.Unrequested;
        public VariableUpdateState VariableUpdateState { get; set; } = VariableUpdateState.NotUpdated;
        public VariableWriteState VariableWriteState { get; set; } = VariableWriteState.None;
        public VariableQuality VariableQuality { get; set; } = VariableQuality.Valid;
        public VariableForceState ForceState { get; set; } = VariableForceState.NotForced;
        public Value CurrentValue { get; private set; }
        public ParameterType ValueType { get; set; } = ParameterType.String;
        public bool IsWriteable { get; private set; }
        public string Description { get; set; }
        public string Category { get; set; } = "M";
        public string AbsoluteAddress { get; set; }
        public string HyperLink { get; set; }
        public object BaseDefaultValue { get; set; }
        public string MinValue { get; set; }
        public string MaxValue { get; set; }
        public string PhysicalUnit { get; set; }
        public string DefaultFormatString { get; set; }

        public event VariableErrorEventHandler OnVariableError;

        public ParameterType GetValueType()
        {
            return ValueType;
        }

        public Type VarDataType
        {
            get
            {
                switch (ValueType)
                {
                    case ParameterType.Bool: return typeof(bool);
                    case ParameterType.Int:
                    case ParameterType.Line: return typeof(int);
                    case ParameterType.Block:
                    case ParameterType.LInt: return typeof(long);
                    case ParameterType.ULInt: return typeof(ulong);
                    case ParameterType.Float: return typeof(float);
                    case ParameterType.Double: return typeof(double);
                    case ParameterType.DateTime:
                    case ParameterType.Date:
                    case ParameterType.Time: return typeof(DateTime);
                    default: return typeof(string);
                }
            }
        }

        public long MillisecondsSinceLastUpdate
        {
            get { return _lastUpdate == DateTime.MinValue ? 0 : (long)(DateTime.UtcNow - _lastUpdate).TotalMilliseconds; }
        }

        public string DescriptionByLanguage(string isoLanguage)
        {
            return Description;
        }

        /// <summary>"W"/"1" allows writing, anything else makes the variable read-only.</summary>
        public void SetWriteAllowanceState(string state)
        {
            IsWriteable = state == "W" || state == "1";
        }

        public void FireVariableStateEvent(VariableStateEvent stateEvent)
        {
            switch (stateEvent)
            {
                case VariableStateEvent.Defined: VariableState = VariableState.Defined; break;
                case VariableStateEvent.Undefined: VariableState = VariableState.Undefined; break;
                default: VariableState = VariableState.Invalid; break;
            }
        }

        internal void SetValue(string text)
        {
            CurrentValue = new Value(text);
            _lastUpdate = DateTime.UtcNow;
            VariableState = VariableState.Running;
        }

        internal void RaiseError(Welvalia.MCom.MComRuntimeError error)
        {
            OnVariableError?.Invoke(this, error);
        }

        /// <summary>Writes the value to the controller; a refused write faults the task.</summary>
        public Task<IVariable> WriteValueAsync(Value value)
        {
            VariableWriteState = VariableWriteState.Pending;
            return Task.Run<IVariable>(() =>
            {
                try
                {
                    var answer = _service.Link.Request("SET", Identifier.GetIdentifier(), ControllerLink.ToB64(value.AsString()));
                    SetValue(ControllerLink.FromB64(answer[0]));
                    VariableWriteState = VariableWriteState.Succeeded;
                    VariableQuality = VariableQuality.Valid;
                    return this;
                }
                catch (MComException e)
                {
                    VariableWriteState = VariableWriteState.Failed;
                    RaiseError(e.RuntimeError);
                    throw;
                }
            });
        }

        public Task UnforceAsync()
        {
            ForceState = VariableForceState.NotForced;
            return Task.FromResult(0);
        }
    }

    public class VariableService : IVariableService
    {
        private class Receipt
        {
            public readonly List<IVariableIdentifier> Identifiers = new List<IVariableIdentifier>();
            public VariablesChangedHandler Handler;
            public readonly Dictionary<string, string> LastValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        private readonly object _lock = new object();
        private readonly ConnectionService _connectionService;
        private readonly Dictionary<string, Variable> _variables = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Receipt> _receipts = new List<Receipt>();
        private readonly List<VariableUpdateFinishedHandler> _finishHandlers = new List<VariableUpdateFinishedHandler>();
        private Timer _pollTimer;
        private readonly object _pollGate = new object();
        private int _updateRate = 500;

        public VariableService(ConnectionService connectionService)
        {
            _connectionService = connectionService;
        }

        internal ControllerLink Link
        {
            get { return _connectionService.Link; }
        }

        public int VariableUpdateRateMilliseconds
        {
            get { return _updateRate; }
            set { _updateRate = value; }
        }

        public IEnumerable<IVariable> GetVariables()
        {
            lock (_lock)
                return _variables.Values.Cast<IVariable>().ToList();
        }

        public IVariable GetVariableByIdentifier(IVariableIdentifier identifier)
        {
            lock (_lock)
            {
                Variable variable;
                return _variables.TryGetValue(identifier.GetIdentifier(), out variable) ? variable : null;
            }
        }

        public IVariable GetVariable(IVariableIdentifier identifier)
        {
            return GetVariableByIdentifier(identifier);
        }

        public int GetCurrentVariableCount()
        {
            lock (_lock)
                return _variables.Count;
        }

        public IEnumerable<IVariableIdentifier> GetActiveVariableIdentifiers()
        {
            lock (_lock)
                return _receipts.SelectMany(r => r.Identifiers).Distinct().ToList();
        }

        private static ParameterType ParseType(string type)
        {
            ParameterType result;
            return Enum.TryParse(type, true, out result) ? result : ParameterType.String;
        }

        /// <summary>Reads the definition and value of one variable; an unknown one comes back Undefined.</summary>
        private Variable Define(IVariableIdentifier identifier)
        {
            Variable variable;
            lock (_lock)
                _variables.TryGetValue(identifier.GetIdentifier(), out variable);
            string[] info;
            try
            {
                info = Link.Request("INFO", identifier.GetIdentifier());
            }
            catch (MComException e)
            {
                if (e.Code != SimulatedController.ErrUnknownVariable)
                    throw;
                var undefined = variable ?? new Variable(this, new VariableIdentifier(identifier.GetIdentifier()));
                undefined.FireVariableStateEvent(VariableStateEvent.Undefined);
                return undefined;
            }
            if (variable == null)
                variable = new Variable(this, new VariableIdentifier(identifier.GetIdentifier()));
            variable.ValueType = ParseType(info[0]);
            variable.SetWriteAllowanceState(info[1]);
            variable.Description = ControllerLink.FromB64(info[3]);
            variable.PhysicalUnit = ControllerLink.FromB64(info[4]);
            variable.MinValue = ControllerLink.FromB64(info[5]);
            variable.MaxValue = ControllerLink.FromB64(info[6]);
            variable.DefaultFormatString = "%s";
            variable.AbsoluteAddress = "sim://" + identifier.GetIdentifier();
            variable.SetValue(ControllerLink.FromB64(info[2]));
            lock (_lock)
                _variables[identifier.GetIdentifier()] = variable;
            return variable;
        }

        public Task<IEnumerable<IVariable>> RetrieveVariableInformationAsync(IEnumerable<IVariableIdentifier> identifiers)
        {
            var list = identifiers.ToList();
            return Task.Run<IEnumerable<IVariable>>(() => list.Select(Define).Cast<IVariable>().ToList());
        }

        public Task<IEnumerable<IVariable>> RetrieveVariableValueAsync(IVariableIdentifier identifier)
        {
            return RetrieveVariableValuesAsync(new[] { identifier });
        }

        public Task<IEnumerable<IVariable>> RetrieveVariableValuesAsync(IEnumerable<IVariableIdentifier> identifiers)
        {
            var list = identifiers.ToList();
            return Task.Run<IEnumerable<IVariable>>(() => list.Select(id =>
            {
                var variable = (Variable)GetVariableByIdentifier(id);
                if (variable == null)
                    return Define(id);
                variable.SetValue(ControllerLink.FromB64(Link.Request("GET", id.GetIdentifier())[0]));
                return variable;
            }).Cast<IVariable>().ToList());
        }

        public Task<IEnumerable<IVariable>> RetrieveVariableMinMaxValuesAsync(IEnumerable<IVariableIdentifier> identifiers)
        {
            return RetrieveVariableInformationAsync(identifiers);
        }

        /// <summary>Reads the list of all variables of the controller.</summary>
        public Task<int> RetrieveGlobalVariableIdentifiersAsync()
        {
            return Task.Run(() =>
            {
                var names = Link.Request("VARS");
                foreach (var name in names)
                    Define(new VariableIdentifier(name));
                return names.Length;
            });
        }

        public object RegisterVariablesForUpdate(IEnumerable<IVariableIdentifier> identifiers, VariablesChangedHandler handler)
        {
            var receipt = new Receipt { Handler = handler };
            lock (_lock)
            {
                _receipts.Add(receipt);
                AppendLocked(identifiers, receipt);
                if (_pollTimer == null)
                    _pollTimer = new Timer(Poll, null, 0, _updateRate);
            }
            return receipt;
        }

        private void AppendLocked(IEnumerable<IVariableIdentifier> identifiers, Receipt receipt)
        {
            foreach (var identifier in identifiers)
            {
                if (!receipt.Identifiers.Contains(identifier))
                    receipt.Identifiers.Add(identifier);
                Variable variable;
                if (_variables.TryGetValue(identifier.GetIdentifier(), out variable))
                    variable.VariableUpdateState = VariableUpdateState.Registered;
            }
        }

        public void AppendVariablesToUpdateReceipt(IEnumerable<IVariableIdentifier> identifiers, object receipt)
        {
            lock (_lock)
                AppendLocked(identifiers, (Receipt)receipt);
        }

        public void UnregisterVariables(object receipt, IEnumerable<IVariableIdentifier> identifiers)
        {
            var r = receipt as Receipt;
            if (r == null)
                return;
            lock (_lock)
            {
                foreach (var identifier in identifiers.ToList())
                {
                    r.Identifiers.Remove(identifier);
                    Variable variable;
                    if (_variables.TryGetValue(identifier.GetIdentifier(), out variable))
                        variable.VariableUpdateState = VariableUpdateState.NotUpdated;
                }
            }
        }

        public void UnregisterVariableUpdateHandler(object receipt)
        {
            var r = receipt as Receipt;
            if (r == null)
                return;
            lock (_lock)
            {
                UnregisterVariables(r, r.Identifiers.ToList());
                _receipts.Remove(r);
            }
        }

        public void RegisterVariableUpdateFinishEventHandler(VariableUpdateFinishedHandler handler)
        {
            lock (_lock)
                _finishHandlers.Add(handler);
        }

        /// <summary>Reads the registered variables and reports the changed ones to each receipt.</summary>
        private void Poll(object state)
        {
            if (!_connectionService.IsConnected || !Monitor.TryEnter(_pollGate))
                return;
            try
            {
                List<Receipt> receipts;
                lock (_lock)
                    receipts = _receipts.ToList();
                foreach (var receipt in receipts)
                {
                    var changed = new List<IVariable>();
                    foreach (var identifier in receipt.Identifiers.ToList())
                    {
                        var variable = (Variable)GetVariableByIdentifier(identifier) ?? Define(identifier);
                        if (variable.VariableState == VariableState.Undefined)
                            continue;
                        variable.SetValue(ControllerLink.FromB64(Link.Request("GET", identifier.GetIdentifier())[0]));
                        variable.VariableUpdateState = VariableUpdateState.Registered;
                        string last;
                        if (!receipt.LastValues.TryGetValue(identifier.GetIdentifier(), out last) || last != variable.CurrentValue.AsString())
                        {
                            receipt.LastValues[identifier.GetIdentifier()] = variable.CurrentValue.AsString();
                            changed.Add(variable);
                        }
                    }
                    if (changed.Count > 0 && receipt.Handler != null)
                        receipt.Handler(changed);
                }
                List<VariableUpdateFinishedHandler> finish;
                lock (_lock)
                    finish = _finishHandlers.ToList();
                foreach (var handler in finish)
                    handler();
            }
            catch (Exception e)
            {
                Logger.GetInstance().Warning(this, "Variable update failed: " + e.Message);
            }
            finally
            {
                Monitor.Exit(_pollGate);
            }
        }

        public void ForceReadingForceState()
        {
            foreach (var variable in GetVariables().Cast<Variable>().ToList())
                variable.ForceState = VariableForceState.NotForced;
        }

        public void SetModuleNummber(int canline, string moduleIdentifier, int currentNumber, int newNumber, int serialNumber)
        {
            Link.Request("ACTION", ControllerLink.ToB64(string.Format(CultureInfo.InvariantCulture, "module /l {0} /t {1} /n {2} {3} /s {4}", canline, moduleIdentifier, currentNumber, newNumber, serialNumber)));
        }

        /// <summary>Writes identifier and value of the variables to a file in the folder; returns its path.</summary>
        public Task<string> RetrieveVariableSnapshotAsync(string storeFolderPath, string isoLanguage, string nativeLanguage, IEnumerable<IVariableIdentifier> identifiers)
        {
            return Task.Run(() =>
            {
                var list = identifiers != null ? identifiers.ToList() : Link.Request("VARS").Select(n => (IVariableIdentifier)new VariableIdentifier(n)).ToList();
                var text = new StringBuilder();
                foreach (var identifier in list)
                    text.Append(identifier.GetIdentifier()).Append('=').Append(ControllerLink.FromB64(Link.Request("GET", identifier.GetIdentifier())[0])).Append("\r\n");
                Directory.CreateDirectory(storeFolderPath);
                string path = Path.Combine(storeFolderPath, "VariableSnapshot.txt");
                File.WriteAllText(path, text.ToString());
                return path;
            });
        }

        public Task<string> RetrieveIecCheckInformationForUec3(CancellationToken token, FileOperationEventHandler progress)
        {
            return Task.Run(() => string.Join(";", Link.Request("VARS")), token);
        }

        public Task UpdateVariablesFromFileUec3Async(int dongleLevel, string language, string filePathToArchive)
        {
            return RetrieveGlobalVariableIdentifiersAsync();
        }

        public Task<string> UpdateVariableAndGroupsInformation()
        {
            return Task.Run(() => "<Groups>" + string.Concat(Link.Request("VARS").Select(n => "<Variable Identifier=\"" + n + "\"/>")) + "</Groups>");
        }

        public void Close()
        {
            lock (_lock)
            {
                if (_pollTimer != null)
                {
                    _pollTimer.Dispose();
                    _pollTimer = null;
                }
                _receipts.Clear();
            }
        }
    }
}
