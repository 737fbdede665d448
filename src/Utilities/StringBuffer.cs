using System;
using System.Collections.Generic;
using System.Data.Sql;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Globalization;
using System.IO;
using System.Xml;
using EVTAVAN.ARC.Engine;

namespace EVTAVAN.ARC.Engine.Utilities
{
    #region StringBuffer
    /// <summary>
    /// This class is used to verify if a key handling if from Scanner or keyboard.
    /// </summary>
    public class StringBuffer
    {
        private List<char> _stringBuffer = new List<char>();
        private List<int> _skipChars = new List<int>();

        /// <summary>
        /// The char-code patterns are wrapped in these parts. A config value of "29" gives Escape
        /// "\x1D", surrounded by letters, digits or commas, with an optional 0x10 at either end.
        /// </summary>
        private static string regexBegin = "^(\\x10)?(?<BarCode>[0-9,a-z,A-Z]*(?<Escape>(";
        private static string regexEnd = "))[0-9,a-z,A-Z]*)(\\x10)?$";

        /// <summary>
		/// Initializes a new instance of the <see cref="StringBuffer"/> class.
		/// </summary>
		public StringBuffer()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StringBuffer"/> class.
		/// </summary>
		/// <param name="skipChars">The skip chars.</param>
		public StringBuffer(List<int> skipChars)
		{
			// The list is kept by reference. A null list makes AddKey throw.
			this.SkipChars = skipChars;
		}

        /// <summary>
        /// Keys to be skipped during the keyboard listening.
        /// </summary>
        public List<int> SkipChars
        {
            get
            {
                return _skipChars;
            }
            set
            {
                _skipChars = value;
            }
        }

        /// <summary>
        /// Customizable array of Regexes
        /// </summary>
        private static List<Regex> _emulatedEscapeList = SetEscapeList();

        /// <summary>
        /// Both lists are static and read once per process from BarCodeReader.Config in the working
        /// directory. The MultipleSearchString setter replaces the list for every instance.
        /// </summary>
        private static List<string> _multipleSearchString = SetMultipleList(); 

        /// <summary>
        /// Barcode-Scanners that support prefix and postfix codes sand multiple barcodes are not compatible with auto detection
        /// </summary>
        public List<string> MultipleSearchString
        {
            
            get { return _multipleSearchString; }
            set { _multipleSearchString = value; }
        }
 

        /// <summary>
        ///  Is the buffer from keyboard or not.
        /// </summary>
        public bool IsFromHardwareScanner
        {
            get
            {
                string str = new string(_stringBuffer.ToArray());
                // Char 17 is what AddKey stores for Keys.ControlKey, so Control and V in either
                // order are rejected before any pattern runs.
                if (str.Length == 2)
                {
                    char[] chars = str.ToCharArray();
                    if (chars[1] == (char)17 && chars[0] == 'V')
                        return false;
                    if (chars[0] == (char)17 && chars[1] == 'V')
                        return false;
                }
                // The default pattern makes Escape optional, so any string of only letters, digits
                // and commas, even an empty one, counts as scanner input.
                foreach (Regex rex in _emulatedEscapeList)
                {
                    if (rex.IsMatch(str))
                    {

                        return true;
                    }
                }
                if (_multipleSearchString == null)
                    return false;

                foreach (string multi in _multipleSearchString)
                {
                    if (str.IndexOf(multi) > -1)
                    {

                        return true;
                    }
                }

                return false;

            }
        }


        /// <summary>
        /// Only entries with active="true" are used. fullregex="true" uses the inner text as the
        /// pattern, "default" installs the built-in pattern, and any other entry lists decimal char
        /// codes. Names ignore case. A bad or duplicate entry is skipped, so the first one wins.
        /// </summary>
        private static List<Regex> SetEscapeList()
        {
            Dictionary<string, Regex> regexDic = new Dictionary<string, Regex>();

            try
            {
                if (File.Exists("BarCodeReader.Config"))
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load("BarCodeReader.Config");
                    string regExp = string.Empty;
                    Regex charCodes = new Regex(@"([ ]*(?<char>\d+)[ ]*)");
                    // LastChild is the root element only when nothing, such as a comment, follows
                    // the root.
                    foreach (XmlNode node in xmlDocument.LastChild.ChildNodes)
                    {
                        regExp = string.Empty;
                        try
                        {
                            //if node is activated
                            if (node.Attributes["active"] != null && node.Attributes["active"].Value.ToLower(CultureInfo.InvariantCulture) == "true")
                            {
                                if (node.Attributes["fullregex"] != null && node.Attributes["fullregex"].Value.ToLower(CultureInfo.InvariantCulture) == "true")
                                {
                                    //regex is not a string of char-codes. full regex in innerXml code. Must be terminated with {n} (n=multiple search string length
                                    regexDic.Add(node.Attributes["name"].Value.ToLower(CultureInfo.InvariantCulture), new Regex(node.InnerText));
                                }
                                else if (node.Attributes["name"].Value.ToLower(CultureInfo.InvariantCulture) == "default")
                                {
                                    //check for the default Regex. If not already found in Config, use it
                                    regexDic.Add("default", new Regex(@"^(\x10)?(?<BarCode>[0-9,a-z,A-Z]*(?<Escape>([\],[\x1D])?)[0-9,a-z,A-Z]*)(\x10)?$"));
                                }
                                else
                                {
                                    if (String.IsNullOrEmpty(node.InnerText) || !charCodes.IsMatch(node.InnerText))
                                        continue;
                                    foreach (Match m in charCodes.Matches(node.InnerText))
                                    {
                                        if (m.Groups["char"] != null)
                                            regExp += @"\x" + int.Parse(m.Groups["char"].Value).ToString("X");
                                    }
                                    //not case sensitive, save Name in lower case
                                    regexDic.Add(node.Attributes["name"].Value.ToLower(CultureInfo.InvariantCulture), new Regex(regexBegin + regExp + regexEnd));
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch { }

            //checking default Regex only makes sense if there where no entries in the config with default or no config at all in Startup-Path
            if (!regexDic.ContainsKey("default"))
                //add default Regex for Datalogic Scanners
                regexDic.Add("default", new Regex(@"^(\x10)?(?<BarCode>[0-9,a-z,A-Z]*(?<Escape>([\],[\x1D])?)[0-9,a-z,A-Z]*)(\x10)?$"));


            return new List<Regex>(regexDic.Values);
        }

        /// <summary>
        /// Entries with multiple="true" give a literal separator built from decimal bytes.
        /// fullregex entries are skipped. The active flag is not checked here, so inactive entries
        /// still apply.
        /// </summary>
        private static List<string> SetMultipleList()
        {
            Dictionary<string, string> multiDic = new Dictionary<string, string>();

            try
            {
                if (File.Exists("BarCodeReader.Config"))
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load("BarCodeReader.Config");
                    string[] values;
                    foreach (XmlNode node in xmlDocument.LastChild.ChildNodes)
                    {
                        // A comment or other non-element node has no attributes.
                        if (node.Attributes == null) continue;
                        //fullregexes have no multiple search string(wihtout children) so if they are configured switch to next
                        if(node.Attributes["fullregex"] != null && node.Attributes["fullregex"].Value.ToLower(CultureInfo.InvariantCulture) == "true")
                        {}
                        else if (node.Attributes["multiple"] != null && node.Attributes["multiple"].Value.ToLower(CultureInfo.InvariantCulture) == "true")
                        {
                            try
                            {
                                // Only single spaces work: "29  93" yields an empty item, and that
                                // fails ToByte and drops the whole entry. Values above 255 drop it
                                // too.
                                values = node.InnerText.Split(' ');
                                byte[] vals = new byte[values.Length];
                                for (int i = 0; i < values.Length; i++)
                                {
                                    vals[i] = Convert.ToByte(values[i], CultureInfo.InvariantCulture);
                                }
                                string multi = BaseRoutine.ByteToString(vals, 0);

                                multiDic.Add(node.Attributes["name"].Value.ToLower(CultureInfo.InvariantCulture), multi);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            catch { }

            return new List<string>(multiDic.Values);
        }

        /// <summary>
        /// Addings the key.
        /// </summary>
        /// <param name="key">The key.</param>
        public void AddKey(Keys key)
        {
            // Keys in SkipChars are dropped, as are codes below 32 other than ControlKey. Letters
            // arrive as key codes, so they are stored in upper case, and the char cast drops
            // modifier flags, so Shift+A is stored as 'A'.
            if (!SkipChars.Contains((int)key))
                if ((int)key > 31 || key == Keys.ControlKey)
                    _stringBuffer.Add((char)(int)key);
        }

		/// <summary>
		/// Returns a <see cref="System.String"></see> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"></see> that represents this instance.
		/// </returns>
        public override string ToString()
        {

            string str = new string(_stringBuffer.ToArray());

			foreach (Regex rex in _emulatedEscapeList)
			{
				if (rex.IsMatch(str))
				{
					Match m = rex.Match(str);
					// Only a non-empty Escape is replaced with "]". Otherwise the BarCode group is
					// returned without the optional 0x10 at either end.
					if (m.Groups["Escape"].Value.Length > 0)
					//if regex matches barcode with ender GS (01d) replace with "]"
					//eg 012345678901]303454432
					{
						return m.Groups["BarCode"].ToString().Replace(m.Groups["Escape"].ToString(), "]").ToString(CultureInfo.InvariantCulture);
					}
					return m.Groups["BarCode"].ToString();
				}
			}

			//match multiple Barcodes
			if (_multipleSearchString == null)
				return str;

			// The first separator found is replaced everywhere in the string, and later entries
			// are not tried.
			foreach (string multi in _multipleSearchString)
			{
				if (str.IndexOf(multi) > -1)
					return str.Replace(multi, "]");
			}

			//return if no regex matches. Calling function will trim first and last char
			return str;
        }

		/// <summary>
		/// Performs an implicit conversion from <see cref="StringBuffer"/> to <see cref="System.String"/>.
		/// </summary>
		/// <param name="stringBuffer">The string buffer.</param>
		/// <returns>The result of the conversion.</returns>
        public static implicit operator string(StringBuffer stringBuffer)
        {
            // A null buffer throws NullReferenceException here rather than converting to null.
            return stringBuffer.ToString();
        }

		/// <summary>
		/// Clears this instance.
		/// </summary>
		public void Clear()
		{
			// Only the collected characters are cleared. SkipChars and the static lists stay as
			// they are.
			_stringBuffer.Clear();
		}
    }
    #endregion
	
}
