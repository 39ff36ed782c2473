using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace SQLite
{
    /// <summary>
    /// Flags controlling how the connection should be opened.
    /// </summary>
    [Flags]
    public enum SQLiteOpenFlags
    {
        /// <summary>
        /// The access flags are meant to be combined with bitwise OR, for example ReadWrite |
        /// Create, which opens the file and creates it when it is missing.
        /// </summary>
        ReadOnly = 0x00000001,      // sqlite3_open_v2() with read-only
        ReadWrite = 0x00000002,     // sqlite3_open_v2() with read-write
        Create = 0x00000004,        // sqlite3_open_v2() with read-write and create
        /// <summary>
        /// NoMutex and FullMutex are separate bits, so they should not be combined; each selects a
        /// different threading mode for the connection.
        /// </summary>
        NoMutex = 0x00008000,       // sqlite3_open_v2() with no mutex
        FullMutex = 0x00010000,     // sqlite3_open_v2() with full mutex
        /// <summary>
        /// SharedCache and PrivateCache are separate bits as well, and a connection should be given
        /// only one of them.
        /// </summary>
        SharedCache = 0x00020000,   // sqlite3_open_v2() with shared cache
        PrivateCache = 0x00040000,  // sqlite3_open_v2() with private cache
        /// <summary>
        /// The Protection values are not single bits;
        /// ProtectionCompleteUntilFirstUserAuthentication equals ProtectionComplete |
        /// ProtectionCompleteUnlessOpen. A combined value must therefore be compared as a whole and
        /// not tested bit by bit.
        /// </summary>
        ProtectionComplete = 0x00100000,                // NSFileProtectionComplete
        ProtectionCompleteUnlessOpen = 0x00200000,      // NSFileProtectionCompleteUnlessOpen
        ProtectionCompleteUntilFirstUserAuthentication = 0x00300000, // NSFileProtectionCompleteUntilFirstUserAuthentication
        ProtectionNone = 0x00400000,                    // NSFileProtectionNone
    }

    /// <summary>
    /// Options that can be given to CreateTable to customize
    /// the table creation.
    /// </summary>
    [Flags]
    public enum CreateFlags
    {
        /// <summary>
        /// No special options for table creation.
        /// </summary>
        None = 0,

        /// <summary>
        /// Any property with the name "Id" is assumed to be a primary key.
        /// </summary>
        ImplicitPK = 0x1,

        /// <summary>
        /// Any property ending in "Id" is assumed to be an index for a foreign key relation.
        /// </summary>
        ImplicitIndex = 0x2,

        /// <summary>
        /// A primary key will be inferred and placed in the new table. It will be an autoinremented integer.
        /// This key will be inserted by the type mapping mechanism.
        /// </summary>
        AutoIncPK = 0x4,

        /// <summary>
        /// Both an implicit primary key and implicit indexes.
        /// </summary>
        AllImplicit = ImplicitPK | ImplicitIndex,
    }
}
