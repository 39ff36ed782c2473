namespace Welvalia.MCom.Webservice
{
    /// <summary>
    /// One process data packet as the web service lists it; times are text.
    /// </summary>
    public class ProzessDataItem
    {
        public string Uuid { get; set; }

        public string OperationMode { get; set; }

        public string StartTime { get; set; }

        public string StopTime { get; set; }
    }
}
