// Stand-in for the COM stream (IStream) over a recorded file that the Sculi host hands to an
// offline plug-in's Load. Reading is all that Load does; the other members are not supported.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace SculiHost
{
    public class FileIStream : IStream
    {
        private readonly Stream _file;

        public FileIStream(Stream file)
        {
            _file = file;
        }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            int read = _file.Read(pv, 0, cb);
            if (pcbRead != IntPtr.Zero)
            {
                Marshal.WriteInt32(pcbRead, read);
            }
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten) { throw NotSupported(); }
        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) { throw NotSupported(); }
        public void SetSize(long libNewSize) { throw NotSupported(); }
        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { throw NotSupported(); }
        public void Commit(int grfCommitFlags) { throw NotSupported(); }
        public void Revert() { throw NotSupported(); }
        public void LockRegion(long libOffset, long cb, int dwLockType) { throw NotSupported(); }
        public void UnlockRegion(long libOffset, long cb, int dwLockType) { throw NotSupported(); }
        public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag) { throw NotSupported(); }
        public void Clone(out IStream ppstm) { throw NotSupported(); }

        private static Exception NotSupported()
        {
            return new NotSupportedException("The Sculi host stand-in's file stream only reads.");
        }
    }
}
