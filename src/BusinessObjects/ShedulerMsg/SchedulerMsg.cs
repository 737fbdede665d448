/*
 * Holds one scheduler message, read from a DataRow or filled through its setters, and turns it
 * into the SqlParameter array for the stored-procedure call that creates scheduler client
 * messages. The parameter builder sends unset optional GLN and DataTransfer/MOH parameter strings
 * as "", empty headers and an unset workflow type as DBNull, and the DataTransfer, MES and Moh
 * enum names as fixed text. A separate method runs the header check of matching client filters by
 * reflection and reports whether any of them rejected the header.
 */
using System;
using System.Data;
using System.Data.SqlClient;


namespace EVTAVAN.ARC.Engine.BusinessObjects.ShedulerMsg
{
	public class SchedulerMsg
	{
		#region Private

		private string _pntId;
		private long _id;
		private int _line;
		private string _message;
		private string _header;
		private string _previousFail;
		private string _senderId;
		private string _senderModuleId;
		private string _responsId;
		private string _resultCode;
		private string _resultError;
		private DateTime _updDat;
		private int _isValide;
		private string _staId;
		private string _schemeId;
		/// <summary>
		/// Defaults to No_Internal_Data_Transfer, which is 0, so a message whose setter is never
		/// called goes out as no internal transfer.
		/// </summary>
		private int _schedulerCustomerSupplierInternalDataTransferInt = (int)SchedulerCustomerSupplierInternalDataTransfer.No_Internal_Data_Transfer;
		private int _schedulerTransactionTypeInt;
		/// <summary>
		/// Null means no workflow type was chosen; the parameter builder then sends DBNull instead
		/// of a number.
		/// </summary>
		private int? _schedulerCustomerSupplierWorkflowTypeInt = null;
		private string _modulemsgType;
		private string _ordtyp;
		private string _ordid;
		private string _linid;
		/// <summary>
		/// The "_" defaults here and in the MOH parameters below are non-empty, so they reach the
		/// database as "_"; only null or empty values are turned into "".
		/// </summary>
		private string _param1DataTransfer = "_";
		private string _param2DataTransfer = "_";
		private string _headerDataTransfer;
		private string _param1MOHDPD = "_";
		private string _param2MOHDPD = "_";
		private string _headerMOHDPD;
		private string _param1MOHDSD = "_";
		private string _param2MOHDSD = "_";
		private string _headerMOHDSD;
		private string _param1MOHDGR = "_";
		private string _param2MOHDGR = "_";
		private string _headerMOHDGR;
		private string _glnCmp;
		private string _glnOwner;
		private string _glnVend;
		#endregion

		/// <summary>
		/// DataTransfer and Moh are sent by name through ToString, so renaming those members
		/// changes the text passed to the database.
		/// </summary>
		public enum SchedulerClientModuleType
		{
			DataTransfer,
			Moh,
			BBDPrint,
			PSE,
			TRACELINK,
			RB,
			SAPIdoc,
			Attp,
			OpcUaClient,
			TRACELINKV2,
			rfXcel,
			Tracekey,
			SQLClientReq,
			Arvato,
			EUHub
		}

		public enum SchedulerClientModuleTypeDataTransferShemeId
		{
			MES
		}

		public enum SchedulerCustomerSupplierInternalDataTransfer
		{
			No_Internal_Data_Transfer,
			Internal_Data_Transfer
		}

		/// <summary>
		/// Stored as an int in SchedulerTransactionTypeInt, so member order fixes the values:
		/// POFinalConf is 0 and GRFinalConf is 2, and reordering would change what existing numbers
		/// mean.
		/// </summary>
		public enum SchedulerTransactionType
		{
			POFinalConf,
			SOFinalConf,
			GRFinalConf,
			SOCancelConf,
			POPSEConf,
			ReturnQualifConf
		}

		/// <summary>
		/// Kept as a nullable int in SchedulerCustomerSupplierWorkflowTypeInt; member order fixes
		/// the numbers, Standard_xxx being 0 and Distributor_zzz 3.
		/// </summary>
		public enum SchedulerCustomerSupplierWorkflowType
		{
            Standard_xxx,
			CMO_Supplier_xyx,
			CMO_Supplier_Distribution_Agreement_xyy,
			Distributor_zzz
		}

		#region Constructor

		public SchedulerMsg()
		{
		}

		/// <summary>
		/// Columns are read by name, so a row lacking one of these columns throws. A DBNull ID
		/// becomes "" through ToString, which Convert.ToInt64 rejects with a FormatException. LINE
		/// goes through Convert.ToInt16, so values outside -32768..32767 throw an OverflowException
		/// even though the field is an int. Fields not read here, such as PntId, stay at their
		/// defaults.
		/// </summary>
		public SchedulerMsg(DataRow oSCHMSG)
		{
			_header = oSCHMSG["HEADER"].ToString();
			_message = oSCHMSG["MESSAGE"].ToString();
			_id = Convert.ToInt64(oSCHMSG["ID"].ToString());
			_line = Convert.ToInt16(oSCHMSG["LINE"].ToString());
			_previousFail = oSCHMSG["PREVIOUSFAIL"].ToString();
			_senderId = oSCHMSG["SENDERID"].ToString();
			_senderModuleId = oSCHMSG["SENDERMODULEID"].ToString();
		}

		#endregion
		#region Properties
		public string PntId
		{
			get { return _pntId; }
			set { _pntId = value; }
		}

		/// <summary>
		/// Read-only; only the DataRow constructor sets it, so a message built with the empty
		/// constructor reports 0.
		/// </summary>
		public long Id
		{
			get { return _id; }

		}

		/// <summary>
		/// Read-only like Id; 0 unless the DataRow constructor filled it.
		/// </summary>
		public int Line
		{
			get { return _line; }

		}

		public string Message
		{
			get { return _message; }
			set
			{
				_message = value;
			}
		}

		public string Header
		{
			get { return _header; }
			set
			{
				_header = value;
			}

		}
		/// <summary>
		/// Read-only and only set from the PREVIOUSFAIL column; null for messages built with the
		/// empty constructor.
		/// </summary>
		public string PreviousFail
		{
			get
			{
				return _previousFail;
			}

		}

		public string SenderId
		{
			get
			{
				return _senderId;
			}
			set
			{
				_senderId = value;
			}

		}

		public string SenderModuleId
		{
			get
			{
				return _senderModuleId;
			}
			set
			{
				_senderModuleId = value;
			}

		}
		public string ResponsId
		{
			get
			{
				return _responsId;
			}
			set
			{
				_responsId = value;
			}

		}
		public string ResultCode
		{
			get
			{
				return _resultCode;
			}
			set
			{
				_resultCode = value;
			}

		}
		public string ResultError
		{
			get
			{
				return _resultError;
			}
			// Keeps the first error: after "A" is stored, assigning "B" leaves "A". Assigning null
			// or "" always clears it, and after that a new value such as "B" is accepted.
			set
			{
				if (string.IsNullOrEmpty(_resultError) || string.IsNullOrEmpty(value))
					_resultError = value;
			}

		}
		public DateTime UpdDat
		{
			get
			{
				return _updDat;
			}
			set
			{
				_updDat = value;
			}

		}

		public int IsValide
		{
			get
			{
				return _isValide;
			}
			set
			{
				_isValide = value;
			}

		}

		public string StaId
		{
			get
			{
				return _staId;
			}
			set
			{
				_staId = value;
			}

		}
		public string SchemeId
		{
			get
			{
				return _schemeId;
			}
			set
			{
				_schemeId = value;
			}

		}
		public int SchedulerCustomerSupplierInternalDataTransferInt
		{
			get
			{
				return _schedulerCustomerSupplierInternalDataTransferInt;
			}
			set
			{
				_schedulerCustomerSupplierInternalDataTransferInt = value;
			}

		}
		public int SchedulerTransactionTypeInt
		{
			get
			{
				return _schedulerTransactionTypeInt;
			}
			set
			{
				_schedulerTransactionTypeInt = value;
			}

		}
		/// <summary>
		/// Nullable so the parameter builder can tell "not set" from workflow type 0.
		/// </summary>
		public int? SchedulerCustomerSupplierWorkflowTypeInt
		{
			get
			{
				return _schedulerCustomerSupplierWorkflowTypeInt;
			}
			set
			{
				_schedulerCustomerSupplierWorkflowTypeInt = value;
			}

		}
		public string ModulemsgType
		{
			get
			{
				return _modulemsgType;
			}
			set
			{
				_modulemsgType = value;
			}

		}
		public string Ordtyp
		{
			get
			{
				return _ordtyp;
			}
			set
			{
				_ordtyp = value;
			}

		}
		public string Ordid
		{
			get
			{
				return _ordid;
			}
			set
			{
				_ordid = value;
			}

		}
		public string Linid
		{
			get
			{
				return _linid;
			}
			set
			{
				_linid = value;
			}

		}
		public string Param1DataTransfer
		{
			get
			{
				return _param1DataTransfer;
			}
			set
			{
				_param1DataTransfer = value;
			}

		}
		public string Param2DataTransfer
		{
			get
			{
				return _param2DataTransfer;
			}
			set
			{
				_param2DataTransfer = value;
			}
		}
		public string HeaderDataTransfer
		{
			get
			{
				return _headerDataTransfer;
			}
			set
			{
				_headerDataTransfer = value;
			}
		}
		public string Param1MOHDPD
		{
			get
			{
				return _param1MOHDPD;
			}
			set
			{
				_param1MOHDPD = value;
			}

		}
		public string Param2MOHDPD
		{
			get
			{
				return _param2MOHDPD;
			}
			set
			{
				_param2MOHDPD = value;
			}

		}
		public string HeaderMOHDPD
		{
			get
			{
				return _headerMOHDPD;
			}
			set
			{
				_headerMOHDPD = value;
			}

		}
		public string Param1MOHDSD
		{
			get
			{
				return _param1MOHDSD;
			}
			set
			{
				_param1MOHDSD = value;
			}

		}
		public string Param2MOHDSD
		{
			get
			{
				return _param2MOHDSD;
			}
			set
			{
				_param2MOHDSD = value;
			}

		}
		public string HeaderMOHDSD
		{
			get
			{
				return _headerMOHDSD;
			}
			set
			{
				_headerMOHDSD = value;
			}

		}
		public string Param1MOHDGR
		{
			get
			{
				return _param1MOHDGR;
			}
			set
			{
				_param1MOHDGR = value;
			}

		}
		public string Param2MOHDGR
		{
			get
			{
				return _param2MOHDGR;
			}
			set
			{
				_param2MOHDGR = value;
			}

		}
		public string HeaderMOHDGR
		{
			get
			{
				return _headerMOHDGR;
			}
			set
			{
				_headerMOHDGR = value;
			}
		}
		public string GlnCmp
		{
			get
			{
				return _glnCmp;
			}
			set
			{
				_glnCmp = value;
			}
		}
		public string GlnOwner
		{
			get
			{
				return _glnOwner;
			}
			set
			{
				_glnOwner = value;
			}
		}
		public string GlnVend
		{
			get
			{
				return _glnVend;
			}
			set
			{
				_glnVend = value;
			}
		}

		#endregion

		/// <summary>
		/// Built fresh on each call from the current property values, so set every property before
		/// calling. The (object) casts give both ternary branches one type so DBNull can stand
		/// beside a string or int. GlnOwner, GlnVend and the Param1/Param2 values become "" when
		/// null or empty, for example a Param1DataTransfer of null goes as "" while the default
		/// goes as "_". The four header values become DBNull when null or empty. PntId, GlnCmp, the
		/// sender ids, Message, Header and the order ids are passed as they are.
		/// </summary>
		public SqlParameter[] ProcCreateSchedulerMsgClientParam()
		{

			return new SqlParameter[] 
			{
				new SqlParameter("@PLANTID", PntId),
				new SqlParameter("@SCHEDULERTRANSACTIONTYPE", SchedulerTransactionTypeInt),
				new SqlParameter("@SCHEDULERCUSTOMERSUPPLIERINTERNALDATATRANSFER", SchedulerCustomerSupplierInternalDataTransferInt),
				new SqlParameter("@GLNCMP", GlnCmp),
				new SqlParameter("@GLNOWNER", (string.IsNullOrEmpty(GlnOwner))?"":GlnOwner),
				new SqlParameter("@GLNVEND", (string.IsNullOrEmpty(GlnVend))?"":GlnVend),
				new SqlParameter("@SCHEDULERCUSTOMERSUPPLIERWORKFLOWTYPE ", (!SchedulerCustomerSupplierWorkflowTypeInt.HasValue)?DBNull.Value: (object)SchedulerCustomerSupplierWorkflowTypeInt),
				new SqlParameter("@SENDERID",SenderId),
				new SqlParameter("@SENDERMODULEID", SenderModuleId),
				new SqlParameter("@MODULEMSGTYPE", ModulemsgType),
				new SqlParameter("@MESSAGE",Message ),
				new SqlParameter("@HEADER", Header),
				new SqlParameter("@ORDTYP", Ordtyp),
				new SqlParameter("@ORDID ", Ordid),
				new SqlParameter("@LINID", Linid),
				new SqlParameter("@PARAM1DATATRANSFER", (string.IsNullOrEmpty(Param1DataTransfer))?"":Param1DataTransfer),
				new SqlParameter("@PARAM2DATATRANSFER", (string.IsNullOrEmpty(Param2DataTransfer))?"":Param2DataTransfer),
				new SqlParameter("@HEADERDATATRANSFER", (!string.IsNullOrEmpty(HeaderDataTransfer))?HeaderDataTransfer:(object)DBNull.Value),
				new SqlParameter("@PARAM1MOHDPD", (string.IsNullOrEmpty(Param1MOHDPD))?"":Param1MOHDPD),
				new SqlParameter("@PARAM2MOHDPD", (string.IsNullOrEmpty(Param2MOHDPD))?"":Param2MOHDPD),
				new SqlParameter("@HEADERMOHDPD", (!string.IsNullOrEmpty(HeaderMOHDPD))?HeaderMOHDPD:(object)DBNull.Value),
				new SqlParameter("@PARAM1MOHDSD", (string.IsNullOrEmpty(Param1MOHDSD))?"":Param1MOHDSD),
				new SqlParameter("@PARAM2MOHDSD", (string.IsNullOrEmpty(Param2MOHDSD))?"":Param2MOHDSD),
				new SqlParameter("@HEADERMOHDSD", (!string.IsNullOrEmpty(HeaderMOHDSD))?HeaderMOHDSD:(object)DBNull.Value),
				new SqlParameter("@PARAM1MOHDGR", (string.IsNullOrEmpty(Param1MOHDGR))?"":Param1MOHDGR),
				new SqlParameter("@PARAM2MOHDGR", (string.IsNullOrEmpty(Param2MOHDGR))?"":Param2MOHDGR),
				new SqlParameter("@HEADERMOHDGR", (!string.IsNullOrEmpty(HeaderMOHDGR))?HeaderMOHDGR:(object)DBNull.Value),
				new SqlParameter("@TYPCLIDATATRANSFER", SchedulerClientModuleType.DataTransfer.ToString()),
				new SqlParameter("@TYPCLIDATATRANSFERSCHEMEID", SchedulerClientModuleTypeDataTransferShemeId.MES.ToString()),
				new SqlParameter("@TYPCLIMOH", SchedulerClientModuleType.Moh.ToString())
			};

		}

		/// <summary>
		/// Returns false as soon as a filter whose ToString equals the ClientHeaderFilter name
		/// returns false from its verifHeader method for this header. Any exception in that call is
		/// caught and ignored, so a filter lacking verifHeader, returning a non-bool or throwing
		/// counts as passing. Other filters are skipped.
		/// </summary>
		public bool schedulerScheckFilterClientHeaderFilter(FilterList<ClientFilterBase> filterList, string header)
		{
			foreach (var item in filterList)
			{
				if (item.ToString() == "EVTAVAN.ARC.Engine.ClientHeaderFilter")
				{
					var oo = item.GetType();
					try
					{
						var mi = oo.GetMethod("verifHeader");
						var paramValue = new object[] { header };
						var result = (bool)mi.Invoke(item, paramValue);
						if (result == false)
							return false;
					}
					catch (Exception) {}
				}
			}
			// Reached when the list is empty or no matching filter returned false.
			return true;
		}
	}
}
