/*
 * Base record for one board in a product snapshot, holding its ID, serial and version. XmlInclude
 * lets arrays of it serialize each subclass.
 */
using System;
using System.Xml.Serialization;
using Gardenor.Common.Helpers;
using Gardenor.Otd;

namespace Gardenor.Client.Reviewer.Structure
{
    [XmlInclude(typeof(CcbInformation))]
    [XmlInclude(typeof(FcbInformation))]
    [XmlInclude(typeof(PenInformation))]
    public abstract class BoardInformation
    {
        public DeviceID DeviceID { get; set; }
        public string SN { get; set; }
        public string Version { get; set; }

        /// <summary>
        /// Subclasses override this method, and the base version reports Unknown.
        /// </summary>
        public virtual Type GetInformationType()
        {
            return Type.Unknown;
        }

        public enum Type
        {
            Ccb,
            Fcb,
            Pen,
            Unknown,
        };
    }
}
