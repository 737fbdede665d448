/*
 * Wraps stored procedures that assign orders, copy parameter data and read packing information,
 * all on the shared connection held by this SqlManager. Each write method builds a SqlCommand with
 * typed parameters and calls CheckConnection under a lock on the instance. It then runs inside
 * either the caller's SqlTransaction or one it opens itself, and reads a text status from an
 * output parameter. When the method owns the transaction, it commits only when that status is
 * exactly "OK" and rolls back otherwise; a caller that passes its own transaction must commit or
 * roll back itself. Query methods go through ExecuteQuery and turn failure into ArcException,
 * while reader methods hand back an open SqlDataReader for the caller to consume and close.
 */
using System;
using System.Data.SqlClient;
using System.Data;

namespace EVTAVAN.ARC.Engine
{
	public partial class SqlManager : IDisposable
	{
		public string ProcPreAssignOrder(string parPntid, string parMacgrp, string parMacid, string parOrdtyp, string parOrdid, string parLinid, bool parMulti,
		string parAddPercOverload, string parAddSuppNumber, string parSnRange, string parDblAssign, DateTime parDummyDate, SqlTransaction sqlTransaction)
		{
			string data = "";
			SqlCommand cmd = null;
			cmd = new SqlCommand();
			cmd.CommandText = "dbo.ProcPreAssignOrder";
			cmd.CommandType = CommandType.StoredProcedure;
			// Registered but never read here; the outcome is taken solely from @data, not from the
			// procedure's integer return value.
			cmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4,
			ParameterDirection.ReturnValue, true,
			10, 0, String.Empty,
			DataRowVersion.Current, null));
			// Each input is declared with a fixed VarChar size before values are known; SqlClient
			// uses Size to bound the value sent, so a longer string for @PNTID (6) or @MACGRP (20)
			// is cut to that length rather than rejected.
			cmd.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@MACGRP", SqlDbType.VarChar, 20,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@MACID", SqlDbType.VarChar, 20,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@ORDTYP", SqlDbType.VarChar, 6,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@ORDID", SqlDbType.VarChar, 20,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@LINID", SqlDbType.VarChar, 6,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@MULTIORDER", SqlDbType.VarChar, 1,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@ADDPERCOVERLOAD", SqlDbType.VarChar, 20,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@ADDSUPPNUMBER", SqlDbType.VarChar, 20,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@SNRANGE", SqlDbType.VarChar, 1,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@DBLASSIGN", SqlDbType.VarChar, 1,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@DUMMYDATE", SqlDbType.DateTime));
			// Output-only, up to 100 characters; the procedure writes its status text here, and
			// "OK" is the only value treated as success.
			cmd.Parameters.Add(new SqlParameter("@data", SqlDbType.VarChar, 100,
			ParameterDirection.Output, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));

			// Both locks are on the same object and Monitor locks are re-entrant, so the inner
			// lock adds no wait; together they keep any other call on this instance that also
			// locks it from using _sqlConnection until the command finishes.
			lock (this)
			{
				CheckConnection();

				lock (this)
				{
					// Start a local transaction.
					SqlTransaction tran = sqlTransaction ?? _sqlConnection.BeginTransaction();
					// The transaction is obtained before the try, so a failure in BeginTransaction
					// propagates to the caller instead of being returned as text.
					try
					{
						// The command is bound to whichever transaction is in use; SqlClient
						// rejects a command on a connection with a pending local transaction
						// unless the command carries that transaction.
						cmd.Transaction = tran;

						cmd.Parameters["@PNTID"].Value = parPntid;
						cmd.Parameters["@MACGRP"].Value = parMacgrp;
						cmd.Parameters["@MACID"].Value = parMacid;
						cmd.Parameters["@ORDTYP"].Value = parOrdtyp;
						cmd.Parameters["@ORDID"].Value = parOrdid;
						cmd.Parameters["@LINID"].Value = parLinid;
						// VarChar(1) flag: true becomes 'Y', false becomes 'N'.
						if (parMulti) cmd.Parameters["@MULTIORDER"].Value = 'Y'; else cmd.Parameters["@MULTIORDER"].Value = 'N';
						cmd.Parameters["@ADDPERCOVERLOAD"].Value = parAddPercOverload;
						cmd.Parameters["@ADDSUPPNUMBER"].Value = parAddSuppNumber;
						cmd.Parameters["@SNRANGE"].Value = parSnRange;
						cmd.Parameters["@DBLASSIGN"].Value = parDblAssign;

						// default(DateTime) is the "no date" marker and becomes SQL NULL; it also
						// lies before the earliest value a SQL Server datetime accepts (year
						// 1753), so sending it unchanged would fail.
						if (parDummyDate == default(DateTime))
						{
							cmd.Parameters["@DUMMYDATE"].Value = DBNull.Value;
						}
						else
						{
							// Only the day is kept: a value carrying 14:30 is sent as the same day
							// at 00:00.
							parDummyDate = parDummyDate.Date;
							cmd.Parameters["@DUMMYDATE"].Value = parDummyDate;
						}
						cmd.Connection = _sqlConnection;
						// ExecuteNonQuery fills output parameters once it returns, so @data can be
						// read right after it.
						cmd.ExecuteNonQuery();

						// If the procedure returns OK, commit the order.
						// Otherwise, abort.
						data = cmd.Parameters["@data"].Value.ToString();

						// Attempt to commit the transaction.
						// If sqlTransaction was passed in, then allow the caller to commit it. 
						if (sqlTransaction == null)
						{
							// Exact, case-sensitive comparison: "ok", "OK " or an empty string (a
							// NULL @data becomes "" through DBNull.ToString) all lead to rollback.
							if (data == "OK")
								tran.Commit();
							else
								tran.Rollback();
						}
					}
					catch (Exception e)
					{
						// Any exception from the SQL call or from Commit is turned into the
						// returned string; only a failure inside Rollback would still escape this
						// method.
						data = e.Message;
						// Attempt to roll back the transaction. 
						// If sqlTransaction was passed in, then allow the caller to roll back.
						if(sqlTransaction == null)
							tran.Rollback();
					}
					// Detaches the transaction from the command on both the success and the
					// failure path.
					cmd.Transaction = null;
				}
			}
			return data;
		}

		/// <summary>
		/// Same flow as ProcPreAssignOrder for dbo.ProcReworkAssignOrder, without the multi-order,
		/// overload, supplier, serial-range, double-assign and date inputs. Unlike the other write
		/// methods, the transaction argument comes before the last string argument,
		/// parTypeOfRework.
		/// </summary>
		public string ProcReworkAssignOrder(string parPntid, string parMacgrp, string parMacid, string parOrdtyp, string parOrdid, string parLinid, SqlTransaction sqlTransaction, string parTypeOfRework)
		{
			string data = "";
			SqlCommand cmd = null;
			cmd = new SqlCommand();
			cmd.CommandText = "dbo.ProcReworkAssignOrder";
			cmd.CommandType = CommandType.StoredProcedure;
			// As in ProcPreAssignOrder, the return value is declared but not read.
			cmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4,
			ParameterDirection.ReturnValue, true,
			10, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@MACGRP", SqlDbType.VarChar, 20,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@MACID", SqlDbType.VarChar, 20,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@ORDTYP", SqlDbType.VarChar, 6,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@ORDID", SqlDbType.VarChar, 20,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@LINID", SqlDbType.VarChar, 6,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			
			// Receives parTypeOfRework, up to 20 characters; no other input carries the kind of
			// rework.
			cmd.Parameters.Add(new SqlParameter("@UPDLOG", SqlDbType.VarChar, 20,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@data", SqlDbType.VarChar, 100,
			ParameterDirection.Output, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));

			lock (this)
			{
				CheckConnection();

				lock (this)
				{
					// Start a local transaction.
					SqlTransaction tran = sqlTransaction ?? _sqlConnection.BeginTransaction();
					try
					{
						cmd.Transaction = tran;

						cmd.Parameters["@PNTID"].Value = parPntid;
						cmd.Parameters["@MACGRP"].Value = parMacgrp;
						cmd.Parameters["@MACID"].Value = parMacid;
						cmd.Parameters["@ORDTYP"].Value = parOrdtyp;
						cmd.Parameters["@ORDID"].Value = parOrdid;
						cmd.Parameters["@LINID"].Value = parLinid;
						
						cmd.Parameters["@UPDLOG"].Value = parTypeOfRework;
						cmd.Connection = _sqlConnection;
						cmd.ExecuteNonQuery();

						// If the procedure returns OK, commit the order.
						// Otherwise, abort.
						data = cmd.Parameters["@data"].Value.ToString();

						// Attempt to commit the transaction.
						// If sqlTransaction was passed in, then allow the caller to commit it. 
						if (sqlTransaction == null)
						{
							// Same commit rule: only an exact "OK" from @data commits a
							// transaction this method opened.
							if (data == "OK")
								tran.Commit();
							else
								tran.Rollback();
						}
					}
					catch (Exception e)
					{
						// Returns the message instead of rethrowing, like ProcPreAssignOrder; the
						// two copy methods below rethrow instead.
						data = e.Message;
						// Attempt to roll back the transaction. 
						// If sqlTransaction was passed in, then allow the caller to roll back.
						if (sqlTransaction == null)
							tran.Rollback();
					}
					cmd.Transaction = null;
				}
			}
			return data;
		}

		/// <summary>
		/// Runs the procedure ProcGetFdcParamHdPLOrder through ExecuteQuery and returns the
		/// SqlQueryResult only on success; when IsSuccess is false it throws ArcException carrying
		/// ErrorMessageMini, so callers never receive a failed result.
		/// </summary>
		public SqlQueryResult ProcGetFdcParamHdPLOrder(string parPntid, string parOrdtyp, string parPlType, string parOrdid, string parPackTyp, SqlTransaction sqlTransaction)
		{
			// Values are set in the constructor, and a null argument is replaced by DBNull.Value
			// so it reaches the procedure as SQL NULL; the write methods in this file assign the
			// raw values instead.
			SqlParameter[] sqlParam = new SqlParameter[] { new SqlParameter("@PNTID", SqlDbType.VarChar, 6,
			ParameterDirection.Input, true,0, 0, String.Empty,DataRowVersion.Current, (object)parPntid?? DBNull.Value),
			new SqlParameter("@ORDTYP", SqlDbType.VarChar, 6, ParameterDirection.Input, true,0, 0, String.Empty,DataRowVersion.Current, (object)parOrdtyp?? DBNull.Value),
			new SqlParameter("@PLTYPE", SqlDbType.VarChar, 40, ParameterDirection.Input, true,0, 0, String.Empty,DataRowVersion.Current, (object)parPlType?? DBNull.Value),
			new SqlParameter("@ORDID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, String.Empty, DataRowVersion.Current, (object)parOrdid ?? DBNull.Value),
			new SqlParameter("@PACKTYP", SqlDbType.VarChar, 1, ParameterDirection.Input, true,0, 0, String.Empty,DataRowVersion.Current, (object)parPackTyp ?? DBNull.Value) };

			// The procedure name has no dbo. prefix, unlike the SqlCommand-based methods, and the
			// caller's transaction is passed straight through.
			SqlQueryResult sqlRes = ExecuteQuery("ProcGetFdcParamHdPLOrder", sqlParam, false, 30, sqlTransaction, CommandType.StoredProcedure);

			if (sqlRes.IsSuccess == false) throw new ArcException(sqlRes.ErrorMessageMini);

			return sqlRes;
		}
		/// <summary>
		/// Same inputs, sizes and error handling as ProcGetFdcParamHdPLOrder, but calls
		/// ProcGetFdcParamHdValueforAllFdcParamHdPL.
		/// </summary>
		public SqlQueryResult ProcGetFdcParamHdValueforAllFdcParamHdPL(string parPntid, string parOrdtyp, string parPlType, string parOrdid, string parPackTyp, SqlTransaction sqlTransaction)
		{
			SqlParameter[] sqlParam = new SqlParameter[] { new SqlParameter("@PNTID", SqlDbType.VarChar, 6,
			ParameterDirection.Input, true,0, 0, String.Empty,DataRowVersion.Current, (object)parPntid?? DBNull.Value),
			new SqlParameter("@ORDTYP", SqlDbType.VarChar, 6, ParameterDirection.Input, true,0, 0, String.Empty,DataRowVersion.Current, (object)parOrdtyp?? DBNull.Value),
			new SqlParameter("@PLTYPE", SqlDbType.VarChar, 40, ParameterDirection.Input, true,0, 0, String.Empty,DataRowVersion.Current, (object)parPlType?? DBNull.Value),
			new SqlParameter("@ORDID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, String.Empty, DataRowVersion.Current, (object)parOrdid ?? DBNull.Value),
			new SqlParameter("@PACKTYP", SqlDbType.VarChar, 1, ParameterDirection.Input, true,0, 0, String.Empty,DataRowVersion.Current, (object)parPackTyp ?? DBNull.Value) };

			SqlQueryResult sqlRes = ExecuteQuery("ProcGetFdcParamHdValueforAllFdcParamHdPL", sqlParam, false, 30, sqlTransaction, CommandType.StoredProcedure);

			if (sqlRes.IsSuccess == false) throw new ArcException(sqlRes.ErrorMessageMini);

			return sqlRes;
		}
		/// <summary>
		/// Calls dbo.ProcCopyWdcbomdtparMesparamdt for one plant, order, line and material with the
		/// same transaction and "OK" rules as the assign methods, except that an exception is
		/// rethrown after rollback rather than returned.
		/// </summary>
		public string ProcCopyWDCBOMDTPAR_MESPARAMDT(string parPlant, string parOrdid, string parLineId, string parMatid, SqlTransaction sqlTransaction)
		{
			string data = "";
			SqlCommand cmd = null;
			cmd = new SqlCommand();
			cmd.CommandText = "dbo.ProcCopyWdcbomdtparMesparamdt";
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			// Sizes differ from the assign methods: @ORDID allows 30 characters and @LINEID 10,
			// against 20 and 6 elsewhere.
			cmd.Parameters.Add(new SqlParameter("@ORDID", SqlDbType.VarChar, 30,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@LINEID", SqlDbType.VarChar, 10,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@MATID", SqlDbType.VarChar, 20,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			// The output is named @DATA in upper case here and holds up to 200 characters; the
			// read below must use the same spelling.
			cmd.Parameters.Add(new SqlParameter("@DATA", SqlDbType.VarChar, 200,
			ParameterDirection.Output, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));

			lock (this)
			{
				CheckConnection();

				lock (this)
				{
					// Start a local transaction.
					SqlTransaction tran = sqlTransaction ?? _sqlConnection.BeginTransaction();
					try
					{
						cmd.Transaction = tran;

						// parPlant is what fills @PNTID.
						cmd.Parameters["@PNTID"].Value = parPlant;
						cmd.Parameters["@ORDID"].Value = parOrdid;
						cmd.Parameters["@LINEID"].Value = parLineId;
						cmd.Parameters["@MATID"].Value = parMatid;

						cmd.Connection = _sqlConnection;
						cmd.ExecuteNonQuery();

						// If the procedure returns OK, commit the order.
						// Otherwise, abort.
						data = cmd.Parameters["@DATA"].Value.ToString();

						// Attempt to commit the transaction.
						// If sqlTransaction was passed in, then allow the caller to commit it. 
						if (sqlTransaction == null)
						{
							if (data == "OK")
								tran.Commit();
							else
								tran.Rollback();
						}
					}
					catch (Exception e)
					{
						data = e.Message;
						// Attempt to roll back the transaction. 
						// If sqlTransaction was passed in, then allow the caller to roll back.
						if (sqlTransaction == null)
							tran.Rollback();

						// Rethrows with the original stack trace after rolling back a self-opened
						// transaction, so the message stored in data is not returned on this path.
						throw;
					}
					cmd.Transaction = null;
				}
			}
			return data;
		}

		/// <summary>
		/// Calls dbo.ProcCopyFdcparamhdMesparamdt to copy one named field value for an order line
		/// and pack type; no plant id is sent. Transaction, "OK" and rethrow rules match
		/// ProcCopyWDCBOMDTPAR_MESPARAMDT.
		/// </summary>
		public string ProcCopyFDCPARAMHD_MESPARAMDT(string parOrdid, string parLineId, string parFieldName, string parFieldValue, string parPackTyp, SqlTransaction sqlTransaction)
		{
			string data = "";
			SqlCommand cmd = null;
			cmd = new SqlCommand();
			cmd.CommandText = "dbo.ProcCopyFdcparamhdMesparamdt";
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.Add(new SqlParameter("@ORDID", SqlDbType.VarChar, 20,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@LINEID", SqlDbType.VarChar, 6,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@FIELDNAME", SqlDbType.VarChar, 50,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			// NVarChar, unlike every other input in this file, so non-ASCII text in parFieldValue
			// keeps its characters; at most 200 characters are sent.
			cmd.Parameters.Add(new SqlParameter("@FIELDVALUE", SqlDbType.NVarChar, 200,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@PACKTYP", SqlDbType.VarChar, 1,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@DATA", SqlDbType.VarChar, 200,
			ParameterDirection.Output, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));

			lock (this)
			{
				CheckConnection();

				lock (this)
				{
					// Start a local transaction.
					SqlTransaction tran = sqlTransaction ?? _sqlConnection.BeginTransaction();
					try
					{
						cmd.Transaction = tran;

						cmd.Parameters["@ORDID"].Value = parOrdid;
						cmd.Parameters["@LINEID"].Value = parLineId;
						cmd.Parameters["@FIELDNAME"].Value = parFieldName;
						cmd.Parameters["@FIELDVALUE"].Value = parFieldValue;
						cmd.Parameters["@PACKTYP"].Value = parPackTyp;
						cmd.Connection = _sqlConnection;
						cmd.ExecuteNonQuery();

						// If the procedure returns OK, commit the order.
						// Otherwise, abort.
						data = cmd.Parameters["@DATA"].Value.ToString();

						// Attempt to commit the transaction.
						// If sqlTransaction was passed in, then allow the caller to commit it. 
						if (sqlTransaction == null)
						{
							// A status other than exactly "OK" rolls back a transaction this
							// method opened, even though no exception is raised.
							if (data == "OK")
								tran.Commit();
							else
								tran.Rollback();
						}
					}
					catch (Exception e)
					{
						data = e.Message;
						// Attempt to roll back the transaction. 
						// If sqlTransaction was passed in, then allow the caller to roll back.
						if (sqlTransaction == null)
							tran.Rollback();

						// As in the other copy method, a caller-supplied transaction is left for
						// the caller to roll back before it sees the exception.
						throw;
					}
					cmd.Transaction = null;
				}
			}
			return data;
		}

		/// <summary>
		/// Runs dbo.ProcGetInfoPack and returns the open SqlDataReader; the caller owns it and must
		/// close it, and until then the reader keeps reading from _sqlConnection.
		/// </summary>
		public SqlDataReader ProcGetInfoPack(string parPntid, string parItemId, string parSerNo, string parTypeRequest)
		{
			SqlCommand cmd = null;
			cmd = new SqlCommand();
			cmd.CommandText = "dbo.ProcGetInfoPack";
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4,
			ParameterDirection.ReturnValue, true,
			10, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@ITEMID", SqlDbType.VarChar, 20,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@SERNO", SqlDbType.VarChar, 20,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@TYPREQUEST", SqlDbType.VarChar, 20,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			// Declared as output, but its value is not read in this method.
			cmd.Parameters.Add(new SqlParameter("@data", SqlDbType.VarChar, 100,
			ParameterDirection.Output, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));

			SqlDataReader ds = null;

			// The locks cover only starting the reader; rows are read by the caller after they are
			// released.
			lock (this)
			{
				CheckConnection();

				lock (this)
				{
					cmd.Parameters["@PNTID"].Value = parPntid;
					cmd.Parameters["@ITEMID"].Value = parItemId;
					cmd.Parameters["@SERNO"].Value = parSerNo;
					cmd.Parameters["@TYPREQUEST"].Value = parTypeRequest;
					cmd.Connection = _sqlConnection;
					// No transaction is set on this command, so it must not be called while a
					// local transaction opened on _sqlConnection is pending; SqlClient rejects
					// such a command.
					ds = cmd.ExecuteReader();
				}
			}
			return ds;
		}
	
		/// <summary>
		/// Same as ProcGetInfoPack but calls dbo.ProcGetInfoPackExpectedItem, with identical
		/// parameters and the same reader ownership.
		/// </summary>
		public SqlDataReader ProcGetInfoPackExpectedItem(string parPntid, string parItemId, string parSerNo, string parTypeRequest)
		{
			SqlCommand cmd = null;
			cmd = new SqlCommand();
			cmd.CommandText = "dbo.ProcGetInfoPackExpectedItem";
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4,
			ParameterDirection.ReturnValue, true,
			10, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@ITEMID", SqlDbType.VarChar, 20,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@SERNO", SqlDbType.VarChar, 20,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@TYPREQUEST", SqlDbType.VarChar, 20,
			ParameterDirection.Input, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));
			cmd.Parameters.Add(new SqlParameter("@data", SqlDbType.VarChar, 100,
			ParameterDirection.Output, true,
			0, 0, String.Empty,
			DataRowVersion.Current, null));

			SqlDataReader ds = null;

			lock (this)
			{
				CheckConnection();

				lock (this)
				{
					cmd.Parameters["@PNTID"].Value = parPntid;
					cmd.Parameters["@ITEMID"].Value = parItemId;
					cmd.Parameters["@SERNO"].Value = parSerNo;
					cmd.Parameters["@TYPREQUEST"].Value = parTypeRequest;
					cmd.Connection = _sqlConnection;
					// Same rule as ProcGetInfoPack: this command carries no transaction.
					ds = cmd.ExecuteReader();
				}
			}
			return ds;
		}
	}
}
