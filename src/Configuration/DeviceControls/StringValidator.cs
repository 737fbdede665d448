using System;
using System.Net;

namespace EVTAVAN.ARC.Engine.Configuration.DeviceControls
{
    /// <summary>
    /// Provide various string validation methods
    /// </summary>
    public static class StringValidator
    {
        /// <summary>
        /// Check if the ip address has a valid format.
        /// </summary>
        /// <param name="ip">A string containing the ip address.</param>
        /// <param name="validIp">The IPAddress instace for the validated ip. null if the given string is invalid</param>
        /// <returns>True if the ip is valid, false if not.</returns>
        public static bool IsValidIPAddress(string ip, out IPAddress validIp)
        {
            // validIp is cleared first so that it is null on every false return.
            validIp = null;
            if (String.IsNullOrEmpty(ip))
                return false;
            // IPv6 text is accepted as well as IPv4.
            if (!IPAddress.TryParse(ip, out validIp))
                return false;
            return true;
        }

        /// <summary>
        /// Check if the num in string representation is a positive integer (zero included).
        /// </summary>
        /// <param name="num">String containing the positive integer.</param>
        /// <returns>True if the specified string contains a positive integer.</returns>
        public static bool IsPositiveInteger(string num)
        {
            // -1 is the fallback. Null, non-numeric or out-of-Int32-range input keeps it, so the
            // check fails: "abc" and "2147483648" give false, "0" gives true.
            int iVal = -1;
            try
            {
                iVal = Int32.Parse(num);
            }
            catch
            {}
            return iVal >= 0;
        }

        /// <summary>
        /// Check if the num is a positive decimal number.
        /// </summary>
        /// <param name="num">Strin containing a decimal number</param>
        /// <returns>True if the given string contains a decimal number that is positive.</returns>
        public static bool IsPositiveDecimal(string num)
        {
            // Same -1 fallback. Decimal.Parse follows the current culture, so how "1,5" is read
            // depends on the locale.
            decimal val = -1.0M;
            try
            {
                val = Decimal.Parse(num);
            }
            catch
            { }
            return val >= 0.0M;
        }

        /// <summary>
        /// Check if the num in string representation is a strict positive integer.
        /// </summary>
        /// <param name="num">String containing the positive integer.</param>
        /// <returns>True if the specified string contains a strict positive integer.</returns>
        public static bool IsStrictPositiveInteger(string num)
        {
            // Unlike IsPositiveInteger, zero fails here.
            int iVal = -1;
            try
            {
                iVal = Int32.Parse(num);
            }
            catch
            { }
            return iVal > 0;
        }


        /// <summary>
        /// Check if the num in string representation is a positive integer between specified limits
        /// </summary>
        /// <param name="num">String containing the positive integer.</param>
        /// <param name="min">Lower limit for the value</param>
        /// <param name="max">Higher limit for the value</param>
        /// <returns>True if the specified string contains an integer between min and max</returns>
        public static bool IsPositiveInteger(string num, int min, int max)
        {
            // Unparsable input counts as -1, so it passes only when min is -1 or lower.
            int iVal = -1;
            try {
                iVal = Int32.Parse(num);
            }
            catch {}
            return iVal >= min && iVal <= max;
        }

        /// <summary>
        /// Check if the port is a valid IP PORT
        /// </summary>
        /// <param name="port">A string representing the port number.</param>
        /// <returns>True if the port is between 0 and 65535.</returns>
        public static bool IsValidIPPort(string port)
        {
            // Both bounds are inclusive: "0" and "65535" pass, "65536" fails.
            return IsPositiveInteger(port, 0, 65535);
        }
    }
}
