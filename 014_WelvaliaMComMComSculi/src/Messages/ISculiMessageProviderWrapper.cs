/*
 * COM interface to the message provider. It creates a context for setting the language and
 * retrieving messages, creates messages and registers user-defined ones, and looks up alarm texts
 * by code and local messages by variable group and index.
 */
using System;
using System.Runtime.InteropServices;
using Welvalia.MCom.MComSculi.Connection;
using Welvalia.MCom.MComSculi.Impl.Connection;
using Welvalia.MCom.MComSculi.Impl.Message;
using Welvalia.MCom.MComSculi.Impl.Messages;
using Welvalia.Logger;
using Welvalia.MCom.SpsMonitoring.Messages;
using Welvalia.MCom.SpsMonitoring.Connection;
using Welvalia.MCom.MComSculi.Impl.Utility;
using Welvalia.MCom.SpsMonitoring.Exceptions;
using Welvalia.Configuration;


namespace Welvalia.MCom.MComSculi.Messages
{
    /// <summary>
    /// SCULI Message Provider interface.
    /// </summary>
    [Guid("893EB646-7806-4BC8-91E3-1F0C031E36F4")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ISculiMessageProviderWrapper
    {
        ISculiMessageProviderContext CreateMessageProviderContext();

        /// <summary>
        /// CreateMessage and AddUserDefinedMessage both use IMComSculiMessage, so a created message
        /// can be passed on to be added.
        /// </summary>
        IMComSculiMessage CreateMessage();

        void AddUserDefinedMessage(IMComSculiMessage message);

        string GetAlarmMessage(int alarmCode);

        IMComSculiMessage GetLocalMessage(int variableGroup, int messageIndex);
    }
}
