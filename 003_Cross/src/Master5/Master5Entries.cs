/*
 * Tracks master-5 devices by URL in a dictionary guarded by a single lock. Update adds a new URL
 * or refreshes an existing one. GetEntries returns a snapshot array holding only entries seen
 * within the last 120 seconds, and expired entries stay in the dictionary until Clear.
 * GetLastUpdateTime reports when the set of known devices last changed, not when one was last
 * seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Splat;

namespace Cross.Master5
{
    public class Master5Entries : IEnableLogger
    {
        private readonly Dictionary<string, Master5AddressEntry> _entries = new Dictionary<string, Master5AddressEntry>();
        private readonly object _lock = new object();
        /// <summary>
        /// Starts at construction time and advances only when an entry is added or replaced, so a
        /// plain refresh or Clear leaves it unchanged.
        /// </summary>
        private DateTime _lastUpdateTime = DateTime.Now;

        /// <summary>
        /// Duration time since last update in seconds - after that time master 5 is cosidered as removed 
        /// </summary>
        private const double ForgetAfterSeconds = 120.0;
        
        /// <summary>
        /// The URL is the dictionary key and is compared case-sensitively; a null URL makes
        /// ContainsKey throw ArgumentNullException.
        /// </summary>
        public void Update(string url, string machineId, string liuid)
        {
            this.Log().Debug("Updating master-5 list with: {0}, {1}, {2}", url, machineId, liuid);
            lock (_lock)
            {
                if (_entries.ContainsKey(url))
                {
                    UpdateEntry(url, machineId, liuid);
                }
                else
                {
                    AddEntry(url, machineId, liuid);
                }
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                _entries.Clear();
            }
        }

        public Master5AddressEntry[] GetEntries()
        {
            lock (_lock)
            {
                var currentTime = DateTime.Now;
                // For example, an entry last seen at 10:00:00 is returned while the current time
                // is before 10:02:00 and is omitted from then on.
                return _entries.Values.ToList().Where(item => item.LastSeen.AddSeconds(ForgetAfterSeconds) > currentTime).ToArray();
            }
        }

        public DateTime GetLastUpdateTime()
        {
            lock (_lock)
            {
                return _lastUpdateTime;
            }
        }

        private void AddEntry(string url, string machineId, string liuid)
        {
            _entries[url] = new Master5AddressEntry
            {
                Url = url,
                MachineSerialId = machineId,
                Liuid = liuid,
                LastSeen = DateTime.Now,
            };

            _lastUpdateTime = DateTime.Now;
        }

        /// <summary>
        /// If the serial or LIUID changed, the entry is replaced with a fresh object, so arrays
        /// returned earlier keep the old one; otherwise only LastSeen moves forward.
        /// </summary>
        private void UpdateEntry(string url, string machineId, string liuid)
        {
            var entry = _entries[url];
            if (entry.MachineSerialId != machineId || entry.Liuid != liuid)
            {
                _entries.Remove(url);
                AddEntry(url, machineId, liuid);
                _lastUpdateTime = DateTime.Now;
            }
            else
            {
                entry.LastSeen = DateTime.Now;
            }
        }

        public override string ToString()
        {
            var result = new StringBuilder();
            result.AppendLine("Master5 Entries: " + _entries.Count);
            lock (_lock)
            {
                foreach (var item in _entries)
                {
                    result.AppendLine("Entry: " + item.Key + " value: " + item.Value);
                }
            }
            
            return result.ToString();
        }
    }
}
