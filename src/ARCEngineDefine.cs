/*
 * Declares the engine's shared enumerations. EVTAVAN.ARC.Engine holds the device, IO port, reader,
 * production line, network, RPC, mail and user-role codes, and the Admin namespace holds the admin
 * and monitoring codes and VersionCommon. Most enums leave their values implicit, so members count
 * from 0 in declaration order and the first member is what an unassigned field or default(T)
 * holds. The mail-related enums give explicit numbers instead. VersionCommon reads the executing
 * assembly's version and file write time once, when it is constructed, and hands them out as a
 * TimestampedVersion.
 */
using System;
using System.Reflection;
using System.Data.Common;
using System.Data.SqlClient;
using System.ServiceModel;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Threading;
using System.ServiceModel.Channels;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using RestSharp;
using RestSharp.Authenticators;
using System.Windows.Forms;
using EVTAVAN.ARC.Engine.Configuration;
using EVTAVAN.ARC.Engine.Admin;
using EVTAVAN.ARC.Engine.BusinessObjects.EmailXml;
using EVTAVAN.ARC.Engine.BusinessObjects.MohXml2013;

namespace EVTAVAN.ARC.Engine
{
    #region enset generator
    /// <summary>
    /// Defines the enesemble Command.
    /// </summary>
    public enum IODeviceCmdTypeEnum : int
    {
        Reset,
        Set
    };
    /// <summary>
    /// Defines the enesemble ClientMsgType.
    /// </summary>
    public enum ClientMsgTypeEnum : int
    {
        DeviceMsg,
        MultiDeviceMsg,
        CustomMsg
    };
    /// <summary>
    /// Defines the enesemble ClientCmdType.
    /// </summary>
    public enum ClientCmdTypeEnum : int
    {
        RFIDReaderCmd,
        IODeviceCmd,
        ProdLineCmd,
        CustomCmd,
        RPCClientCmd
    };
    /// <summary>
    /// Defines the enesemble DeviceState.
    /// </summary>
    [Serializable]
    public enum DeviceStateEnum : int
    {
        /// <summary>
        /// Off is 0, so a DeviceStateEnum field that is never assigned reads as Off.
        /// </summary>
        Off,
        On
    };
    /// <summary>
    /// Defines the enesemble PortDirection.
    /// </summary>
    [Serializable]
    public enum IOPortDirectionEnum : int
    {
        In,
        Out
    };
    /// <summary>
    /// Defines the enesemble PortState.
    /// </summary>
    [Serializable]
    public enum IOPortStateEnum : int
    {
        /// <summary>
        /// Besides Off (0) and On (1) there is a third member, None (2), so a port state cannot be
        /// reduced to a bool without deciding where None goes.
        /// </summary>
        Off,
        On,
        None
    };
    /// <summary>
    /// Defines the enesemble PortType.
    /// </summary>
    [Serializable]
    public enum IOPortTypeEnum : int
    {
        FixedIn,
        FixedOut,
        Configurable
    };

    /// <summary>
    /// Defines the enesemble LogMessageType.
    /// </summary>
    public enum LogMessageType : int
    {
        /// <summary>
        /// Unspecified is 0, so a LogMessageType left unset reads as Unspecified rather than Info.
        /// </summary>
        Unspecified,
        Info,
        Warning,
        Error,
        Exception
    };
    /// <summary>
    /// Defines the enesemble XmlNodeTypeTxt.
    /// </summary>
    public enum XmlNodeTypeTxt : int
    {
        Opening,
        Closing
    };
    /// <summary>
    /// Defines the enesemble PLMsgTagHeader.
    /// </summary>
    [Serializable]
    public enum ProductionLineMsgTagHeader : int
    {
        /// <summary>
        /// Members take implicit values from 0 in declaration order (EXPDATE 0, BATCH 1, GTIN 7),
        /// so a header inserted anywhere but the end renumbers every header after it. Names are
        /// kept as written, including the mixed-case TransferId among the upper-case ones, and
        /// ToString returns them unchanged.
        /// </summary>
        EXPDATE,
        BATCH,
        ORDERSPLIT,
        DATFORMATEXP,
        DATFORMATPRO,
        ORDER,
        PRODDAT,
        GTIN,
        GLN,
        TYPECMD,
        TYPEDEVICE,
        ORDERLINE,
        ORDERTYPE,
        ORIGINE,
        MATID,
        R3UOM,
        R3ORDERTYPE,
        CONTAINERID,
        GLNCUSTOMER,
        GLNOWNER,
        MSGINFO,
        REASONCODE,
        REASONDESCRIPTION,
        EXPORTDESCRIPTION,
        RECONFIRMATION,
        GLNMASTER,
        GLNSOURCE,
        TransferId,
        NEWORDERSTATUS,
        PNTID,
        ACTIONTYPE,
        MACORD,
        NUMBEROFCOPY,
        PSELINEID,
        PSEORDER,
        NOTE,
        SNCOMPRESSIONTYPE,
        SNCOMPRESSIONLENG,
        SNCOMPRESSIONDATA,
        TOBUSINESSGLN,
        SHIPTOGLN,
        PARAM1,
        PARAM2,
        GTINSERNO,
        SERNO,
        GLNVENDOR,
        GLNPRODUCER,
        PRODID,
        SNID
    };
    /// <summary>
    /// Defines the enesemble PLState.
    /// </summary>
    public enum ProductionLineStateEnum : int
    {
        /// <summary>
        /// ProductionLineStateEnum and PLModuleStateEnum have the same three members with the same
        /// values (Stopped 0, Started 1, Paused 2), but they are distinct types, so moving a value
        /// from one to the other needs a cast.
        /// </summary>
        Stopped,
        Started,
        Paused
    };
    /// <summary>
    /// Defines the enesemble PLModuleState.
    /// </summary>
    public enum PLModuleStateEnum : int
    {
        Stopped,
        Started,
        Paused
    };
    /// <summary>
    /// Defines the enesemble SecureDeliveryNotificationOptions.
    /// </summary>
    [Flags]
    public enum SecureDeliveryNotificationOptions
    {
        /// <summary>
        /// These values are those of System.Net.Mail.DeliveryNotificationOptions. OnSuccess 1,
        /// OnFailure 2 and Delay 4 combine by OR (OnSuccess | OnFailure is 3), None is 0, and Never
        /// sits on its own high bit, 134217728 (0x08000000).
        /// </summary>
        Delay = 4,
        Never = 134217728,
        None = 0,
        OnFailure = 2,
        OnSuccess = 1
    };
    /// <summary>
    /// Defines the enesemble SecureMailPriority.
    /// </summary>
    public enum SecureMailPriority
    {
        /// <summary>
        /// The numbers match System.Net.Mail.MailPriority, and Normal is 0, so an unset priority
        /// reads as Normal.
        /// </summary>
        Normal = 0,
        Low = 1,
        High = 2
    };

    /// <summary>
    /// Defines the enesemble SecureTransferEncoding.
    /// </summary>
    internal enum SecureTransferEncoding
    {
        /// <summary>
        /// This enum is internal to the assembly, and these three values match the same-named
        /// members of System.Net.Mime.TransferEncoding.
        /// </summary>
        QuotedPrintable = 0,
        Base64 = 1,
        SevenBit = 2
    };
    /// <summary>
    /// Defines the enesemble ESynchronousRPC.
    /// </summary>
    public enum ESynchronousRPC : int
    {
        /// <summary>
        /// SendFailed is 0, so an outcome field that is never assigned reads as SendFailed.
        /// </summary>
        SendFailed,
        ReplyReceived,
        ServerError,
        Timeout
    };
    /// <summary>
    /// Defines the enesemble UnitIOBindingType.
    /// </summary>
    public enum UnitIOBindingTypeEnum : int
    {
        /// <summary>
        /// None is 0 and is the default; the binding modes then run from Continuous (1) to
        /// IOStartTimerMvt (5).
        /// </summary>
        None,
        Continuous,
        IOStartStop,
        IOStartTimer,
        IOStartStopMvt,
        IOStartTimerMvt
    };

    /// <summary>
    /// Defines the enesemble UserRole.
    /// </summary>
    [Serializable]
    public enum UserRoleEnum : int
    {
        /// <summary>
        /// UnAuthenticated is 0, so a role field that is never assigned reads as unauthenticated
        /// rather than as any granted role.
        /// </summary>
        UnAuthenticated,
        Administrators,
        Managers,
        Operators,
        Users,
        Users1,
        Users2,
        Users3,
        Users4,
        Users5,
        QualityUsers
    };
    #endregion

    #region enums.cs
    public enum ProductionLineModuleMsgTypeEnum
    {
        TagRead
    }

    public enum ReaderUnitMsgTypeEnum
    {
        TagRead,
        EndRead,
        EndWrite,
        Message,
        StartRead,
        GtinRead

    }

    /// <summary>
    /// Stopped is 0, so a reader unit state that is never assigned reads as Stopped.
    /// </summary>
    public enum ReaderUnitStateEnum
    {
        Stopped,
        Reading,
        Writing,
        Config
    }

    [Serializable]
    public enum ReaderUnitCmdTypeEnum
    {
        StartRead,
        StopRead,
        StartWrite,
        StopWrite
    }
    [Serializable]
    public enum ReaderUnitStartType
    {
        Start,
        StartMvt1,
        StartMvt2,
        StartReadData
    };

    [Serializable]
    public enum RFIDReaderCmdTypeEnum
    {
        ReaderUnitCmd,
        SetConfig,
        ClientRPCRequestCmd,
        ClientRPCResponseCmd
    }

    [Serializable]
    public enum RFIDReaderMsgTypeEnum
    {
        ReaderUnitMsg,
        Message,
        ClientRPCResponseMsg,
        ClientRPCResquestMsg
    }
    /// <summary>
    /// Defines the enesemble RPCMsgType.
    /// </summary>
    [Serializable]
    public enum RPCMsgTypeEnum
    {
        Xml,
        XmlToReader,
        XmlToPL,
        XmlReaderToClient,
        XmlPLToClient,
        XmlClientToClient
    };
    /// <summary>
    /// Defines enesemble RPCType
    /// </summary>
    [Serializable]
    public enum RPCTypeEnum
    {
        /// <summary>
        /// NotSet is 0, so an RPC type that is never assigned reads as NotSet and is not taken for
        /// Request.
        /// </summary>
        NotSet,
        Request,
        Reply
    }
    public enum NetworkCmdTypeEnum
    {
        Hello,
        KeepAlive,
        ClientDisconnect
    }

    public enum NetworkObjectTypeEnum
    {
        Standard,
        Ack,
        Nack
    }

    public enum TCPCmdTypeEnum
    {
        ToComplete
    };

    public enum TcpMsgTypeEnum
    {
        Connected,
        ConnectionClosing,
        ConnectionRefused
    };

    /// <summary>
    /// Hello is first here as in NetworkCmdTypeEnum, but the two are separate types and later
    /// members differ in value: KeepAlive is 1 there and 3 here.
    /// </summary>
    public enum NetworkMsgTypeEnum
    {
        Hello,
        ConnectionRefused,
        ConnectionClosing,
        KeepAlive,
        RPC
    }

    [Serializable]
    public enum ProductionLineCmdTypeEnum
    {
        PLModuleCmd,
        Start,
        Stop,
        Restore,
        Info,
        ClientRPCCmd,
        RPCClientResponseCmd
    };

    /// <summary>
    /// Here Start is 0, whereas in ProductionLineCmdTypeEnum it is 1 because PLModuleCmd comes
    /// first, so numeric values do not carry across the two enums.
    /// </summary>
    [Serializable]
    public enum PLModuleCmdTypeEnum
    {
        Start,
        Stop,
        Restore,
        Info,
        ClientRPCModuleCmd
    };

    [Serializable]
    public enum PLModuleMsgTypeEnum
    {
        StateChanged,
        GtinRead,
        Message,
        Stop
    };

    [Serializable]
    public enum ProductionLineMsgTypeEnum
    {
        PLModuleMsg,
        StateChanged,
        Message,
        ClientRPCResponseMsg,
        ClientRPCRequestMsg
    };

    /// <summary>
    /// Defines PortTypeEnum.
    /// </summary>
    [Serializable]
    public enum PortTypeEnum
    {
        Start,
        Stop,
        Movement1,
        Movement2,
        MovementStop
    }
    #endregion
}

namespace EVTAVAN.ARC.Engine.Admin
{
    #region Admin and Monitoring de ARCEngine, for ARCServer
    [Serializable]
    public enum AdminCmdEnum
    {
        /// <summary>
        /// Each member is set by the constructors of one AdminCmdBase subclass in this namespace,
        /// for example AskConfiguration by ConfigCmdGetConfiguration.
        /// </summary>
        ClearErrorCriticalCounters,
        AskArcStationState,
        AskArcDevicesState,
        ClearDeviceCounters,
        RegisterForEvents,
        UnregisterForEvents,
        AskConfiguration,
        TestConfiguration,
        SetConfiguration
    }
    [Serializable]
    public enum Status
    {
        /// <summary>
        /// The values are explicit, and NotAsked is 0, so an unassigned status reads as NotAsked.
        /// </summary>
        NotAsked      = 0,
        Asked         = 1,
        RepliedOK     = 2,
        RepliedKO     = 3,
        ReplyTimeout  = 4
    }
    public enum MonitoringMsgTypeEnum
    {
        CriticalError,
        Warning,
        Info
    }

    [Serializable]
    public enum EventMode
    {
        Input,
        Output
    }

    [Serializable]
    public enum AdminMsgEnum
    {
        /// <summary>
        /// ARCDevicesState is 0, which is the value AdminMsgBase.AdminMsgType keeps when no
        /// constructor assigns it, as with the parameterless constructors of
        /// ARCStationConfigurationMsg and of the two configuration responses.
        /// </summary>
        ARCDevicesState,
        ARCStationState,
        Configuration,
        TestConfigurationResponse,
        SetConfigurationResponse
    }

    /// <summary>
    /// ARCEventStateMsg.Msg holds an implementation of this interface, which exposes the message
    /// text and its timestamp.
    /// </summary>
    public interface IGetMonitoringMessage
    {
        string GetMonitoringMessage();
        DateTime TimeStamp { get; }
    }
    #endregion

    #region Implementations

    /// <summary>
    /// Version data is captured at construction, so an existing instance does not see a later
    /// change to the assembly file.
    /// </summary>
    public class VersionCommon
    {
        private Version  _commonVersion;
        private DateTime _commonLastWrite;

        #region CONSTRUCTOR
        public VersionCommon()
        {
            // GetExecutingAssembly yields the assembly that contains this class, not the process
            // entry assembly.
            _commonVersion   = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            // File.GetLastWriteTime returns the last write time of that assembly's file in local
            // time.
            _commonLastWrite = System.IO.File.GetLastWriteTime(System.Reflection.Assembly.GetExecutingAssembly().Location);
        }

        #endregion
        #region PUBLIC METHODS
        /// <summary>
        /// Each call builds a new TimestampedVersion from the two cached values, so separate
        /// callers get separate objects.
        /// </summary>
        public TimestampedVersion GetVersionCommon()
        {
            TimestampedVersion tv = new TimestampedVersion();
            tv.Set(_commonVersion, _commonLastWrite);
            return tv;
        }
        #endregion
    }
    #endregion
}
