/*
 * Caches wrappers so that each variable, file, and volume maps to one entry keyed by a string: the
 * variable identifier, the file's qualified path, or the volume's mount path. Repeated calls for a
 * variable or a volume return the same wrapper. For files, the first IMComFile seen for a path is
 * stored, and a fresh wrapper is built around it on every call. Newly registered variables also
 * get VariableErrorEvent, which logs selected protocol errors. Close clears and nulls all three
 * maps, and only GetVariableWrapper checks for that afterwards.
 */
using Welvalia.MCom.MComSculi.Impl.Files;
using Welvalia.MCom.MComSculi.Impl.Variable;
using Welvalia.MCom.SpsMonitoring.Files;
using Welvalia.MCom.SpsMonitoring.Variable;
using Welvalia.Sculi;
using System;
using System.Collections.Generic;
using Welvalia.MCom.MComSculi.Connection;
using Welvalia.MCom.Connection;
using Welvalia.MCom.CommunicationLayer.Util;
using IVariable = Welvalia.MCom.SpsMonitoring.Variable.IVariable;
using Welvalia.MCom.Internal;
using Welvalia.MCom.ConnectionLayer.Util;
using Welvalia.MCom.ConnectionLayer.Internal.SpsProtocol;
using Welvalia.MCom.CommunicationLayer.Impl.Variable;


namespace Welvalia.MCom.MComSculi.Impl
{
    public class PeerRegistry
    {
        private System.Collections.Generic.Dictionary<string, ISculiVariable> _variableRegistry;
        private System.Collections.Generic.Dictionary<string, IMComFile> _fileRegistry;
        private System.Collections.Generic.Dictionary<string, ISculiFileProviderVolume> _volumeRegistry;
        private Object _lock = new Object();

        public PeerRegistry()
        {
            _variableRegistry = new Dictionary<string, ISculiVariable>();
            _fileRegistry = new Dictionary<string, IMComFile>();
            _volumeRegistry = new Dictionary<string, ISculiFileProviderVolume>();

        }

        public ISculiVariable GetVariableWrapper(IVariable variable, SculiVariableProviderWrapper variableProviderWrapper)
        {
            ISculiVariable result = null;

            // Serializes variable registration on this instance, so concurrent calls for one
            // identifier create a single wrapper.
            lock (this)
            {
                // Null after Close, in which case null is returned.
                if (_variableRegistry != null)
                {
                    // The identifier string is the key. Two IVariable objects with equal
                    // identifiers therefore share the first wrapper, and the error handler is
                    // attached only to the first one.
                    if (!_variableRegistry.ContainsKey(variable.Identifier.GetIdentifier()))
                    {
                        try
                        {
                            result = new SculiVariable(variable, variableProviderWrapper);
                            // Subscribing happens once per registered identifier. If the wrapper
                            // constructor throws, subscription and registration are both skipped,
                            // the error is logged, and null is returned.
                            variable.OnVariableError += VariableErrorEvent;
                            if (_variableRegistry == null)
                            {
                                return null;
                            }
                            _variableRegistry.Add(variable.Identifier.GetIdentifier(), result);
                        }
                        catch (System.Exception ex)
                        {
                            Logger.GetInstance().Error(this, "Error while registering variable at peer registry=" + ex);
                        }
                    }
                    else
                    {
                        result = _variableRegistry[variable.Identifier.GetIdentifier()];
                    }
                }

                return result;
            }
        }

        private void VariableErrorEvent(object sender, MComRuntimeError error)
        {
            // Only SpsError values are inspected; every other runtime error is ignored.
            if (error is SpsError)
            {
                SpsError myError = (SpsError)error;
                List<string> errors = myError.Response.GetParametersAsString();
                // Matches 440000b5 as an exact lowercase parameter string, which the log text
                // names as a checksum error.
                if (errors.Contains("440000b5"))
                {
                    var variable = (CommunicationLayer.Impl.Variable.Variable)sender;
                    Logger.GetInstance().Error(this, "Received checksum error, outer-com-440000B5. In case of rs232 connection please check baudrate.");
                }
                else if (myError.Response.Result == CommandResponseResult.EscapeMissing)
                {
                    var variable = (CommunicationLayer.Impl.Variable.Variable)sender;
                    Logger.GetInstance().Error(this, "Received missing escape error.");
                }
            }
        }

        public ISculiFileProviderItem GetFileItemWrapper(IMComFile file, SculiFileProviderWrapper fileProviderWrapper)
        {
            ISculiFileProviderItem result = null;
            IMComFile value;
            // The cache holds the IMComFile, not the wrapper. On a hit, a new wrapper is built
            // around the first file registered for that path, but the file-or-directory choice
            // comes from the argument's own info.
            if (!_fileRegistry.TryGetValue(file.FileInfo.Result.Path.QualifiedPath, out value))
            {
                if (file.FileInfo.Result.IsDirectory)
                    result = new SculiFileProviderDirectory(file, fileProviderWrapper, this);
                else
                {
                    result = new SculiFileProviderFile(file, fileProviderWrapper, this);
                }
                _fileRegistry.Add(file.FileInfo.Result.Path.QualifiedPath, file);
            }
            else
            {
                if (file.FileInfo.Result.IsDirectory)
                {
                    result = new SculiFileProviderDirectory(value, fileProviderWrapper, this);
                }
                else
                {
                    result = new SculiFileProviderFile(value, fileProviderWrapper, this);
                }
            }

            return result;
        }

        public ISculiFileProviderVolume GetVolumeWrapper(IVolume volume, SculiFileProviderWrapper fileProviderWrapper)
        {
            ISculiFileProviderVolume result = null;
            // Volumes are keyed by mount path, so every volume mounted on the same path shares the
            // first wrapper created.
            if (!_volumeRegistry.ContainsKey(volume.VolumeInfo.MountedOn.QualifiedPath))
            {
                result = new SculiFileProviderVolume(volume, fileProviderWrapper, this);
                _volumeRegistry.Add(volume.VolumeInfo.MountedOn.QualifiedPath, result);
            }
            else
            {
                result = _volumeRegistry[volume.VolumeInfo.MountedOn.QualifiedPath];
            }
            return result;
        }

        public void Close()
        {
            if (_variableRegistry != null)
            {
                _variableRegistry.Clear();
                _variableRegistry = null;
            }
            if (_fileRegistry != null)
            {
                _fileRegistry.Clear();
                _fileRegistry = null;
            }
            if (_volumeRegistry != null)
            {
                _volumeRegistry.Clear();
                _volumeRegistry = null;
            }
        }
    }
}
