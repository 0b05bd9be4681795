/*
 * Maps Devices values to lowercase string ids and back, and names the input style for each device.
 */
using System;
using System.Linq;

namespace QuestNotesCommon.Dependency
{
    public static class DevicesExtend
    {
        public const string DeviceHeaderName = "device";

        public static string GetDeviceId(this Devices device)
        {
            return device.ToString().ToLower();
        }

        /// <summary>
        /// Only Silverlight reports "mouse"; every other value, None included, reports "touch".
        /// </summary>
        public static string GetMnaipulationType(this Devices device)
        {
            if (device == Devices.Silverlight)
            {
                return "mouse";
            }
            else
            {
                return "touch";
            }
        }

        /// <summary>
        /// The match is exact and case-sensitive against the lowercased enum name, so "Silverlight"
        /// finds nothing and returns None.
        /// </summary>
        public static Devices Parse(string deviceId)
        {
            foreach (var enumElement in Enum.GetValues(typeof(Devices)).OfType<Devices>())
            {
                if (enumElement.GetDeviceId() == deviceId)
                {
                    return enumElement;
                }
            }
            return Devices.None;
        }
    }
}
