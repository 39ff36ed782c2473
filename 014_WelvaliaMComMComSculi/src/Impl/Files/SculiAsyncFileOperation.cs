/*
 * Holds the progress and outcome of one asynchronous file operation for COM clients: setter
 * methods store file info, sizes, elapsed time and status, and the read-only properties return
 * them. Abort marks the operation aborted and, if a CancellationTokenSource was attached
 * beforehand, also cancels it so the running work can observe the request.
 */
using Welvalia.MCom.SpsMonitoring.Files;
using Welvalia.Sculi;
using System.Threading;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Impl.Files
{
    [Guid("41AA15BA-CABE-4D75-91F8-6876B52DC4C1")]
    [ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    class SculiAsyncFileOperation : ISculiAsyncFileOperation
    {
        /// <summary>
        /// These fields hold size, time and status for this instance only. Creating
        /// a new instance resets size and status for that instance.
        /// </summary>
        private ulong _currentSize = 0;
        private ulong _totalSize = 0;
        uint _elapsedTime = 0;
        private TSculiAsyncFileOperationStatus _fileOperationState;
        private CancellationTokenSource _cancellationTokenSource;
        private string _fileName;
        private string _fullPath;

        public SculiAsyncFileOperation()
        {
            // A new operation reports efoRunning from creation, before any setter is called.
            _fileOperationState = TSculiAsyncFileOperationStatus.efoRunning;
            _currentSize = 0;
            _totalSize = 0;
        }

        public void SetFileInfo(ControllerPath controllerPath)
        {
            _fileName = controllerPath.Name;
            _fullPath = controllerPath.QualifiedPath;
        }

        /// <summary>
        /// With a plain string, FileName and FullPath both return the same text, unlike the
        /// ControllerPath overload which stores name and qualified path separately.
        /// </summary>
        public void SetFileInfo(string controllerPath)
        {
            _fileName = controllerPath;
            _fullPath = controllerPath;
        }

        public string FileName()
        {
            return _fileName;
        }

        public string FullPath()
        {
            return _fullPath;
        }

        public void Abort()
        {
            // The status becomes efoAborted even when no token source is attached; only the cancel
            // call depends on it.
            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Cancel();
            }
            _fileOperationState = TSculiAsyncFileOperationStatus.efoAborted;
        }

        /// <summary>
        /// The last call wins, so a later SetStatus can replace efoAborted.
        /// </summary>
        public void SetStatus(TSculiAsyncFileOperationStatus status)
        {
            _fileOperationState = status;
        }

        public TSculiAsyncFileOperationStatus Status
        {
            get { return _fileOperationState; }
        }

        public ulong TotalSize
        {
            get { return _totalSize; }
        }

        public ulong CurrentSize
        {
            get { return _currentSize; }
        }

        public uint ElapsedTime 
        {
            get { return _elapsedTime; }
        }

        public CancellationTokenSource CancellationTokenSource
        {
            set { _cancellationTokenSource = value; }
            get { return _cancellationTokenSource; }
        }

        public void SetCurrentSize(long currentSize)
        {
            // The long value is cast to ulong, so callers pass sizes of zero or more.
            _currentSize = (ulong) currentSize;
        }

        public void SetTotalSize(long totalSize)
        {
            _totalSize = (ulong) totalSize;
        }

        public void SetElapsedTime(uint time)
        {
            _elapsedTime = time;
        }
    }
}
