/*
 * Flags choosing what an export includes; each value is one bit, so they combine with |, and All
 * is 31, the sum 1+2+4+8+16.
 */
using System;

namespace Welvalia.MsgFinder.API.Services.Export
{
    [Flags]
    public enum ExportEntities
    {
        MessageTypes = 1,
        Tips = 2,
        MessageTypeTips = 4,
        MessageTypeLiuids = 8,
        MessageTypeComponents = 16,
        All = 31
    }
}
