/*
 * Defines concrete production-line and module messages, the event-argument wrappers that carry
 * them, and a parser that splits a batch of scanned code strings into serial numbers. Each message
 * subclass passes its names and extra parameters to ProductionLineMsgBase or PLModuleMsgBase. It
 * then stamps its type codes and prefixes its own data to the base GetMonitoringMessage text.
 * KarreKot does all its work in its constructor. It walks the input array once, fills the serial
 * arrays, the GTIN, the batch and one other field, and records failures in ERROR and CoerCarreKot.
 * Callers read the results only through its read-only properties once construction returns.
 */
using System;
using System.Collections;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Announces a change in a production line's overall state; the state is fixed at construction
    /// and exposed read-only.
    /// </summary>
    [Serializable]
    public class ProductionLineMsgStateChanged : ProductionLineMsgBase
    {
        protected ProductionLineStateEnum _State;
        public ProductionLineStateEnum State { get { return _State; } }
        /// <summary>
        /// Sets no message type or state here, so an instance built this way keeps whatever the
        /// base constructor assigns and the enum's default state.
        /// </summary>
        public ProductionLineMsgStateChanged()
            : base()
        {

        }

        /// <summary>
        /// The start/stop batch id goes to the base constructor with the line name; the type code
        /// is assigned after base construction, so it replaces anything the base set.
        /// </summary>
        public ProductionLineMsgStateChanged(ProductionLineStateEnum state, string productionLineName, string startStopBatchID)
            : base(productionLineName, startStopBatchID)
        {
            _MessageType = ProductionLineMsgTypeEnum.StateChanged;
            _State = state;
        }
        /// <summary>
        /// Prefixes the state name to the base text with two spaces between, e.g. a state value X
        /// yields "State: X  " followed by whatever the base method returns.
        /// </summary>
        public override string GetMonitoringMessage()
        {
            return "State: " + _State.ToString() + "  " + base.GetMonitoringMessage();
        }
    }
    //------------------------------------------------------------------------------------
    [Serializable]
    public class ProductionLineMsgMessage : ProductionLineMsgBase
    {
        /// <summary>
        /// Free text carried by the message; it comes from the first constructor argument, not from
        /// productionLineName.
        /// </summary>
        protected string _ProductionLineMessage;
        public string ProductionLineMessage { get { return _ProductionLineMessage; } }
        /// <summary>
        /// Leaves the type code and text unset, so only the other constructor marks the instance as
        /// a Message.
        /// </summary>
        public ProductionLineMsgMessage()
            : base()
        {

        }

        /// <summary>
        /// productionLineNameMsg becomes the message text, while productionLineName and the four
        /// parameters go to the base in order; the type code is stamped after the base constructor
        /// runs.
        /// </summary>
        public ProductionLineMsgMessage(string productionLineNameMsg,
                                        string productionLineName,
                                        string param1,
                                        string param2,
                                        string param3,
                                        string param4)
            :
            base(productionLineName, param1, param2, param3, param4)
        {
            _MessageType = ProductionLineMsgTypeEnum.Message;
            _ProductionLineMessage = productionLineNameMsg;
        }
        /// <summary>
        /// Labels the free text with "State: " and appends the base text after two spaces.
        /// </summary>
        public override string GetMonitoringMessage()
        {
            return "State: " + _ProductionLineMessage + "  " + base.GetMonitoringMessage();
        }
    }
    //------------------------------------------------------------------------------------
    [Serializable]
    public class ProductionLineClientRPCResponseMsg : ProductionLineMsgBase
    {
        /// <summary>
        /// The RPC payload wrapped by this message; its PLName also serves as the line name handed
        /// to the base.
        /// </summary>
        protected RPCXmlTCPClientToPLMsg _RPCMsg;
        /// <summary>
        /// Client name, client id and request id are stored exactly as given, with no checks.
        /// </summary>
        protected string _ClientName;
        protected uint _ClientID;
        protected int _RequestID;

        public RPCXmlTCPClientToPLMsg RPCMsg { get { return _RPCMsg; } }
        public string ClientName { get { return _ClientName; } }
        public UInt32 ClientID { get { return _ClientID; } }
        public int RequestID { get { return _RequestID; } }

        /// <summary>
        /// Unlike the state and message classes, the parameterless constructor also stamps the type
        /// code, so even an instance built with no data reports ClientRPCResponseMsg.
        /// </summary>
        public ProductionLineClientRPCResponseMsg()
            : base()
        {
            _MessageType = ProductionLineMsgTypeEnum.ClientRPCResponseMsg;
        }
        /// <summary>
        /// rpcMsg is dereferenced for PLName in the base call, so a null rpcMsg raises
        /// NullReferenceException before the body runs and nothing is stored.
        /// </summary>
        public ProductionLineClientRPCResponseMsg(RPCXmlTCPClientToPLMsg rpcMsg,
                                                    string clientName,
                                                    UInt32 clientID,
                                                    int requestID)
            : base(rpcMsg.PLName)
        {
            _MessageType = ProductionLineMsgTypeEnum.ClientRPCResponseMsg;
            _RPCMsg = rpcMsg;
            _ClientName = clientName;
            _ClientID = clientID;
            _RequestID = requestID;
        }

    }
    //------------------------------------------------------------------------------------
    [Serializable]
    public class ProductionLineClientRPCRequestMsg : ProductionLineMsgBase
    {
        /// <summary>
        /// Payload of type RPCXmlPLToClientMsg; its PLName names the line in the base call.
        /// </summary>
        protected RPCXmlPLToClientMsg _RPCMsg;
        /// <summary>
        /// Only the numeric client id and the request id are kept here, with no client name.
        /// </summary>
        protected UInt32 _ClientID;
        protected int _RequestID;

        public RPCXmlPLToClientMsg RPCMsg { get { return _RPCMsg; } }
        public UInt32 ClientID { get { return _ClientID; } }
        public int RequestID { get { return _RequestID; } }

        /// <summary>
        /// Also stamps the type code, so a default-built instance still reports
        /// ClientRPCRequestMsg.
        /// </summary>
        public ProductionLineClientRPCRequestMsg()
            : base()
        {
            _MessageType = ProductionLineMsgTypeEnum.ClientRPCRequestMsg;
        }
        /// <summary>
        /// As with the response message, a null rpcMsg fails in the base call before any field is
        /// set.
        /// </summary>
        public ProductionLineClientRPCRequestMsg(RPCXmlPLToClientMsg rpcMsg,
                                                    uint clientID,
                                                    int requestID)
            : base(rpcMsg.PLName)
        {
            _MessageType = ProductionLineMsgTypeEnum.ClientRPCRequestMsg;
            _RPCMsg = rpcMsg;
            _ClientID = clientID;
            _RequestID = requestID;
        }

    }
    //------------------------------------------------------------------------------------
    [Serializable]
    public class PLModuleMsgGtinRead : PLModuleMsgBase
    {
        /// <summary>
        /// The scanned GTIN text; unlike the other message data it has a public setter, so it can
        /// be changed after construction.
        /// </summary>
        protected string _Gtin;
        public string Gtin { get { return _Gtin; } set { _Gtin = value; } }

        /// <summary>
        /// Leaves both type codes unset, so only the other constructors mark the instance as a
        /// GtinRead module message.
        /// </summary>
        public PLModuleMsgGtinRead()
            : base()
        {

        }
        /// <summary>
        /// Two-parameter form: the base receives line name, module name and two extras. Both the
        /// line-level type PLModuleMsg and the module-level type GtinRead are set afterwards.
        /// </summary>
        public PLModuleMsgGtinRead(string Gtin,
                                   string productionLineName,
                                   string moduleName,
                                   string param1,
                                   string param2)

            : base(productionLineName, moduleName, param1, param2)
        {
            _MessageType = ProductionLineMsgTypeEnum.PLModuleMsg;
            _ModuleMsgType = PLModuleMsgTypeEnum.GtinRead;
            _Gtin = Gtin;
        }
        /// <summary>
        /// Same as the previous constructor but forwards four extra parameters to the base instead
        /// of two.
        /// </summary>
        public PLModuleMsgGtinRead(string Gtin,
                                   string productionLineName,
                                   string moduleName,
                                   string param1,
                                   string param2,
                                   string param3,
                                   string param4)

            : base(productionLineName, moduleName, param1, param2, param3, param4)
        {
            _MessageType = ProductionLineMsgTypeEnum.PLModuleMsg;
            _ModuleMsgType = PLModuleMsgTypeEnum.GtinRead;
            _Gtin = Gtin;
        }
        /// <summary>
        /// Produces "Data: ", the GTIN, two spaces, then the base text; a null GTIN concatenates as
        /// empty, leaving just the label and spaces.
        /// </summary>
        public override string GetMonitoringMessage()
        {
            return "Data: " + _Gtin + "  " + base.GetMonitoringMessage();
        }

    }
    //----------------------------------------------------------------
    [Serializable]
    public class PLModuleMsgStateChanged : PLModuleMsgBase
    {
        /// <summary>
        /// Module state fixed at construction; only the getter is public.
        /// </summary>
        protected PLModuleStateEnum _State;
        public PLModuleStateEnum State { get { return _State; } }
        /// <summary>
        /// Leaves the type codes and state unset, so only the other constructors mark the instance
        /// as a module StateChanged message.
        /// </summary>
        public PLModuleMsgStateChanged()
            : base()
        {

        }
        /// <summary>
        /// Short form: only the start/stop batch id accompanies the line and module names to the
        /// base.
        /// </summary>
        public PLModuleMsgStateChanged(PLModuleStateEnum state,
                                       string productionLineName,
                                       string moduleName,
                                       string startStopBatchID)

            : base(productionLineName, moduleName, startStopBatchID)
        {
            _MessageType = ProductionLineMsgTypeEnum.PLModuleMsg;
            _ModuleMsgType = PLModuleMsgTypeEnum.StateChanged;
            _State = state;
        }
        /// <summary>
        /// Long form adds four parameters after the batch id; both forms set the same two type
        /// codes after the base call.
        /// </summary>
        public PLModuleMsgStateChanged(PLModuleStateEnum state,
                                       string productionLineName,
                                       string moduleName,
                                       string startStopBatchID,
                                       string param1,
                                       string param2,
                                       string param3,
                                       string param4)

            : base(productionLineName, moduleName, startStopBatchID, param1, param2, param3, param4)
        {
            _MessageType = ProductionLineMsgTypeEnum.PLModuleMsg;
            _ModuleMsgType = PLModuleMsgTypeEnum.StateChanged;
            _State = state;
        }
        /// <summary>
        /// Same format as the line-level state message: "State: ", the state name, two spaces, then
        /// the base text.
        /// </summary>
        public override string GetMonitoringMessage()
        {
            return "State: " + _State.ToString() + "  " + base.GetMonitoringMessage();

        }
    }
    //------------------------------------------------------------------------------------
    [Serializable]
    public class PLModuleMsgMessage : PLModuleMsgBase
    {
        /// <summary>
        /// Free text of the module message, taken from the first constructor argument.
        /// </summary>
        protected string _ModuleMessage;
        public string ModuleMessage { get { return _ModuleMessage; } }
        public PLModuleMsgMessage()
            : base()
        {

        }
        /// <summary>
        /// The first argument is the message text; the other six go to the base in order, and the
        /// type codes PLModuleMsg and Message are set afterwards.
        /// </summary>
        public PLModuleMsgMessage(string productionLineNameMsg,
                                   string productionLineName,
                                   string moduleName,
                                   string param1,
                                   string param2,
                                   string param3,
                                   string param4)

            : base(productionLineName, moduleName, param1, param2, param3, param4)
        {
            _MessageType = ProductionLineMsgTypeEnum.PLModuleMsg;
            _ModuleMsgType = PLModuleMsgTypeEnum.Message;
            _ModuleMessage = productionLineNameMsg;
        }
        /// <summary>
        /// Labels the text "PLModuleMsg: " and appends the base text after two spaces.
        /// </summary>
        public override string GetMonitoringMessage()
        {
            return "PLModuleMsg: " + _ModuleMessage + "  " + base.GetMonitoringMessage();
        }
    }
    //------------------------------------------------------------------------------------
    public class KarreKot
    {
        /// <summary>
        /// Text pulled by BaseRoutine.getxml from the last input element starting with
        /// "&lt;header&gt;"; stays null when no such element occurs.
        /// </summary>
        private string _header;
        /// <summary>
        /// GTIN shared by every accepted structured element; a different one in a later element
        /// causes a "GTIN Mixte" failure.
        /// </summary>
        private string _GTIN;
        /// <summary>
        /// Batch value from identifier 10 of the last accepted structured element, or empty.
        /// </summary>
        private string _BN;
        /// <summary>
        /// Value of identifier 17 from the last accepted structured element; empty when that
        /// element lacked it.
        /// </summary>
        private string _XD;
        /// <summary>
        /// True after the latest element parsed as a structured ('*' or long) code, false after a
        /// short serial or a caught exception. It is also used to detect a mix of the two forms.
        /// </summary>
        private bool _flagCarreKot;
        /// <summary>
        /// Starts true and is cleared by every failure that stops parsing; an exception caught
        /// inside the loop sets ERROR but leaves it as it was.
        /// </summary>
        private bool _coerCarreKot;
        /// <summary>
        /// Failure description; a later failure overwrites an earlier one, since a caught exception
        /// does not stop the loop.
        /// </summary>
        private string _error;
        /// <summary>
        /// Number of filled slots in _SN, which is also the next index to write.
        /// </summary>
        private int _countValid;
        /// <summary>
        /// Number of filled slots in _SNKO, used the same way as _countValid.
        /// </summary>
        private int _countNoValid;
        /// <summary>
        /// Accepted serial numbers, sized to the input length. Each input element adds at most one
        /// entry to _SN or _SNKO, so writes stay in bounds and unused slots remain null.
        /// </summary>
        private string[] _SN;
        /// <summary>
        /// Serials from structured elements whose status flag is not "111".
        /// </summary>
        private string[] _SNKO;
        /// <summary>
        /// Identifier-to-value table of the latest element that ended with _flagCarreKot set.
        /// </summary>
        private Hashtable _htParseArray;

        //*************************************************************************
        public KarreKot(string parStatus, string[] array_id)
        {

            // array_id must not be null, because its Length is read below. parStatus, when
            // non-empty, replaces the default status "111" for long elements; a 99 field inside
            // the element overrides both.
            _GTIN = string.Empty;
            _BN = string.Empty;
            _XD = string.Empty;
            _error = string.Empty;
            // Becomes "OK" once any bare-serial or long structured element is seen; together with
            // _flagCarreKot it detects a mix of short serials and structured codes.
            string _SNStat = "";

            string current_element;
            string current_IA, current_data;
            int pos;

            int i;
            // Both arrays get one slot per input element, the most either can ever need.
            _SN = new string[array_id.Length];
            _SNKO = new string[array_id.Length];
            _coerCarreKot = true;
            _flagCarreKot = false;

            Hashtable htParseCurrent;
            for (i = 0; i <= array_id.Length - 1; i++)
            {
                // A null element ends parsing at once with no error, keeping everything gathered
                // so far.
                if (array_id[i] == null) return;
                // IndexOf returning 0 means the element starts with "<header>", ignoring case;
                // headers never count as serials.
                if (array_id[i].IndexOf("<header>", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    _header = BaseRoutine.getxml(array_id[i], "header");
                }
                else
                {
                    current_element = array_id[i].ToString();
                    // Character code 29 inside the scan is rewritten as ']' so the variable-length
                    // fields below can find their end with IndexOf(']'); Trim drops surrounding
                    // whitespace.
                    current_element = current_element.Replace(Convert.ToChar(29, System.Globalization.CultureInfo.InvariantCulture), ']').Trim();


                    string lpIA = string.Empty;
                    string lpData = string.Empty;
                    string lpBN = "";
                    string lpMFG = string.Empty;
                    string lpStatFalg = "";
                    // Fresh table per element; it is published to _htParseArray only if this
                    // element ends with _flagCarreKot set.
                    htParseCurrent = new Hashtable();
                    // Any exception from Substring on a too-short element lands in the catch
                    // below, which records it and moves on to the next element.
                    try
                    {





                        // '*' form: three status characters, a 14-character GTIN at offsets 4 to
                        // 17, and the serial from offset 18 on. E.g. "*111" + 14 digits + "ABC"
                        // gives status 111 and serial ABC. This form neither sets _SNStat nor
                        // fills the table, and an empty element throws here and is caught.
                        if (current_element.Substring(0, 1) == "*")
                        {
                            lpStatFalg = current_element.Substring(1, 3);
                            lpIA = current_element.Substring(4, 14);
                            lpData = current_element.Substring(18);
                            _flagCarreKot = true;
                        }
                        else
                        {

                            // Under 21 characters the element is treated as a bare serial rather
                            // than a structured code.
                            if (current_element.Length < 21)
                            {
                                // A bare serial after a structured code (flag still set and a
                                // serial already seen) is a mix and stops parsing.
                                if (!string.IsNullOrEmpty(_SNStat) && _flagCarreKot)
                                {
                                    _flagCarreKot = false;
                                    _coerCarreKot = false;
                                    _error = "Mix structure";
                                    return;
                                }


                                // All three branches store the serial. Only a 20-character value
                                // starting with "00" loses those two characters, e.g. "00"
                                // followed by 18 digits stores the 18 digits.
                                if (current_element.Length > 3)
                                {
                                    if (current_element.Length == 20 && (current_element.Substring(0, 2) == "00"))
                                    {
                                        _SNStat = "OK";
                                        _SN[_countValid] = current_element.Substring(2);
                                        _countValid++;
                                        _flagCarreKot = false;
                                    }
                                    else if (current_element.Length == 20 && (current_element.Substring(0, 2) != "00"))
                                    {
                                        _SNStat = "OK";
                                        _SN[_countValid] = current_element;
                                        _countValid++;
                                        _flagCarreKot = false;
                                    }
                                    else
                                    {
                                        _SNStat = "OK";
                                        _SN[_countValid] = current_element;
                                        _countValid++;
                                        _flagCarreKot = false;
                                    }
                                }
                                else
                                {

                                    // Elements of three characters or fewer count as seen but
                                    // store nothing.
                                    _SNStat = "OK";
                                    _flagCarreKot = false;
                                }
                            }
                            else
                            {
                                // Long elements default to status "111", which sends their serial
                                // to SN unless parStatus or a 99 field says otherwise.
                                lpStatFalg = "111";
                                if (!string.IsNullOrEmpty(parStatus)) lpStatFalg = parStatus;

                                if (current_element.Length > 2)
                                {

                                    // A leading "]2d" prefix is removed before identifiers are
                                    // read.
                                    if (current_element.Substring(0, 3) == "]2d")
                                        current_element = current_element.Substring(3);
                                }

                                // Consumes the element identifier by identifier; each case cuts
                                // its identifier and data off the front so the loop advances.
                                while (current_element.Length > 0)
                                {

                                    // At least three characters are needed to hold an identifier
                                    // plus data; a shorter non-empty remainder fails with "Empty
                                    // Data".
                                    if (current_element.Length > 2)
                                    {
                                        current_IA = current_element.Substring(0, 2);
                                        switch (current_IA)
                                        {
                                            // 99 carries a 3-character status that replaces
                                            // lpStatFalg, so it decides which array the serial
                                            // joins.
                                            case "99":
                                                lpStatFalg = current_element.Substring(2, 3);
                                                current_data = lpStatFalg;
                                                current_element = current_element.Substring(5);
                                                break;
                                            // 01 takes exactly 14 characters as the GTIN; if fewer
                                            // remain, Substring throws and the catch handles it.
                                            case "01":
                                                lpIA = current_element.Substring(2, 14);
                                                current_data = lpIA;
                                                current_element = current_element.Substring(16);
                                                break;
                                            // 17 takes 6 characters into lpMFG, which later
                                            // becomes XD.
                                            case "17":
                                                lpMFG = current_element.Substring(2, 6);
                                                current_data = lpMFG;
                                                current_element = current_element.Substring(8);
                                                break;
                                            // 15 and 11 are read as 6-character fields and kept
                                            // only in the table.
                                            case "15":
                                                current_data = current_element.Substring(2, 6);
                                                current_element = current_element.Substring(8);
                                                break;
                                            case "11":
                                                current_data = current_element.Substring(2, 6);
                                                current_element = current_element.Substring(8);
                                                break;
                                            // 10 is variable length, at most 20 characters, ended
                                            // by ']' or the end of the string. E.g. for
                                            // "10ABC]21XYZ", pos is 5, lpBN becomes "ABC" and
                                            // "21XYZ" remains.
                                            case "10":
                                                pos = current_element.IndexOf(']');
                                                if (pos == -1)
                                                {
                                                    // No separator: a remainder under 22 characters is
                                                    // all batch; a longer one gives its first 20 data
                                                    // characters and the rest is read as the next
                                                    // identifier.
                                                    if (current_element.Length < 22)
                                                    {
                                                        lpBN = current_element.Substring(2);
                                                        current_element = current_element.Substring(current_element.Length);
                                                    }
                                                    else
                                                    {
                                                        lpBN = current_element.Substring(2, 20);
                                                        current_element = current_element.Substring(22);
                                                    }
                                                }
                                                else
                                                {
                                                    // A separator beyond offset 21 means the field runs
                                                    // past 20 characters; it is cut at 20 and the
                                                    // separator stays in the remainder.
                                                    if (pos > 21)
                                                    {
                                                        lpBN = current_element.Substring(2, 20);
                                                        current_element = current_element.Substring(22);
                                                    }
                                                    else
                                                    {
                                                        lpBN = current_element.Substring(2, pos - 2);
                                                        current_element = current_element.Substring(pos + 1);
                                                    }

                                                    // A second separator right after the one consumed is
                                                    // skipped so the next identifier starts at offset 0.
                                                    pos = current_element.IndexOf(']');
                                                    if (pos == 0)
                                                    {
                                                        current_element = current_element.Substring(1);
                                                    }

                                                }
                                                current_data = lpBN;
                                                break;
                                            // 21 follows the same length rules as 10 and yields
                                            // the serial in lpData.
                                            case "21":
                                                pos = current_element.IndexOf(']');

                                                if (pos == -1)
                                                {
                                                    if (current_element.Length < 22)
                                                    {
                                                        lpData = current_element.Substring(2);
                                                        current_element = current_element.Substring(current_element.Length);
                                                    }
                                                    else
                                                    {
                                                        lpData = current_element.Substring(2, 20);
                                                        current_element = current_element.Substring(22);
                                                    }
                                                }
                                                else
                                                {
                                                    if (pos > 21)
                                                    {
                                                        lpData = current_element.Substring(2, 20);
                                                        current_element = current_element.Substring(22);
                                                    }
                                                    else
                                                    {
                                                        lpData = current_element.Substring(2, pos - 2);
                                                        current_element = current_element.Substring(pos + 1);
                                                    }

                                                    pos = current_element.IndexOf(']');
                                                    if (pos == 0)
                                                    {
                                                        current_element = current_element.Substring(1);
                                                    }
                                                }
                                                current_data = lpData;
                                                break;
                                            // 91 and 92 are also capped at 20 characters; their
                                            // value is kept only in the table.
                                            case "91":
                                            case "92":
                                                pos = current_element.IndexOf(']');

                                                if (pos == -1)
                                                {
                                                    if (current_element.Length < 21)
                                                    {
                                                        current_data = current_element.Substring(2);
                                                        current_element = current_element.Substring(current_element.Length);
                                                    }
                                                    else
                                                    {
                                                        current_data = current_element.Substring(2, 20);
                                                        current_element = current_element.Substring(22);
                                                    }
                                                }
                                                else
                                                {
                                                    if (pos > 21)
                                                    {
                                                        current_data = current_element.Substring(2, 20);
                                                        current_element = current_element.Substring(22);
                                                    }
                                                    else
                                                    {
                                                        current_data = current_element.Substring(2, pos - 2);
                                                        current_element = current_element.Substring(pos + 1);
                                                    }

                                                    pos = current_element.IndexOf(']');
                                                    if (pos == 0)
                                                    {
                                                        current_element = current_element.Substring(1);
                                                    }
                                                }
                                                break;
                                            // 37 is variable length capped at 15 characters, e.g.
                                            // "3712]" yields "12"; it too is kept only in the
                                            // table.
                                            case "37":
                                                pos = current_element.IndexOf(']');

                                                if (pos == -1)
                                                {
                                                    if (current_element.Length < 16)
                                                    {
                                                        current_data = current_element.Substring(2);
                                                        current_element = current_element.Substring(current_element.Length);
                                                    }
                                                    else
                                                    {
                                                        current_data = current_element.Substring(2, 15);
                                                        current_element = current_element.Substring(17);
                                                    }
                                                }
                                                else
                                                {
                                                    if (pos > 16)
                                                    {
                                                        current_data = current_element.Substring(2, 15);
                                                        current_element = current_element.Substring(17);
                                                    }
                                                    else
                                                    {
                                                        current_data = current_element.Substring(2, pos - 2);
                                                        current_element = current_element.Substring(pos + 1);
                                                    }

                                                    pos = current_element.IndexOf(']');
                                                    if (pos == 0)
                                                    {
                                                        current_element = current_element.Substring(1);
                                                    }
                                                }
                                                break;
                                            // Any other two-character prefix stops parsing with
                                            // "Unknown identifier".
                                            default:
                                                _coerCarreKot = false;
                                                _flagCarreKot = false;
                                                _error = "Unknown identifier";
                                                return;

                                        }
                                        // Only the first occurrence of an identifier enters the
                                        // table, while lpIA, lpData and the other locals take the
                                        // last one.
                                        if (!htParseCurrent.ContainsKey(current_IA)) htParseCurrent.Add(current_IA, current_data);
                                    }
                                    else
                                    {
                                        _coerCarreKot = false;
                                        _flagCarreKot = false;
                                        _error = "Empty Data " + current_element;
                                        return;

                                    }
                                }

                                // A structured element after a bare serial (serial seen, flag
                                // cleared) is a mix and stops parsing.
                                if (!string.IsNullOrEmpty(_SNStat) && !_flagCarreKot)
                                {
                                    _flagCarreKot = false;
                                    _coerCarreKot = false;
                                    _error = "Mix structure";
                                    return;

                                }
                                // Marks this element as structured so the next element's mix
                                // checks and the storing step below apply.
                                _SNStat = "OK";
                                _flagCarreKot = true;
                            }
                        }
                    }
                    catch (Exception eKarekot)
                    {
                        // The element is skipped: the flag is cleared so nothing below is stored,
                        // and the loop continues with the next element.
                        _error = "Split carreKot " + array_id[i] + " Error " + eKarekot.Message;
                        _flagCarreKot = false;
                    }
                    if (_flagCarreKot)
                    {
                        // Published before the GTIN and data checks, so the table may belong to an
                        // element that then fails.
                        _htParseArray = htParseCurrent;
                        // A structured element must yield both GTIN and serial, otherwise parsing
                        // stops with "Empty DATA"; bare-serial elements never reach here because
                        // they clear the flag.
                        if (!string.IsNullOrEmpty(lpIA) && !string.IsNullOrEmpty(lpData))
                        {
                            // All structured elements must share one GTIN; the first fixes it and
                            // a different later one stops parsing.
                            if (!string.IsNullOrEmpty(_GTIN) && _GTIN != lpIA)
                            {
                                _error = "GTIN Mixte OLD " + (string.IsNullOrEmpty(_GTIN) ? "" : _GTIN) + " NEW " + (string.IsNullOrEmpty(lpIA) ? "" : lpIA);
                                _coerCarreKot = false;
                                return;
                            }

                            // Status "111" sends the serial to SN, any other status to SNKO.
                            if (lpStatFalg == "111")
                            {
                                _SN[_countValid] = lpData;
                                _countValid++;
                            }
                            else
                            {
                                _SNKO[_countNoValid] = lpData;
                                _countNoValid++;
                            }
                            _GTIN = lpIA;

                            // Batch and XD are overwritten by each accepted element, so they come
                            // from the last one; a '*' element clears both.
                            _BN = lpBN;
                            _XD = lpMFG;

                        }
                        else
                        {
                            _error = "Empty DATA " + array_id[i];
                            _coerCarreKot = false;
                            return;

                        }
                    }
                }


            }
        }
        //******************************************************************************************
        public string Header
        {
            get { return _header; }
        }
        public string GTIN
        {
            get { return _GTIN; }
        }

        public string BN
        {
            get { return _BN; }
        }

        public string XD
        {
            get { return _XD; }
        }

        /// <summary>
        /// Reports the state after the last element handled, not whether parsing succeeded;
        /// CoerCarreKot and ERROR tell that.
        /// </summary>
        public bool FlagCarreKot
        {
            get { return _flagCarreKot; }
        }
        /// <summary>
        /// False when parsing stopped on a structural failure; true otherwise.
        /// </summary>
        public bool CoerCarreKot
        {
            get { return _coerCarreKot; }
        }
        public string ERROR
        {
            get { return _error; }
        }
        /// <summary>
        /// Use this count to read SN, since the array's trailing slots are null.
        /// </summary>
        public int CountValid
        {
            get { return _countValid; }
        }
        public int CountNoValid
        {
            get { return _countNoValid; }
        }
        public static void DecoupageCarreKot()
        {

        }

        /// <summary>
        /// The full array including trailing null slots; only the first CountValid entries hold
        /// serials.
        /// </summary>
        public string[] SN
        {

            get { return _SN; }

        }
        /// <summary>
        /// The full array including trailing null slots; only the first CountNoValid entries hold
        /// serials.
        /// </summary>
        public string[] SNKO
        {

            get { return _SNKO; }

        }
        /// <summary>
        /// Null until some structured element is accepted by the flag check; a '*' element leaves
        /// an empty table.
        /// </summary>
        public Hashtable HTParseArray
        {
            get { return _htParseArray; }
        }
    }
    //------------------------------------------------------------------------------------
    public class ProductionLineMsgEventArgs : EventArgs
    {
        /// <summary>
        /// The wrapped message, set once by the public constructor and read-only afterwards.
        /// </summary>
        private ProductionLineMsgBase _Msg;
        public ProductionLineMsgBase Msg { get { return _Msg; } }
        /// <summary>
        /// The private parameterless constructor makes a message argument obligatory when creating
        /// the event data.
        /// </summary>
        private ProductionLineMsgEventArgs() : base() { }
        public ProductionLineMsgEventArgs(ProductionLineMsgBase msg)
        {
            _Msg = msg;
           
        }
    }
    //------------------------------------------------------------------------------------
    public class PLModuleMsgEventArgs : EventArgs
    {
        /// <summary>
        /// Protected rather than private, so a derived class can set the wrapped message.
        /// </summary>
        protected PLModuleMsgBase _Msg;
        public PLModuleMsgBase Msg { get { return _Msg; } }
        /// <summary>
        /// As above, the private parameterless constructor forces callers to supply a message.
        /// </summary>
        private PLModuleMsgEventArgs() : base() { }
        public PLModuleMsgEventArgs(PLModuleMsgBase msg)
        {
            _Msg = msg;

        }
    }
    public class CameraReadEventArgs : EventArgs
    {
        /// <summary>
        /// Both values have public setters, unlike the two message wrappers above, so handlers can
        /// change them after construction.
        /// </summary>
        public Camera2D.CameraMsgTypeEnum CameraMsgType { get; set; }
        public string Data { get; set; }

        public CameraReadEventArgs(Camera2D.CameraMsgTypeEnum cameraMsgType, string data)
        {
            CameraMsgType = cameraMsgType;
            Data = data;
        }

    }

}
