// Stand-in for SystemWrapper's SystemInterface.* interfaces: mockable views of DateTime, the
// file system, streams and X509 certificates, with only the members the parts use.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SystemInterface
{
    public interface IDateTime
    {
        DateTime DateTimeInstance { get; }

        IDateTime Now { get; }
    }
}

namespace SystemInterface.Attributes
{
    /// <summary>Marks a class for which a factory implementing the given interface is generated.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class GenerateFactoryAttribute : Attribute
    {
        public GenerateFactoryAttribute(Type factoryInterface)
        {
            this.FactoryInterface = factoryInterface;
        }

        public Type FactoryInterface { get; }
    }
}

namespace SystemInterface.IO
{
    public interface IStream : IDisposable
    {
        Stream StreamInstance { get; }

        long Seek(long offset, SeekOrigin origin);
    }

    public interface IFileStream : IStream
    {
    }

    public interface IFile
    {
        bool Exists(string path);

        void Delete(string path);

        IFileStream Open(string path, FileMode mode);

        IFileStream OpenRead(string path);
    }

    public interface IPath
    {
        string Combine(string path1, string path2);

        string GetFullPath(string path);
    }

    public interface IDirectory
    {
        bool Exists(string path);

        void CreateDirectory(string path);
    }
}

namespace SystemInterface.Security.Certificate
{
    public interface IX509Certificate
    {
        X509ExtensionCollection Extensions { get; }

        AsymmetricAlgorithm PrivateKey { get; }

        PublicKey PublicKey { get; }

        X509Certificate2 GetCertificate();

        byte[] GetRawCertData();

        string GetRawCertDataString();

        string GetSerialNumberString();
    }

    public interface IX509CertificateFactory
    {
        IX509Certificate Create(byte[] rawData);

        IX509Certificate Create(byte[] rawData, string password);
    }

    public interface IX509Certificate2Collection
    {
    }

    public interface IX509Certificate2CollectionFactory
    {
    }

    public interface IKeyInfoX509Data
    {
    }

    public interface IKeyInfoX509DataFactory
    {
    }

    public interface IX509ChainElement
    {
    }

    public interface IX509ChainElementFactory
    {
    }

    public interface IX509ChainElementEnumerator
    {
    }

    public interface IX509ChainElementCollection
    {
    }

    public interface IX509ChainElementCollectionFactory
    {
    }

    public interface IX509Chain
    {
    }

    public interface IX509ChainFactory
    {
    }

    public interface IX509Store
    {
    }

    public interface IX509StoreFactory
    {
    }
}
