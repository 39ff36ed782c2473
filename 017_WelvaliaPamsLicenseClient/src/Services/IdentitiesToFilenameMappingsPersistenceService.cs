/*
 * Keeps a list of mappings from a file-owner and license-owner identity pair to a license
 * filename, and reads and writes both that list and license files under one storage directory.
 * Mappings are loaded with GetMappings, changed in memory with AddMapping and DeleteMapping, and
 * written back only by PersistMappings, which replaces the whole XML list file. A null license
 * owner is a key of its own: it matches only mappings whose license owner is also null. License
 * files are written through the XML serialization service, choosing legacy or namespaced output
 * from the signature's canonicalization algorithm.
 */
using JetBrains.Annotations;
using Welvalia.Aspects;
using Welvalia.Pams.License.Client.Exceptions;
using Welvalia.Pams.License.Exceptions;
using Welvalia.Pams.License.Services.Contracts;
using PostSharp.Patterns.Contracts;
using NotNullAttribute = PostSharp.Patterns.Contracts.NotNullAttribute;
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalia.Identity;
using SystemInterface.IO;

namespace Welvalia.Pams.License.Client.Services
{
    public class IdentitiesToFilenameMappingsPersistenceService : Contracts.IIdentitiesToFilenameMappingsPersistenceService
    {
        /// <summary>
        /// Name of the XML list file, combined with the storage path by both GetMappings and
        /// PersistMappings.
        /// </summary>
        public const string MappingsListFileName = "IdentitiesToFilenameMappings.xml";

        private readonly IFile fileWrap;
        private readonly IPath pathWrap;
        private readonly string storagePath;
        private readonly IXmlSerializationService xmlSerializerService;

        [EntryPoint]
        public IdentitiesToFilenameMappingsPersistenceService([NotNull] [Required] string storagePath,
            [NotNull] [Required] IPath pathWrap, [NotNull] [Required] IFile fileWrap,
            [NotNull] [Required] IXmlSerializationService xmlSerializerService)
        {
            this.storagePath = storagePath;
            this.pathWrap = pathWrap;
            this.fileWrap = fileWrap;
            this.xmlSerializerService = xmlSerializerService;
        }

        [EntryPoint]
        public string AddMapping([NotNull] [Required] IList<IIdentitiesToFilenameMapping> mappings,
            [NotNull] [Required] IdentityBase fileOwner, [CanBeNull] IdentityBase licenseOwner,
            [NotNull] [Required] string filename)
        {
            // Refuses a second mapping for the same pair, which keeps the single-match rule that
            // GetMapping and MappingExists depend on through SingleOrDefault.
            if (MappingExists(mappings, fileOwner, licenseOwner))
                throw new MappingAlreadyExistingException();

            var newMapping = new IdentitiesToFilenameMapping
            {
                FileOwner = fileOwner,
                LicenseOwner = licenseOwner,
                Filename = filename
            };

            // Only the in-memory list changes; the stored XML file stays as it was until
            // PersistMappings is called with this list.
            mappings.Add(newMapping);

            return newMapping.Filename;
        }

        [EntryPoint]
        [DoesNotLogAspect]
        public void DeleteLicenseFile([NotNull] [Required] string filePath)
        {
            var fullFilePath = pathWrap.Combine(storagePath, filePath);

            fileWrap.Delete(fullFilePath);
        }

        [EntryPoint]
        public void DeleteMapping([NotNull] [Required] IList<IIdentitiesToFilenameMapping> mappings,
            [NotNull] [Required] IdentityBase fileOwner, [CanBeNull] IdentityBase licenseOwner)
        {
            // GetMapping throws NoMatchingLicenseFileException when the pair is absent, so Remove
            // only runs for a mapping that was found; the license file itself is not deleted here.
            var mappingToDelete = GetMapping(mappings, fileOwner, licenseOwner);

            mappings.Remove(mappingToDelete);
        }

        [EntryPoint]
        public IIdentitiesToFilenameMapping GetMapping(
            [NotNull] [Required] IEnumerable<IIdentitiesToFilenameMapping> mappings,
            [NotNull] [Required] IdentityBase fileOwner, [CanBeNull] IdentityBase licenseOwner)
        {
            var mappingsList = mappings.ToList();

            // With a licenseOwner both identities must be equal; with null only a mapping whose
            // LicenseOwner is null matches, so a lookup for (A, null) does not find a stored (A,
            // B). SingleOrDefault throws InvalidOperationException if two mappings match.
            var matchingMapping = licenseOwner != null
                ? mappingsList.SingleOrDefault(mapping =>
                    fileOwner.Equals(mapping.FileOwner) && licenseOwner.Equals(mapping.LicenseOwner))
                : mappingsList.SingleOrDefault(mapping =>
                    fileOwner.Equals(mapping.FileOwner) && mapping.LicenseOwner == null);

            if (matchingMapping == null)
                throw new NoMatchingLicenseFileException(
                    $"No license file matching the specified fileOwner-licenseOwner pair were found.");

            return matchingMapping;
        }

        public IList<IIdentitiesToFilenameMapping> GetMappings()
        {
            try
            {
                var fullMappingsPath = pathWrap.Combine(storagePath, MappingsListFileName);

                // A missing list file is not an error and yields a new empty list, so a fresh
                // storage directory starts with no mappings.
                if (fileWrap.Exists(fullMappingsPath))
                {
                    try
                    {
                        using (var mappingsFileStream = fileWrap.OpenRead(fullMappingsPath))
                        {
                            var mappings = xmlSerializerService.Deserialize<List<IdentitiesToFilenameMapping>>(
                                mappingsFileStream);

                            // Deserialized as the concrete List<IdentitiesToFilenameMapping>, then
                            // copied into a new list typed by the interface.
                            return mappings.Cast<IIdentitiesToFilenameMapping>().ToList();
                        }
                    }
                    catch (System.IO.IOException ex)
                    {
                        // Read and deserialization failures both surface as
                        // CannotReadFileException, with the original exception passed in.
                        throw new CannotReadFileException(ex);
                    }
                    catch (System.Runtime.Serialization.SerializationException ex)
                    {
                        throw new CannotReadFileException(ex);
                    }
                }
                else
                {
                    return new List<IIdentitiesToFilenameMapping>();
                }
            }
            catch (System.IO.PathTooLongException ex)
            {
                // Covers a too-long path raised outside the inner try, such as by Combine or
                // Exists; PathTooLongException derives from IOException, so when OpenRead raises
                // it the inner handler takes it instead.
                throw new CannotReadFileException(ex);
            }
        }

        [EntryPoint]
        public bool MappingExists([NotNull] [Required] IEnumerable<IIdentitiesToFilenameMapping> mappings,
            [NotNull] [Required] IdentityBase fileOwner, [CanBeNull] IdentityBase licenseOwner)
        {
            // Same matching rule as GetMapping, but returns false instead of throwing when nothing
            // matches; here Equals is called on each stored FileOwner rather than on fileOwner.
            return licenseOwner != null
                ? mappings.SingleOrDefault(mapping =>
                    mapping.FileOwner.Equals(fileOwner) && licenseOwner.Equals(mapping.LicenseOwner)) != null
                : mappings.SingleOrDefault(mapping =>
                    mapping.FileOwner.Equals(fileOwner) && mapping.LicenseOwner == null) != null;
        }

        [EntryPoint]
        public void PersistMappings([NotNull] [Required] IEnumerable<IIdentitiesToFilenameMapping> mappings)
        {
            var fullMappingsPath = pathWrap.Combine(storagePath, MappingsListFileName);

            // FileMode.Create truncates an existing list file, so every call rewrites the complete
            // list.
            using (var fs = fileWrap.Open(fullMappingsPath, System.IO.FileMode.Create))
            {
                // Every element must be the concrete IdentitiesToFilenameMapping or Cast throws
                // InvalidCastException; null is passed where WriteLicenseFile passes a namespace.
                xmlSerializerService.Serialize(fs, mappings.Cast<IdentitiesToFilenameMapping>().ToList(), null);
            }
        }

        [EntryPoint]
        public void WriteLicenseFile([NotNull] [Required] ILicenseFile licenseFile, [NotNull] [Required] string filename,
            bool overwriteIfExists = false)
        {
            var fullFilePath = pathWrap.Combine(storagePath, filename);

            // CreateNew makes Open throw an IOException when the file already exists, so replacing
            // a license file requires overwriteIfExists set to true.
            var fileMode = overwriteIfExists ? System.IO.FileMode.Create : System.IO.FileMode.CreateNew;

            using (var fileStream = fileWrap.Open(fullFilePath, fileMode))
            {
                // Files whose signature is not in exclusive canonicalization go through
                // LegacySerialize; the rest are serialized with LicenseServiceNamespace.
                if (IsOldLicenseFile(licenseFile))
                {
                    xmlSerializerService.LegacySerialize(fileStream, licenseFile);
                }
                else
                {
                    xmlSerializerService.Serialize(fileStream, licenseFile, LicenseFile.LicenseServiceNamespace);
                }
            }
        }

        [DoesNotLogAspect]
        private bool IsOldLicenseFile([NotNull] [Required] ILicenseFile licenseFile)
        {
            // Any algorithm string other than the exclusive XML canonicalization URI counts as
            // old, including one differing only in case, because != compares ordinally.
            return licenseFile.Signature.SignedInfo.CanonicalizationMethod.Algorithm != "http://www.w3.org/2001/10/xml-exc-c14n#";
        }
    }
}
