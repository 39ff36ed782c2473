/*
 * Loads a smart card's vendor minidriver library and uses it to check a PIN against the card. The
 * constructor does the setup: it looks up the driver DLL name for the card type, loads it,
 * connects to the reader, reads the card's ATR and calls the driver's CardAcquireContext. That
 * call fills a Card_Data block with the driver's function pointers, and AuthenticatePin later
 * calls through one of them. Each native resource is wrapped in a Disposable with its release
 * action. Dispose releases the driver context first, then the card connection, then the loaded
 * libraries.
 */
namespace Welvalia.Cryptography.Authentication.Smartcards
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Reactive.Disposables;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Text;
    using Welvalia.Cryptography.Authentication.Smartcards.Exceptions;
    using SystemInterface.Attributes;

    /// <summary>
    /// Minidriver implementation based on https://msdn.microsoft.com/de-de/library/cc716662.aspx.
    /// </summary>
    [GenerateFactory(typeof(IMiniDriverFactory))]
    public class MiniDriver : IMiniDriver
    {
        /// <summary>
        /// Holds one FreeLibrary action for each library loaded by LoadLibrary; it is disposed
        /// last, so the driver code stays loaded while its CardDeleteContext runs.
        /// </summary>
        private readonly CompositeDisposable handles;

        /// <summary>
        /// Starts as an empty wrapper whose dispose does nothing; it is replaced by the real
        /// connection once ConnectCard succeeds.
        /// </summary>
        private Disposable<IntPtr> cardConnection;

        /// <summary>
        /// Starts empty and is replaced only after CardAcquireContext succeeds, so Dispose calls
        /// DeleteContext only for a context that was actually created.
        /// </summary>
        private Disposable<Card_Data> cardData;

        /// <summary>
        /// Initializes a new instance of the <see cref="MiniDriver"/> class.
        /// </summary>
        /// <param name="smartcard">Smartcard</param>
        /// <param name="smartcardInvokerService">Smartcard invoker service.</param>
        public MiniDriver(
            ISmartcard smartcard,
            ISmartcardInvokerService smartcardInvokerService)
        {
            this.handles = new CompositeDisposable();
            this.cardConnection = new Disposable<IntPtr>();
            this.cardData = new Disposable<Card_Data>();

            // All native setup happens here, so a failure at any step throws out of the
            // constructor.
            this.LoadMiniDriverLibrary(smartcard.SmartcardReader.ReaderName, smartcard.CardName, smartcardInvokerService.GetCurrentSmartcardScopeContext());
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="MiniDriver"/> class.
        /// </summary>
        ~MiniDriver()
        {
            // Dispose(false) does the same native cleanup as Dispose(true), because every resource
            // held here is unmanaged.
            try
            {
                this.Dispose(false);
            }
            catch (Exception)
            {
                // Exceptions must not leave the finalizer thread.
            }
        }

        /// <summary>
        /// These delegate signatures are used to call function pointers that the driver exports or
        /// writes into Card_Data; each returns a status code that is compared with SCARD_S_SUCCESS.
        /// </summary>
        private delegate uint CardAcquireContext(IntPtr pCardData, int dwFlags);

        private delegate uint CardAuthenticatePin(IntPtr pCardData, [MarshalAs(UnmanagedType.LPWStr)] string userId, IntPtr pin, int pinLength, out uint remaining);

        private delegate uint CardDeleteContext(IntPtr pCardData);

        /// <inheritdoc />
        public void AuthenticatePin(SecureString pin)
        {
            IntPtr pCardData;
            // The stored struct is boxed and pinned for the duration of the call, so the driver
            // receives a fixed address to a copy of the card data.
            using (PinObject(this.cardData.Value, out pCardData))
            {
                var pfnCardAuthenticatePin = Marshal.GetDelegateForFunctionPointer<CardAuthenticatePin>(this.cardData.Value.pfnCardAuthenticatePin);

                // Copies the PIN into unmanaged memory as ANSI bytes; the finally block zeroes
                // this memory before freeing it.
                var pb = Marshal.SecureStringToCoTaskMemAnsi(pin);
                try
                {
                    // The PIN is passed as a pointer plus pin.Length, with "user" as the user id;
                    // the driver reports the number of remaining attempts through the out
                    // parameter.
                    var result = pfnCardAuthenticatePin(pCardData, "user", pb, pin.Length, out var remaining);
                    // A wrong PIN becomes InvalidPasswordException carrying the remaining attempt
                    // count.
                    if (result == WindowsSmartCardAuthenticationErrorCode.SCARD_W_WRONG_CHV)
                    {
                        throw new InvalidPasswordException(remaining);
                    }

                    // This specific status code is reported as CardBlockedException.
                    if (result == 0x8010006C)
                    {
                        throw new CardBlockedException();
                    }

                    // Any other non-success status is wrapped in a Win32Exception that carries the
                    // raw code.
                    if (result != WindowsSmartCardAuthenticationErrorCode.SCARD_S_SUCCESS)
                    {
                        throw new Win32Exception((int)result);
                    }
                }
                finally
                {
                    Marshal.ZeroFreeCoTaskMemAnsi(pb);
                }
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Suppressing finalization prevents the finalizer from running the same native cleanup
            // a second time.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Connect to a smart card with the specified reader and context.
        /// </summary>
        /// <param name="readerName">Reader name</param>
        /// <param name="context">Windows smartcard context</param>
        /// <returns>Opaque Windows Smartcard handle</returns>
        private static Disposable<IntPtr> ConnectCard(string readerName, IntPtr context)
        {
            // A non-success return throws, so no handle wrapper is created for a failed
            // connection.
            if (PInvoke.SCardConnect(context, readerName, 0x2, 0x3, out var handle, out var _) !=
                WindowsSmartCardAuthenticationErrorCode.SCARD_S_SUCCESS)
            {
                throw new Exception("Could not connect smart card");
            }

            // The returned wrapper disconnects on Dispose and throws if SCardDisconnect fails, so
            // that exception surfaces from MiniDriver.Dispose.
            return new Disposable<IntPtr>(handle, h =>
            {
                if (PInvoke.SCardDisconnect(handle, 0x0) != WindowsSmartCardAuthenticationErrorCode.SCARD_S_SUCCESS)
                {
                    throw new Exception("Could not disconnect smart card");
                }
            });
        }

        /// <summary>
        /// Ends the use of the <see cref="MiniDriver"/>.
        /// </summary>
        /// <param name="cardData">Minidriver card data</param>
        private static void DeleteContext(Card_Data cardData)
        {
            // The function pointer is read from the struct that CardAcquireContext filled in;
            // DeleteContext runs only as the dispose action of the cardData wrapper.
            var delegateForFunctionPointer =
                Marshal.GetDelegateForFunctionPointer<CardDeleteContext>(cardData.pfnCardDeleteContext);

            // The driver receives the address of a pinned boxed copy of the struct, not of the
            // field in MiniDriver.
            using (PinObject(cardData, out var pCardData))
            {
                if (delegateForFunctionPointer(pCardData) !=
                    WindowsSmartCardAuthenticationErrorCode.SCARD_S_SUCCESS)
                {
                    Console.WriteLine("cardDeleteContext failed");
                    throw new Exception("cardDeleteContext failed");
                }
            }
        }

        /// <summary>
        /// Gets the ATR string.
        /// </summary>
        /// <param name="context">Windows smartcard context</param>
        /// <returns>ATR string</returns>
        private static byte[] GetAtrString(IntPtr context)
        {
            // Uses a two-call pattern: the first call passes a null buffer so that only the
            // required length is written into pcbAttrLein.
            var pcbAttrLein = -1;

            // The caller passes the connected card handle here, not the context.
            PInvoke.SCardGetAttrib(context, 0x00090303, null, ref pcbAttrLein);

            // The array is sized from the length reported by the first call; the second call fills
            // it, and the array is returned with that size.
            var bufAttr = new byte[pcbAttrLein];

            PInvoke.SCardGetAttrib(
                context,
                0x00090303,
                bufAttr,
                ref pcbAttrLein);

            return bufAttr;
        }

        /// <summary>
        /// Gets the mini driver dll name.
        /// </summary>
        /// <param name="context">The smartcard context.</param>
        /// <param name="cardName">Card name</param>
        /// <returns>Filename of the minidriver library</returns>
        private static string GetMiniDriverDllName(IntPtr context, string cardName)
        {
            // The card name is sent as ASCII bytes with an explicit terminating zero.
            var pbCardName = Encoding.ASCII.GetBytes(cardName + "\0");

            const uint dwProviderId = 0x80000001;

            // As with the ATR, the first call only reports the required length into dwLen, and the
            // second call fills the buffer.
            var dwLen = -1;
            PInvoke.SCardGetCardTypeProviderName(context, pbCardName, dwProviderId, null, ref dwLen);

            //https://docs.microsoft.com/en-us/windows/win32/api/winscard/nf-winscard-scardgetcardtypeprovidernamew
            //the provided buffer must hold dwLen characters, including the terminating zero
            var buf = new byte[dwLen];

            PInvoke.SCardGetCardTypeProviderName(context, pbCardName, dwProviderId, buf, ref dwLen);
            // The reported length includes the terminator, so trailing zero characters are trimmed
            // from the decoded name.
            return Encoding.ASCII.GetString(buf).TrimEnd('\0');
        }

        /// <summary>
        /// Pin an object to memory.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="address">The address of the object.</param>
        /// <returns>Disposable, call dispose to unpin objects</returns>
        private static Disposable<GCHandle> PinObject(object obj, out IntPtr address)
        {
            // Pinning keeps the garbage collector from moving the object while native code holds
            // its address; the caller must dispose the result to free the handle.
            var hPinnedObj = GCHandle.Alloc(obj, GCHandleType.Pinned);
            address = hPinnedObj.AddrOfPinnedObject();

            // For a value type such as Card_Data, the pinned object is a boxed copy, so native
            // writes go to that box and not to the caller's variable.
            return new Disposable<GCHandle>(hPinnedObj, h => h.Free());
        }

        /// <summary>
        /// Dynamically loads unmanaged libraries.
        /// </summary>
        /// <param name="library">The library name</param>
        /// <returns>Function pointer</returns>
        private IntPtr LoadLibrary(string library)
        {
            var libraryHandle = PInvoke.LoadLibrary(library);

            // A zero handle means the load failed, and no release action is registered in that
            // case.
            if (libraryHandle == IntPtr.Zero)
            {
                throw new Exception("Failed to load library" + library);
            }

            // Registering FreeLibrary here ties the library's lifetime to MiniDriver.Dispose.
            this.handles.Add(Disposable.Create(() => PInvoke.FreeLibrary(libraryHandle)));

            return libraryHandle;
        }

        /// <summary>
        /// Loads the mini driver library.
        /// </summary>
        /// <param name="readerName">The reader name.</param>
        /// <param name="cardName">The card name.</param>
        /// <param name="context">The smartcard context.</param>
        private void LoadMiniDriverLibrary(string readerName, string cardName, IntPtr context)
        {
            // The DLL name comes from the card type registered under cardName, so the card name
            // must be known to the smart card subsystem.
            var miniDriverName = GetMiniDriverDllName(context, cardName);

            var cardAcquireContext = PInvoke.GetProcAddress(this.LoadLibrary(miniDriverName), "CardAcquireContext");

            // Connect to card
            var cardConnection = ConnectCard(readerName, context);

            // The connection is stored before the later steps run, so Dispose disconnects it even
            // if acquiring the context fails.
            this.cardConnection = cardConnection;

            var delegateForFunctionPointer =
                Marshal.GetDelegateForFunctionPointer<CardAcquireContext>(cardAcquireContext);

            // Crypt32's memory functions are given to the driver as its allocator callbacks in
            // Card_Data.
            var cryptLib = this.LoadLibrary("Crypt32.dll");

            var bufAttr = GetAtrString(cardConnection.Value);

            Disposable<GCHandle> hPinnedCardName;
            // The card name string and the ATR buffer stay pinned only during CardAcquireContext,
            // because their addresses are written into the struct the driver reads.
            using (hPinnedCardName = PinObject(cardName, out _))
            {
                Disposable<GCHandle> hPinnedBuffer;
                using (hPinnedBuffer = PinObject(bufAttr, out _))
                {
                    Disposable<GCHandle> hPinnedStruct;
                    // Card_Data fields that are not set here keep their default zero values until
                    // the driver fills in its function pointers.
                    using (hPinnedStruct = PinObject(
                               new Card_Data
                               {
                                   hSCardCtx = context,
                                   dwVersion = 0x00000007,
                                   hScard = cardConnection.Value,
                                   pfnCspAlloc = PInvoke.GetProcAddress(cryptLib, "CryptMemAlloc"),
                                   pfnCspReAlloc = PInvoke.GetProcAddress(cryptLib, "CryptMemRealloc"),
                                   pfnCspFree = PInvoke.GetProcAddress(cryptLib, "CryptMemFree"),
                                   pwszCardName = hPinnedCardName.Value.AddrOfPinnedObject(),
                                   pbAtr = hPinnedBuffer.Value.AddrOfPinnedObject(),
                                   cbAtr = bufAttr.Length
                               },
                               out var pStruct))
                    {
                        // The driver writes its function table into the pinned boxed struct
                        // through pStruct.
                        if (delegateForFunctionPointer(
                                pStruct,
                                0x00000000) != WindowsSmartCardAuthenticationErrorCode.SCARD_S_SUCCESS)
                        {
                            throw new Exception("cardAcquireContext failed");
                        }

                        // Casting Target copies the filled-in struct out of the box, so cardData
                        // holds the driver's function pointers after the pins are released.
                        this.cardData = new Disposable<Card_Data>((Card_Data)hPinnedStruct.Value.Target, DeleteContext);
                    }
                }
            }
        }

        /// <inheritdoc cref="IDisposable.Dispose"/>
        protected virtual void Dispose(bool disposing)
        {
            // Each field is swapped for an empty wrapper before its old value is disposed, so a
            // second Dispose call finds no-op wrappers for the context and the connection.
            var data = this.cardData;
            this.cardData = new Disposable<Card_Data>();
            // The driver context is deleted before the card is disconnected, because the context
            // was created with that card handle.
            data.Dispose();

            var connection = this.cardConnection;
            this.cardConnection = new Disposable<IntPtr>();
            connection.Dispose();

            // Libraries are freed last, because releasing the context above calls code inside the
            // minidriver DLL.
            this.handles.Dispose();
        }

        /// <summary>
        /// Struct that contains the <see cref="MiniDriver"/> data.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1307:Accessible fields should begin with upper-case letter", Justification = "Reviewed. Suppression is OK here.")]
        [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1214:Readonly fields should appear before non-readonly fields", Justification = "Fields order is important")]
        [StructLayout(LayoutKind.Sequential)]
        private struct Card_Data : IDisposable
        {
            /// <summary>
            /// Native code reads and writes this struct, so the order of the sequential fields must
            /// not change.
            /// </summary>
            public int dwVersion;

            public IntPtr pbAtr;

            public int cbAtr;

            public IntPtr pwszCardName;

            public IntPtr pfnCspAlloc;

            public IntPtr pfnCspReAlloc;

            public IntPtr pfnCspFree;

            /// <summary>
            /// The fields marked readonly are not set from managed code; the driver fills them
            /// through the struct's address.
            /// </summary>
            public readonly IntPtr pfnCspCacheAddFile;

            public readonly IntPtr pfnCspCacheLookupFile;

            public readonly IntPtr pfnCspCacheDeleteFile;

            public readonly IntPtr pvCacheContext;

            public readonly IntPtr pfnCspPadData;

            public IntPtr hSCardCtx;

            public IntPtr hScard;

            public readonly IntPtr pvVendorSpecific;

            public readonly IntPtr pfnCardDeleteContext;

            public readonly IntPtr pfnCardQueryCapabilities;

            public readonly IntPtr pfnCardDeleteContainer;

            public readonly IntPtr pfnCardCreateContainer;

            public readonly IntPtr pfnCardGetContainerInfo;

            public readonly IntPtr pfnCardAuthenticatePin;

            public readonly IntPtr pfnCardGetChallenge;

            public readonly IntPtr pfnCardAuthenticateChallenge;

            public readonly IntPtr pfnCardUnblockPin;

            public readonly IntPtr pfnCardChangeAuthenticator;

            public readonly IntPtr pfnCardDeauthenticate;

            public readonly IntPtr pfnCardCreateDirectory;

            public readonly IntPtr pfnCardDeleteDirectory;

            public readonly IntPtr pvUnused3;

            public readonly IntPtr pvUnused4;

            public readonly IntPtr pfnCardCreateFile;

            public readonly IntPtr pfnCardReadFile;

            public readonly IntPtr pfnCardWriteFile;

            public readonly IntPtr pfnCardDeleteFile;

            public readonly IntPtr pfnCardEnumFiles;

            public readonly IntPtr pfnCardGetFileInfo;

            public readonly IntPtr pfnCardQueryFreeSpace;

            public readonly IntPtr pfnCardQueryKeySizes;

            public readonly IntPtr pfnCardSignData;

            public readonly IntPtr pfnCardRSADecrypt;

            public readonly IntPtr pfnCardConstructDHAgreement;

            public readonly IntPtr pfnCardDeriveKey;

            public readonly IntPtr pfnCardDestroyDHAgreement;

            public readonly IntPtr pfnCspGetDHAgreement;

            public readonly IntPtr pfnCardGetChallengeEx;

            public readonly IntPtr pfnCardAuthenticateEx;

            public readonly IntPtr pfnCardChangeAuthenticatorEx;

            public readonly IntPtr pfnCardDeauthenticateEx;

            public readonly IntPtr pfnCardGetContainerProperty;

            public readonly IntPtr pfnCardSetContainerProperty;

            public readonly IntPtr pfnCardGetProperty;

            public readonly IntPtr pfnCardSetProperty;

            public readonly IntPtr pfnCspUnpadData;

            public readonly IntPtr pfnMDImportSessionKey;

            public readonly IntPtr pfnMDEncryptData;

            public readonly IntPtr pfnCardImportSessionKey;

            public readonly IntPtr pfnCardGetSharedKeyHandle;

            public readonly IntPtr pfnCardGetAlgorithmProperty;

            public readonly IntPtr pfnCardGetKeyProperty;

            public readonly IntPtr pfnCardSetKeyProperty;

            public readonly IntPtr pfnCardDestroyKey;

            public readonly IntPtr pfnCardProcessEncryptedData;

            public readonly IntPtr pfnCardCreateContainerEx;

            public void Dispose()
            {
                // This only suppresses finalization and releases nothing; the driver context is
                // released through DeleteContext.
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Pairs a value with the action that releases it, so native handles can be disposed like
        /// managed objects.
        /// </summary>
        private class Disposable<T> : IDisposable
        {
            private readonly Action<T> dispose;

            private readonly T value;

            /// <summary>
            /// Initializes a new instance of the <see cref="Disposable{T}"/> class.
            /// </summary>
            public Disposable()
            {
                // The parameterless form holds the default value of T and a release action that
                // does nothing; it serves as an empty placeholder.
                this.dispose = _ =>
                    { };
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="Disposable{T}"/> class.
            /// </summary>
            /// <param name="value">Value to decorate.</param>
            /// <param name="dispose">Dispose method.</param>
            public Disposable(T value, Action<T> dispose)
            {
                this.dispose = dispose;
                this.value = value;
            }

            /// <summary>
            /// Gets the disposable value.
            /// </summary>
            public T Value
            {
                get
                {
                    return this.value;
                }
            }

            /// <inheritdoc />
            public void Dispose()
            {
                // Each call runs the release action again, because nothing records that the value
                // was already released.
                this.dispose(this.Value);
            }
        }
    }
}
