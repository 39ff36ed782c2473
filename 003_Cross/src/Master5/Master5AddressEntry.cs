/*
 * Data record for one discovered master-5 address; ToString joins Url, MachineSerialId and Liuid
 * with commas and leaves out LastSeen.
 */
using System;

namespace Cross.Master5
{
    public class Master5AddressEntry
    {
        public string Url { get; set; }
        public string MachineSerialId { get; set; }
        public string Liuid { get; set; }
        public DateTime LastSeen { get; set; }

        public override string ToString()
        {
            return $"{Url}, {MachineSerialId}, {Liuid}";
        }
    }
}
