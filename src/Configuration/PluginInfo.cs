/*
 * Immutable description of one plugin type by name, version, assembly and type name. The
 * constructor builds two strings once: one returned by ToString, and one that alone decides Equals
 * and GetHashCode. Two instances with the same four values are therefore interchangeable in lists,
 * sets and dictionary keys.
 */
using System;
using System.Globalization;

namespace EVTAVAN.ARC.Engine.Configuration
{
    public class PluginInfo
    {
        private string _Name;
        private string _Version;
        private string _Assembly;
        private string _Type;

        private string _DisplayString;
        private string _HashString;


        public string Name
        {
            get
            {
                return _Name;
            }
        }

        public string Version
        {
            get
            {
                return _Version;
            }
        }

        public string Assembly
        {
            get
            {
                return _Assembly;
            }
        }

        public string Type
        {
            get
            {
                return _Type;
            }
        }

        
        public PluginInfo(string name, string version, string assembly, string type)
	    {
            _Name = name;
            _Version = version;
            _Assembly = assembly;
            _Type = type;

            // Both strings use the invariant culture and put the version last. For name A,
            // assembly x.dll, type T, version 1 they give "A   ['x.dll', 'T', '1']" and
            // "A#x.dll#T#1". A null value formats as empty, so null and "" compare equal.
            _DisplayString = String.Format(CultureInfo.InvariantCulture, "{0}   ['{1}', '{2}', '{3}']", _Name, _Assembly, _Type, _Version);
            _HashString = String.Format(CultureInfo.InvariantCulture, "{0}#{1}#{2}#{3}", _Name, _Assembly, _Type, _Version);
	    }

        
        public override string ToString()
        {
            return _DisplayString;
        }

        public override bool Equals(object obj)
        {
            if (obj is PluginInfo)
            {
                PluginInfo other = (PluginInfo)obj;
                return other._HashString == _HashString;
            }

            return false;
        }

        public override int GetHashCode()
        {
 	        return _HashString.GetHashCode();
        }
    }
}
