/*
 * Parses a colon-separated LIUID string into named machine and controller fields. The constructor
 * splits the text on ':' and picks a layout from the first part and the part count. Each Parse
 * method then assigns parts in order, marking the result incomplete first and valid only after its
 * last field. Input that matches no layout leaves every field null, IsValid false and Version at
 * its default V1. ToString returns the text exactly as given.
 */
using System;
using System.Linq;
using Cross.Enums;

namespace Cross.Master5
{
    public class Liuid
    {
        /// <summary>
        /// Returns "Undefined" when ControllerSerialNumber is null or empty, which holds for both
        /// short layouts because they never set it; otherwise it returns the machine serial number,
        /// not the controller one.
        /// </summary>
        public string MasterId
        {
            get
            {
                if(string.IsNullOrEmpty(this.ControllerSerialNumber))
                {
                    return "Undefined";
                }
              
                return this.MachineSerialNumber;
            }
        }

        /// <summary>
        /// True only after one of the Parse methods has assigned its last field.
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// Has a public setter, so callers can change it after parsing; the parsers set it true on
        /// entry and false on success.
        /// </summary>
        public bool IsIncomplete { get; set; }

        /// <summary>
        /// The six-part layout never sets this, so there it stays V1, the enum's default.
        /// </summary>
        public LiuidVersionEnum Version { get; private set; }

        /// <summary>
        /// The first part, such as PME1.ID or PME1.ID2; null for the six-part layout.
        /// </summary>
        public string LiuidFormatId { get; private set; }

        public string MachineClass { get; private set; }
        
        public string MachineType { get; private set; }

        public string SpecificType { get; private set; }

        public string MachineSerialNumber { get; private set; }

        public string ControllerClass { get; private set; }

        public string ControllerType { get; private set; }

        public string ControllerSerialNumber { get; private set; }

        public string SystemSwVersion { get; private set; }

        public string SwProjectIdNumber { get; private set; }

        public string SwProjectIndexNumber { get; private set; }

        /// <summary>
        /// OemName and MachineTypeSeries are filled only by the 13-part V2 layout.
        /// </summary>
        public string OemName { get; private set; }

        public string MachineTypeSeries { get; private set; }

        /// <summary>
        /// A null or empty input leaves the object unparsed, and ToString then returns that same
        /// input.
        /// </summary>
        public Liuid(string liuid)
        {
            _liuid = liuid;

            if (string.IsNullOrEmpty(_liuid))
            {
                return;
            }

            var liuidParts = _liuid.Split(':');

            if (liuidParts.Length < 1)
            {
                return;
            }

            var versionId = liuidParts.First();

            var partCount = liuidParts.Length;

            // Format ids are compared ordinally and case-sensitively, and each one needs its exact
            // part count: PME1.ID with 11 parts is V1, and PME1.ID2 with 13 parts is V2. For
            // example, PME1.ID2 followed by 10 more parts matches no branch and stays unparsed.
            if(versionId.Equals("PME1.ID") && partCount == 11)
            {
                ParseV1(liuidParts);
            }
            else if(versionId.Equals("PME1.ID2") && partCount == 13)
            {
                ParseV2(liuidParts);
            }
            else if((versionId.Equals("PME1.ID") || versionId.Equals("PME1.ID2")) && liuidParts.Length == 7)
            {
                // Either prefix with 7 parts is the short layout that keeps the format id and
                // stops after ControllerType.
                ParseShortLiuidWithFormatId(liuidParts);
            }
            else if (liuidParts.Length == 6)
            {
                // Any 6-part string lands here whatever its first part, so a 6-part text that
                // starts with PME1.ID stores that prefix as MachineClass.
                ParseShortLiuidWithoutFormatId(liuidParts);
            }
        }

        public override string ToString()
        {
            return _liuid;
        }

        /// <summary>
        /// V1 order after the format id is machine class, machine type, specific type, machine
        /// serial, controller class, controller type, controller serial, system software version,
        /// project id and project index. Each guard returns early, leaving IsIncomplete true and
        /// IsValid false, when the array runs out before that field.
        /// </summary>
        private void ParseV1(string[] liuidParts)
        {
            IsIncomplete = true;
            Version = LiuidVersionEnum.V1;

            var liuidPartsLength = liuidParts.Length;
            if (liuidPartsLength <= 0)
            {
                return;
            }

            LiuidFormatId = liuidParts[0];
            if (liuidPartsLength <= 1)
            {
                return;
            }

            MachineClass = liuidParts[1];
            if (liuidPartsLength <= 2)
            {
                return;
            }

            MachineType = liuidParts[2];
            if (liuidPartsLength <= 3)
            {
                return;
            }

            SpecificType = liuidParts[3];
            if (liuidPartsLength <= 4)
            {
                return;
            }

            MachineSerialNumber = liuidParts[4];
            if (liuidPartsLength <= 5)
            {
                return;
            }

            ControllerClass = liuidParts[5];
            if (liuidPartsLength <= 6)
            {
                return;
            }

            ControllerType = liuidParts[6];
            if (liuidPartsLength <= 7)
            {
                return;
            }

            ControllerSerialNumber = liuidParts[7];
            if (liuidPartsLength <= 8)
            {
                return;
            }

            SystemSwVersion = liuidParts[8];
            if (liuidPartsLength <= 9)
            {
                return;
            }

            SwProjectIdNumber = liuidParts[9];
            if (liuidPartsLength <= 10)
            {
                return;
            }

            SwProjectIndexNumber = liuidParts[10];

            IsIncomplete = false;
            IsValid = true;
        }

        /// <summary>
        /// Fills the same first seven fields as V1, ending at ControllerType. The version comes
        /// from whether the format id ends with ID2, so PME1.ID2 gives V2 and PME1.ID gives V1.
        /// </summary>
        private void ParseShortLiuidWithFormatId(string[] liuidParts)
        {
            IsIncomplete = true;
            Version = liuidParts.First().EndsWith("ID2") ? LiuidVersionEnum.V2 : LiuidVersionEnum.V1;

            var liuidPartsLength = liuidParts.Length;
            if(liuidPartsLength <= 0)
            {
                return;
            }

            LiuidFormatId = liuidParts[0];
            if (liuidPartsLength <= 1)
            {
                return;
            }

            MachineClass = liuidParts[1];
            if (liuidPartsLength <= 2)
            {
                return;
            }

            MachineType = liuidParts[2];
            if (liuidPartsLength <= 3)
            {
                return;
            }

            SpecificType = liuidParts[3];
            if (liuidPartsLength <= 4)
            {
                return;
            }

            MachineSerialNumber = liuidParts[4];
            if (liuidPartsLength <= 5)
            {
                return;
            }

            ControllerClass = liuidParts[5];
            if (liuidPartsLength <= 6)
            {
                return;
            }

            ControllerType = liuidParts[6];
            
            IsIncomplete = false;
            IsValid = true;
        }

        /// <summary>
        /// Reads the six fields of the short layout starting at index 0, with no format id.
        /// LiuidFormatId, Version, the controller serial and all software fields keep their
        /// defaults.
        /// </summary>
        private void ParseShortLiuidWithoutFormatId(string[] liuidParts)
        {
            IsIncomplete = true;

            var liuidPartsLength = liuidParts.Length;
            if (liuidPartsLength <= 0)
            {
                return;
            }

            MachineClass = liuidParts[0];
            if (liuidPartsLength <= 1)
            {
                return;
            }

            MachineType = liuidParts[1];
            if (liuidPartsLength <= 2)
            {
                return;
            }

            SpecificType = liuidParts[2];
            if (liuidPartsLength <= 3)
            {
                return;
            }

            MachineSerialNumber = liuidParts[3];
            if (liuidPartsLength <= 4)
            {
                return;
            }

            ControllerClass = liuidParts[4];
            if (liuidPartsLength <= 5)
            {
                return;
            }

            ControllerType = liuidParts[5];

            IsIncomplete = false;
            IsValid = true;
        }

        /// <summary>
        /// The V2 layout inserts OemName and MachineTypeSeries after MachineClass, shifting every
        /// later field up by two, so parts 4 to 12 fill MachineType through SwProjectIndexNumber.
        /// An 11-element array is handed to ParseV1 instead, giving a V1 result.
        /// </summary>
        private void ParseV2(string[] liuidParts)
        {
            if(liuidParts.Length == 11)
            {
                ParseV1(liuidParts);
                return;
            }

            IsIncomplete = true;
            Version = LiuidVersionEnum.V2;

            var liuidPartsLength = liuidParts.Length;
            if (liuidPartsLength <= 0)
            {
                return;
            }

            LiuidFormatId = liuidParts[0];
            if (liuidPartsLength <= 1)
            {
                return;
            }

            MachineClass = liuidParts[1];
            if (liuidPartsLength <= 2)
            {
                return;
            }

            OemName = liuidParts[2];
            if (liuidPartsLength <= 3)
            {
                return;
            }

            MachineTypeSeries = liuidParts[3];
            if (liuidPartsLength <= 4)
            {
                return;
            }

            MachineType = liuidParts[4];
            if (liuidPartsLength <= 5)
            {
                return;
            }

            SpecificType = liuidParts[5];
            if (liuidPartsLength <= 6)
            {
                return;
            }

            MachineSerialNumber = liuidParts[6];
            if (liuidPartsLength <= 7)
            {
                return;
            }

            ControllerClass = liuidParts[7];
            if (liuidPartsLength <= 8)
            {
                return;
            }

            ControllerType = liuidParts[8];
            if (liuidPartsLength <= 9)
            {
                return;
            }

            ControllerSerialNumber = liuidParts[9];
            if (liuidPartsLength <= 10)
            {
                return;
            }

            SystemSwVersion = liuidParts[10];
            if (liuidPartsLength <= 11)
            {
                return;
            }

            SwProjectIdNumber = liuidParts[11];
            if (liuidPartsLength <= 12)
            {
                return;
            }

            SwProjectIndexNumber = liuidParts[12];

            IsIncomplete = false;
            IsValid = true;
        }

        /// <summary>
        /// The unsplit input, kept only for ToString; may be null.
        /// </summary>
        private readonly string _liuid;
    }
}
