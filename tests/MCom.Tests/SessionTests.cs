/*
 * Provides Host, the harness the tests in this namespace share, along with tests of connection,
 * login, connection states and variable writes. Host starts a simulated controller on a loopback
 * port the OS chooses and creates a session. It records every connection state and error through
 * listeners registered before any connect. ConnectAndLogin then connects to that port and sends
 * the controller's access code, and tests poll asynchronous outcomes with WaitUntil. Dispose
 * closes the session before stopping the controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Welvalia.MCom.MComSculi.CommunicationSession;
using Welvalia.MCom.MComSculi.Communication;
using Welvalia.MCom.MComSculi.Connection;
using Welvalia.MCom.MComSculi.Impl.CommunicationSession;
using Welvalia.MCom.MComSculi.Impl.Connection;
using Welvalia.MCom.MComSculi.Variable;
using Welvalia.MCom.Simulation;
using Welvalia.Sculi;
using Xunit;

namespace MCom.Tests
{
    /// <summary>A Sculi communication session on a simulated controller of its own.</summary>
    public sealed class Host : IDisposable
    {
        public readonly SimulatedController Controller = new SimulatedController();
        /// <summary>
        /// Filled by the state listener, which can run on another thread, so reads and writes take
        /// its lock.
        /// </summary>
        public readonly List<MComSculiConnectionState> States = new List<MComSculiConnectionState>();
        public readonly List<string> Errors = new List<string>();
        public readonly MComSculi Sculi = new MComSculi();
        public IMComSculiCommunicationSession Session;
        /// <summary>
        /// Set by the access-code listener to accepted or to the error text. The refusal test
        /// expects it to stay null after SetAccessCodeError.
        /// </summary>
        public string AccessCodeResult;

        public Host()
        {
            // Port 0 lets the OS choose a free port, which is read back later through
            // Controller.Port.
            Controller.Start(IPAddress.Loopback, 0);
            Session = Sculi.CreateCommunicationSession();
            // Registered before any connect so that the first state, Connecting, is recorded too.
            Connection.SetConnectionStateChangedEventListener((state, error) =>
            {
                lock (States)
                {
                    States.Add(state);
                    if (error != null)
                        Errors.Add(error.Message());
                }
            });
            Connection.SetAccessCodeEventListener(error => AccessCodeResult = error == null ? "accepted" : error.Message());
        }

        public ISculiSpsMonitoringConnectionProviderWrapper Connection
        {
            // Looks up the provider from the session on every access.
            get { return Session.GetConnectionProvider(); }
        }

        /// <summary>
        /// Polls every 50 ms until the condition holds or time runs out, then returns one last
        /// evaluation, so a condition that turns true right at the deadline still counts.
        /// </summary>
        public static bool WaitUntil(Func<bool> condition, int milliseconds = 10000)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition() && DateTime.Now < end)
                Thread.Sleep(50);
            return condition();
        }

        public bool HasState(MComSculiConnectionState state)
        {
            lock (States)
                return States.Contains(state);
        }

        /// <summary>
        /// A negative port, the default, means the Host's own controller port.
        /// </summary>
        public void Connect(int port = -1)
        {
            Connection.ConnectEthernetAsync(SculiControllerType.CtMaster4MCC, "127.0.0.1", port < 0 ? Controller.Port : port, 0, null, null, "en");
        }

        public void ConnectAndLogin()
        {
            Connect();
            // Waits for both the Connected property and the recorded Connected state before
            // sending the access code.
            Assert.True(WaitUntil(() => Connection.Connected && HasState(MComSculiConnectionState.Connected)));
            Connection.SetAccessLevel(Controller.AccessCode);
            Assert.True(WaitUntil(() => AccessCodeResult != null));
            Assert.Equal("accepted", AccessCodeResult);
        }

        public void Dispose()
        {
            // No monitoring session is open, so a null one is passed by reference.
            IMComSculiMonitoringEmulationSession monitor = null;
            Sculi.Close(ref Session, ref monitor);
            Controller.Stop();
        }
    }

    public class SessionTests
    {
        [Fact]
        public void Session_connects_logs_in_and_reads_controller_state_and_baud_rate()
        {
            using (var host = new Host())
            {
                host.ConnectAndLogin();
                Assert.Equal(SculiControllerType.CtMaster4MCC, host.Connection.ControllerType);
                Assert.Equal(host.Controller.Liuid, host.Connection.Liuid);
                Assert.Equal(host.Controller.SystemCode, host.Connection.SystemCode);
                Assert.True(Host.WaitUntil(() => host.Session.GetVariableProvider().PlcState == MComSculiPlcState.PlcStateUpAndRunning));
                // The new baud rate is read back from both the connection and the simulated
                // controller.
                host.Connection.SetBaudrate(57600);
                Assert.Equal(57600, host.Connection.Baudrate);
                Assert.Equal(57600, host.Controller.Baudrate);
            }
        }

        [Fact]
        public void Login_with_a_wrong_access_code_is_refused()
        {
            using (var host = new Host())
            {
                host.Connect();
                Assert.True(Host.WaitUntil(() => host.Connection.Connected));
                // 0000 is not the controller's access code. The refusal shows up as
                // SetAccessCodeError, with its error text recorded in Errors.
                host.Connection.SetAccessLevel("0000");
                Assert.True(Host.WaitUntil(() => host.HasState(MComSculiConnectionState.SetAccessCodeError)));
                Assert.Null(host.AccessCodeResult);
                Assert.Contains("Access code refused", host.Errors);
            }
        }

        [Fact]
        public void Connection_states_are_reported_and_a_missing_controller_is_an_error()
        {
            using (var host = new Host())
            {
                host.Connect();
                Assert.True(Host.WaitUntil(() => host.HasState(MComSculiConnectionState.Connected)));
                // The first state the listener records is Connecting.
                Assert.Equal(MComSculiConnectionState.Connecting, host.States.First());
            }
            using (var host = new Host())
            {
                // The controller is stopped before connecting, so Connect aims at a port where
                // nothing listens and the attempt ends in Error.
                host.Controller.Stop();
                host.Connect();
                Assert.True(Host.WaitUntil(() => host.HasState(MComSculiConnectionState.Error)));
                Assert.False(host.Connection.Connected);
                Assert.False(host.HasState(MComSculiConnectionState.Connected));
            }
        }
    }

    public class VariableTests
    {
        /// <summary>
        /// Looks up the variable, writes through the ISculiMComVariable interface and waits until
        /// no write is pending. It returns the variable so the caller can check WriteSuccess and
        /// the value.
        /// </summary>
        private static ISculiVariable Write(Host host, string name, object value)
        {
            var variable = host.Session.GetVariableProvider().RetrieveVariableInformationAsync(name);
            ((ISculiMComVariable)variable).WriteValue(value);
            Assert.True(Host.WaitUntil(() => !variable.WritePending));
            return variable;
        }

        [Fact]
        public void Registered_variables_are_written_and_read_back()
        {
            using (var host = new Host())
            {
                host.ConnectAndLogin();
                var provider = host.Session.GetVariableProvider();
                provider.RegisterVariablesForUpdate(new[] { "Machine.Speed", "Machine.Name" });
                // A value of a type that is not written does not hold back the writes after it.
                Write(host, "Machine.Speed", 40.5f);
                // The string is accepted for the float variable and is read back as 33.25f.
                Assert.True(Write(host, "Machine.Speed", "33.25").WriteSuccess);
                Assert.True(Write(host, "Machine.Name", "Press 7").WriteSuccess);
                // A change on the controller itself reaches the registered variable by the update cycle.
                host.Controller.AddVariable("Machine.Name", "String", true, "Press 8", "", "", "", "");
                Assert.True(Host.WaitUntil(() => "Press 8".Equals(((ISculiVariableSingle)provider.VariableByIdentifierSync("Machine.Name")).Value)));
                Assert.Equal(33.25f, ((ISculiVariableSingle)provider.VariableByIdentifierSync("Machine.Speed")).Value);
            }
        }

        [Fact]
        public void Write_to_a_read_only_variable_is_refused()
        {
            using (var host = new Host())
            {
                host.ConnectAndLogin();
                // Serial.Number is not writeable, so the write fails and the value stays 4711.
                var variable = Write(host, "Serial.Number", "99");
                Assert.False(variable.Writeable);
                Assert.False(variable.WriteSuccess);
                Assert.Equal("4711", ((ISculiVariableSingle)variable).Value);
            }
        }

        [Fact]
        public void Unknown_variables_are_not_offered()
        {
            using (var host = new Host())
            {
                host.ConnectAndLogin();
                // An unknown name yields null instead of a variable.
                Assert.Null(host.Session.GetVariableProvider().RetrieveVariableInformationAsync("No.Such.Variable"));
            }
        }
    }
}
