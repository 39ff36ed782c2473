// Stand-in for SystemWrapper's SystemWrapper.* classes: each wrapper hands every call on to the
// framework type it wraps (DateTime, File, Path, Directory, streams, X509 certificates).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SystemInterface;
using SystemInterface.IO;
using SystemInterface.Security.Certificate;

namespace SystemWrapper
{
    public class DateTimeWrap : IDateTime
    {
        public DateTimeWrap()
            : this(DateTime.MinValue)
        {
        }

        public DateTimeWrap(DateTime dateTime)
        {
            this.DateTimeInstance = dateTime;
        }

        public DateTime DateTimeInstance { get; }

        public IDateTime Now => new DateTimeWrap(DateTime.Now);
    }
}

namespace SystemWrapper.IO
{
    public class StreamWrap : IStream
    {
        public StreamWrap(Stream stream)
        {
            this.StreamInstance = stream;
        }

        public Stream StreamInstance { get; }

        public long Seek(long offset, SeekOrigin origin) => this.StreamInstance.Seek(offset, origin);

        public void Dispose() => this.StreamInstance.Dispose();
    }

    public class FileStreamWrap : StreamWrap, IFileStream
    {
        public FileStreamWrap(FileStream fileStream)
            : base(fileStream)
        {
        }
    }

    public class MemoryStreamWrap : StreamWrap
    {
        public MemoryStreamWrap()
            : base(new MemoryStream())
        {
        }
    }

    public class FileWrap : IFile
    {
        public bool Exists(string path) => File.Exists(path);

        public void Delete(string path) => File.Delete(path);

        public IFileStream Open(string path, FileMode mode) => new FileStreamWrap(File.Open(path, mode));

        public IFileStream OpenRead(string path) => new FileStreamWrap(File.OpenRead(path));
    }

    public class PathWrap : IPath
    {
        public string Combine(string path1, string path2) => Path.Combine(path1, path2);

        public string GetFullPath(string path) => Path.GetFullPath(path);
    }

    public class DirectoryWrap : IDirectory
    {
        public bool Exists(string path) => Directory.Exists(path);

        public void CreateDirectory(string path) => Directory.CreateDirectory(path);
    }
}

namespace SystemWrapper.Security.Certificate
{
    public class X509CertificateWrap : IX509Certificate
    {
        private readonly X509Certificate2 certificate;

        public X509CertificateWrap(X509Certificate2 certificate)
        {
            this.certificate = certificate;
        }

        public X509ExtensionCollection Extensions => this.certificate.Extensions;

        public AsymmetricAlgorithm PrivateKey => this.certificate.PrivateKey;

        public PublicKey PublicKey => this.certificate.PublicKey;

        public X509Certificate2 GetCertificate() => this.certificate;

        public byte[] GetRawCertData() => this.certificate.GetRawCertData();

        public string GetRawCertDataString() => this.certificate.GetRawCertDataString();

        public string GetSerialNumberString() => this.certificate.GetSerialNumberString();

    }

    public class X509CertificateFactory : IX509CertificateFactory
    {
        public IX509Certificate Create(byte[] rawData) => new X509CertificateWrap(new X509Certificate2(rawData));

        public IX509Certificate Create(byte[] rawData, string password) => new X509CertificateWrap(new X509Certificate2(rawData, password));
    }

    /// <summary>The certificate factory the parts create with file and path wrappers; they only create certificates from bytes.</summary>
    public class X509CertificateFactoryWrap : X509CertificateFactory
    {
        public X509CertificateFactoryWrap(IFile file, IPath path)
        {
        }
    }

    // The wrappers below are only registered with the container by the licence client; the parts call
    // none of their members, so they have none.
    public class X509Certificate2CollectionWrap : IX509Certificate2Collection
    {
    }

    public class X509Certificate2CollectionFactory : IX509Certificate2CollectionFactory
    {
    }

    public class KeyInfoX509DataWrap : IKeyInfoX509Data
    {
    }

    public class KeyInfoX509DataFactoryWrap : IKeyInfoX509DataFactory
    {
    }

    public class X509ChainElementWrap : IX509ChainElement
    {
    }

    public class X509ChainElementFactory : IX509ChainElementFactory
    {
    }

    public class X509ChainElementEnumeratorWrap : IX509ChainElementEnumerator
    {
    }

    public class X509ChainElementCollectionWrap : IX509ChainElementCollection
    {
    }

    public class X509ChainElementCollectionFactory : IX509ChainElementCollectionFactory
    {
    }

    public class X509ChainWrap : IX509Chain
    {
    }

    public class X509ChainFactory : IX509ChainFactory
    {
    }

    public class X509StoreWrap : IX509Store
    {
    }

    public class X509StoreFactory : IX509StoreFactory
    {
    }
}
