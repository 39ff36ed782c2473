/*
 * Holds process-wide developer switches in static properties and round-trips them through a stream
 * as XML via DataContractSerializer. WriteSettings copies the current static values into a
 * DevelopersSettingsModel and serializes it. ReadSettings deserializes one and copies its values
 * back, which is the only way the privately set properties change after startup. WaitAsync lets
 * callers insert the configured artificial delay. The static defaults are the same values the
 * model constructor sets.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace Cross.Developer
{
    public static class DeveloperSettings
    {
        public static bool IsDeveloperRole { get; private set; } = true;

        public static bool ShowPerformance { get; set; } = false;

        public static bool RestoreStateSet { get; set; } = false;

        public static int DelayInMilliseconds { get; private set; } = 0;

        public static int ConnectionRetries { get; private set; } = 0;

        public static bool IsTestPageVisible { get; private set; } = false;

        public static async Task WaitAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // With the default 0, or any negative value read from a stream, no delay happens and
            // the method completes synchronously; if the token is cancelled during the delay,
            // Task.Delay throws an OperationCanceledException.
            if (DelayInMilliseconds > 0)
            {
                await Task.Delay(DelayInMilliseconds, cancellationToken);
            }
        }

        public static void WriteSettings(Stream stream)
        {
            var serializer = new DataContractSerializer(typeof(DevelopersSettingsModel));
            var developerSettings = new DevelopersSettingsModel
            {
                IsDeveloperRole = IsDeveloperRole,
                ShowPerformance = ShowPerformance,
                DelayInMilliseconds = DelayInMilliseconds,
                ConnectionRetries = ConnectionRetries,
                IsTestPageVisible = IsTestPageVisible
            };
            // Writes the current static values.
            serializer.WriteObject(stream, developerSettings);
        }

        /// <summary>
        /// The stream must hold an object matching this data contract, such as one written by
        /// WriteSettings. The values are then assigned one property at a time, and RestoreStateSet
        /// is not part of the model, so it keeps its current value.
        /// </summary>
        public static void ReadSettings(Stream stream)
        {
            var serializer = new DataContractSerializer(typeof(DevelopersSettingsModel));
            var developerSettings = (DevelopersSettingsModel)serializer.ReadObject(stream);

            IsDeveloperRole = developerSettings.IsDeveloperRole;
            ConnectionRetries = developerSettings.ConnectionRetries;
            DelayInMilliseconds = developerSettings.DelayInMilliseconds;
            ShowPerformance = developerSettings.ShowPerformance;
            IsTestPageVisible = developerSettings.IsTestPageVisible;
        }
    }

    [DataContract(Namespace = "")]
    public class DevelopersSettingsModel
    {
        [DataMember]
        public bool IsDeveloperRole { get; set; }

        [DataMember]
        public bool ShowPerformance { get; set; }

        [DataMember]
        public int DelayInMilliseconds { get; set; }

        [DataMember]
        public int ConnectionRetries { get; set; }

        [DataMember]
        public bool IsTestPageVisible { get; set; }

        public DevelopersSettingsModel()
        {
            IsDeveloperRole = true;
            ShowPerformance = false;
            DelayInMilliseconds = 0;
            ConnectionRetries = 0;
            IsTestPageVisible = false;
        }
    }
}
