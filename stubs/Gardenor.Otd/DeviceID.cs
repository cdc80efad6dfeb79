// Stands in for the board identifiers, parameters and helpers of the Gardenor.Otd device SDK.
using System.Collections.Generic;
using System.Linq;

namespace Gardenor.Otd
{
    /// <summary>
    /// A board of a device. The high four bits give the board's usage (see DeviceUsageType).
    /// </summary>
    public enum DeviceID : byte
    {
        Ccb1 = 0x10, Ccb2,
        Fcb1 = 0x20, Fcb2, Fcb3, Fcb4, Fcb5, Fcb6, Fcb7, Fcb8,
        Pen1 = 0x30, Pen2,
    }

    public enum DeviceUsageType
    {
        Ccb = 1,
        Fcb = 2,
        Pen = 3,
    }

    public delegate void ProgressCallback(int current, int maximum);

    public static class DeviceIDHelper
    {
        public static List<DeviceID> FilterDeviceID(DeviceUsageType usage, IEnumerable<DeviceID> ids)
        {
            return ids.Where(id => (int)id >> 4 == (int)usage).ToList();
        }
    }

    public class CcbParameters
    {
        public string BoardSN { get; internal set; }
    }

    public class FcbParameters
    {
        public string BoardSN { get; internal set; }
    }
}
