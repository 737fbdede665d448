/*
 * Declares the enumerations the engine shares: client codes, Tracelink file-name layouts,
 * serial-number upload types and options, and order message kinds. All of them are nested in a
 * class with no fields, so code refers to them as GlobalParam.X. Each enum member takes the
 * integer position it is declared at, starting from 0. If those numbers are stored or cast
 * anywhere, inserting or reordering members changes what they mean.
 */
using System;

namespace EVTAVAN.ARC.Engine
{
    public class GlobalParam
    {
        //Codice univoco che identifica ogni cliente
        public enum arcClientName
        {
            RENRILIO,
            VELBETOR,
            FENSATIX,
            LORNEZA,
            IXDALIN,
            COIL,
            ELBETEC,
            PELVALIO,
            MELVIRO,
            EVTAVAN,
            BRILELIX,
            OBLETRA,
            CYTARIX,
            RALVOFEN,
            CYTEBEX,
            WELTAREL,
            NORRETRA,
            TALMEVEX,
            ALTARIA,
            GALLAVEX,
            NORLELIO,
            PRILERO,
            DALNOFEN,
            VALNERO,
            LANDEBEX,
            DALDALIA,
            LANRELIA,
            QUADAVIO,
            IXVALIO,
            PRINEFEN,
            RENVEBEX,
            ALVATO,
            BRINEBEX
        }

        /// <summary>
        /// Each of the first three members is named after its own pattern, so calling ToString() on
        /// the value returns the pattern text itself. GlnDateTime is named differently, so its
        /// layout comes only from its summary.
        /// </summary>
        public enum TracelinkFileNameFormat
        {
            /// <summary>
            /// SiteId_BatchId_MMDDYY_HHMM_CA
            /// </summary>
            SiteId_BatchId_MMDDYY_HHMM_CA,
            /// <summary>
            /// DAStationIdConf_ModuleIdConf_Order_NumInst
            /// </summary>
            DAStationIdConf_ModuleIdConf_Order_NumInst,
            /// <summary>
            /// SiteId_DASOStationId_ModuleId_Order_NumInst
            /// </summary>
            SiteId_DASOStationId_ModuleId_Order_NumInst,
            /// <summary>
            /// GlnDateTime : GLN_YYYY-MM-DD-HH-mm-ss_Counter
            /// </summary>
            GlnDateTime
        }


        /// <summary>
        /// This constructor is empty and the class holds no instance state, so creating an instance
        /// gives nothing beyond access to the type.
        /// </summary>
        public GlobalParam()
        {
        }

        /// <summary>
        /// Numbered CHINA = 0, TRACELINK = 1, CHINALEVEL = 2.
        /// </summary>
        public enum SNUploadFileType
        {
            CHINA,
            TRACELINK,
            CHINALEVEL
        }

        /// <summary>
        /// default(SNUploadFileTypeTracelink_PF_format) is AI0121, the first member, with value 0.
        /// </summary>
        public enum SNUploadFileTypeTracelink_PF_format
        {
            AI0121,
            CNEDMC
        }
        /// <summary>
        /// default(SNUploadFileTypeTracelink_PF_RangeList) is Range, with value 0, and List is 1.
        /// </summary>
        public enum SNUploadFileTypeTracelink_PF_RangeList
        {
            Range,
            List
        }

        /// <summary>
        /// Numbered in declaration order, from FINALCONF = 0 through EUHubMDReportRequest = 30 (31
        /// members).
        /// </summary>
        [Serializable()]
        public enum orderMessageType
        {
            FINALCONF,
            PARTIALCONF,
            REJECTORDER,
            REJECTITEM,
            FINALCONFSALES,
            MSG,
            SALECANCELLATION,
            PTSPackageReceiver,
            PTSPackageSender,
            GoodsPurchasing,
            GoodsReturning,
            DataTransferMES,
            PSEProductionClose,
            ReturnConfirmation,
            ReturnDesactivation,
            ManualSalesCancel,
            RPC_DN_Request,
            RPC_Read_Item,
            RPC_Unpack_Item,
            RPC_Reject_Item,
            Reject_Item,
            RPC_Sample_Item,
            Sample_Item,
            RPC_Item_Status,
            RPC_Return_Item,
            ReturnOrderConfirmation,
            ReturnItemsDestroyConfirmation,
            ArcMessageSplitOrder,
            MasterDataConfirmation,
            ArcMessageSNId,
            EUHubMDReportRequest
        }
    }
}
