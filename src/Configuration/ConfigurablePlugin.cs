/*
 * Base class for configurable plugins that form a tree through _ParentPlugin, where each plugin's
 * full name is its ancestors' names joined by backslashes. Static helpers pick out or replace one
 * segment of such a path by its depth. InitializePlugin must run first, because it supplies the
 * lock object that Connected, ClearCounters and AddMonitoringMessage take. SetContext must also be
 * called before any monitoring message, since AddMonitoringMessage reads the audit settings from
 * the context. Setting Connected updates this plugin's MonitoredDeviceState and then passes the
 * new value down to child plugins chosen by _PluginType.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Security;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using EVTAVAN.ARC.Engine.Admin;
using EVTAVAN.ARC.Engine.Configuration.DeviceControls;
using System.Threading;
namespace EVTAVAN.ARC.Engine.Configuration	
{
	public abstract class ConfigurablePlugin : IDisposable
	{
		// Fields
		   protected ConfigurablePlugin _ParentPlugin;
		   protected string _Name = string.Empty;
		   protected string _DisplayName = string.Empty;
		   private PropertyBag _CustomConfig = new PropertyBag();
		   protected PluginTypeEnum _PluginType;
		   /// <summary>
		   /// Matches runs of word characters, '#', '-', '+', '&amp;', '_' and spaces; IsValidName
		   /// uses it to decide whether a name is made only of these characters.
		   /// </summary>
		   private static Regex _CheckNameRegex = new Regex(@"[\w#\-\+&_ ]+");
		   public const char PathSeparator = '\\';
		   private static char[] _PathSplitList = new char[]{'\\'};
		   private ARCEngineExecutionContext _Context;
		   private PluginInfo _PluginInfo;
		   private ARCAuditLog _AuditLog;
		private string _PreviousMessage;
		   protected object _DeviceStateListSync;

		// Properties
		public virtual string Comments
		{
			get
			{
				return string.Empty;
			}
		}

		public virtual string Name
		{
			get
			{
				return this._Name;
			}
		}

		/// <summary>
		/// Built recursively up the parent chain: a unit "U1" under reader "R1" gives "R1\U1".
		/// </summary>
		public string FullName
		{
			get
			{
				if (this._ParentPlugin == null)
				{
					return this._Name;
				}
				return (this._ParentPlugin.FullName + @"\" + this._Name);
			}
		}

		public virtual string DisplayName
		{
			get
			{
				// Falls back to _Name when _DisplayName is null or empty, which is how both
				// InitializePlugin and SetDisplayName store a display name equal to the name.
				return ((string.IsNullOrEmpty(this._DisplayName)) ? this._Name : this._DisplayName);
			}
		}

		public virtual string EditDisplayName
		{
			get
			{
				// Returns the raw stored value, so it can be null or empty when no separate
				// display name was given.
				return this._DisplayName;
			}
		}

		public string FullDisplayName
		{
			get
			{
				if (this._ParentPlugin == null)
				{
					return this.DisplayName;
				}
				return (this._ParentPlugin.FullDisplayName + " / " + this.DisplayName);
			}
		}

		public ConfigurablePlugin ParentPlugin
		{
			get
			{
				return this._ParentPlugin;
			}
		}

		public PropertyBag CustomConfig
		{
			get
			{
				return this._CustomConfig;
			}
		}

		public PluginTypeEnum PluginType
		{
			get
			{
				return this._PluginType;
			}
		}

		public ARCEngineExecutionContext Context
		{
			get
			{
				return this._Context;
			}
		}

		// Methods
		public static bool IsValidName(string name)
		{
			MatchCollection result = _CheckNameRegex.Matches(name);
			// Valid only if the whole name is one match: "Dock 1" gives one match of length 6 and
			// passes, while "a/b" gives two matches and fails; an empty name gives no match and
			// fails.
			return (result.Count == 1 && result[0].Length == name.Length);
		}

		public static string GetReaderName(string fullName)
		{
			return GetPartName(fullName, 0);
		}

		public static string GetUnitName(string fullName)
		{
			return GetPartName(fullName, 1);
		}

		/// <summary>
		/// "R1\U1\F1" yields "R1\U1"; "R1" has no unit segment, so it is returned unchanged.
		/// </summary>
		public static string GetUnitFullName(string fullName)
		{
			string unitPart = GetPartName(fullName, 1);
			if(!string.IsNullOrEmpty(unitPart))
				return GetPartName(fullName, 0) + @"\" + unitPart;
			return fullName;
		}

		public static string GetUnitFilterName(string fullName)
		{
			return GetPartName(fullName, 2);
		}

		public static string GetClientName(string fullName)
		{
			return GetPartName(fullName, 0);
		}

		public static string GetClientFilterName(string fullName)
		{
			return GetPartName(fullName, 1);
		}
		public static string GetIODeviceName(string fullName)
		{
			return GetPartName(fullName, 0);
		}

		public static string GetIOPortName(string fullName)
		{
			return GetPartName(fullName, 1);
		}

		public static string GetProductionLineName(string fullName)
		{
			return GetPartName(fullName, 0);
		}

		public static string GetPLModuleName(string fullName)
		{
			return GetPartName(fullName, 1);
		}

		public static string UpdateReaderName(string fullName, string newName)
		{
			return UpdatePartName(fullName, 0, newName);
		}

		public static string UpdateIODeviceName(string fullName, string newName)
		{
			return UpdatePartName(fullName, 0, newName);
		}

		/// <summary>
		/// Replaces the segment at the given depth and rejoins with backslashes: "R1\U1" at level 0
		/// with "R2" gives "R2\U1"; if the path has too few segments, it is returned as is.
		/// </summary>
		private static string UpdatePartName(string fullName, int level, string newName)
		{
			string[] parts = fullName.Split(_PathSplitList);
			if (parts == null || parts.Length <= level)
				return fullName;
			parts[level] = newName;
			string beginning = parts[0];
			for (int i = 1; i < parts.Length; i++)
				beginning += @"\" + parts[i];
			return beginning;
		}

		/// <summary>
		/// Level 0 is the top plugin (reader, client, IO device, production line), level 1 the
		/// child (unit, client filter, port, module), and level 2 a unit filter; a missing level
		/// yields an empty string.
		/// </summary>
		private static string GetPartName(string fullName, int level)
		{
			string[] parts = fullName.Split(_PathSplitList);
			if (parts == null || parts.Length <= level)
				return string.Empty;
			return parts[level];
		}
		public void InitializePlugin(string name, string displayName, ConfigurablePlugin parentPlugin, object deviceStateListSync)
		{
			_Name = name;
			_DisplayName = (displayName == name) ? null : displayName;
			_ParentPlugin = parentPlugin;
			_DeviceStateListSync = deviceStateListSync;
			// _PluginType must already be set by the subclass, since it is copied into the
			// monitored state here.
			MonitoredDeviceState.DeviceType = _PluginType;
			Type type = GetType();
			// Built from the subclass's abstract name and version plus the runtime type's module
			// file name and full type name, so it describes the concrete plugin, not this base
			// class.
			_PluginInfo = new PluginInfo(PluginName, PluginVersion, type.Assembly.ManifestModule.Name, type.FullName);
		}

		internal void SetName(string name)
		{
			_Name = name;
		}

		internal void SetDisplayName(string displayName)
		{
			if (_Name == displayName)
				_DisplayName = string.Empty;
			else
				_DisplayName = displayName;
		}

		public PluginInfo GetPluginInfo()
		{
			return _PluginInfo;
		}

		public virtual PluginControlConfigBase GetCustomConfigControl(ConfigurationContext context)
		{
			return null;
		}

		internal void SetContext(ARCEngineExecutionContext context)
		{
			_Context = context;
		}

		public abstract string PluginName { get; }
		public abstract string PluginVersion { get; }
		internal abstract ARCDeviceState MonitoredDeviceState { get; }
		public event EventHandler<DeviceCmdMsgProcessedEventArgs> OnDeviceCmdMsgProcessed; 

		internal void FireDeviceCmdMsgProcessedEvent(EventMode mode, IGetMonitoringMessage msg)
		{
			// Each event carries this plugin's type and FullName along with the mode and message.
			if (OnDeviceCmdMsgProcessed != null)
				OnDeviceCmdMsgProcessed(this, new DeviceCmdMsgProcessedEventArgs(new ARCEventStateMsg(_PluginType, FullName, mode, msg)));
		}

		public bool Connected
		{
			get
			{
				lock (_DeviceStateListSync)
				{
					return MonitoredDeviceState.Connected;
				}
			}
			// Holds the shared lock while writing this plugin's state and cascading the value to
			// every child listed below; IOPort and ClientFilter have no children.
			set
			{
				lock (_DeviceStateListSync)
				{
					MonitoredDeviceState.Connected = value;

					switch (_PluginType)
					{
						case PluginTypeEnum.Reader:
							// The as-cast relies on a Reader-typed plugin deriving from
							// RFIDReaderBase; otherwise reader is null and the loop throws.
							RFIDReaderBase reader = this as RFIDReaderBase;
							foreach (ReaderUnitBase unit in reader.Units.Values)
							{
								// Each unit, its filters when HasFilter is set, and the built-in
								// IO when present all receive the same value.
								unit.Connected = value;
								if (unit.HasFilter)
								{
									foreach (ReaderUnitFilterBase filter in unit.FilterList)
										filter.Connected = value;
								}
							}
							if (reader.HasBuiltInIO)
								reader.BuiltInIO.Connected = value;
							break;
						case PluginTypeEnum.ProductionLine:
							ProductionLineBase productionLine = this as ProductionLineBase;
							foreach (PLModuleBase module in productionLine.Modules.Values)
								module.Connected = value;
							break;
						case PluginTypeEnum.Client:
							ClientBase client = this as ClientBase;
							if (client.HasFilter)
							{
								foreach (ClientFilterBase filter in client.FilterList)
									filter.Connected = value;
							}
							break;
						case PluginTypeEnum.IODevice:
							IODeviceBase ioDevice = this as IODeviceBase;
							foreach (IOPort iop in ioDevice.Ports)
							{
								iop.Connected = value;
							}
							break;
						case PluginTypeEnum.IOPort:
							break;
						case PluginTypeEnum.ClientFilter:
							break;
					}
				}
			}
		}

		public virtual void ClearCounters()
		{
			lock (_DeviceStateListSync)
			{
				MonitoredDeviceState.ClearCounters();
			}
		}
		/// <summary>
		/// Hàm AddMonitoringMessageNotSendSame kiểm tra trùng với message cuối, nếu trùng thì return, ngược lại thì ghi message
		/// </summary>
		public void AddMonitoringMessageNotSendSame(MonitoringMsgTypeEnum type, string message)
		{
			// Only the last message in the matching list is compared: if the last warning is
			// "Timeout", a new "Timeout" is dropped, but "A", "B", "A" are all added. Other
			// message types go straight to AddMonitoringMessage.
			switch (type)
			{
				case MonitoringMsgTypeEnum.CriticalError:
					if (this.MonitoredDeviceState.DeviceCriticalErrors.MessageList.Count > 0 && this.MonitoredDeviceState.DeviceCriticalErrors.MessageList[this.MonitoredDeviceState.DeviceCriticalErrors.MessageList.Count - 1].Value == message)
						return;
					break;
				case MonitoringMsgTypeEnum.Info:
					if (this.MonitoredDeviceState.DeviceInfo.MessageList.Count > 0 && this.MonitoredDeviceState.DeviceInfo.MessageList[this.MonitoredDeviceState.DeviceInfo.MessageList.Count - 1].Value == message)
						return;
					break;
				case MonitoringMsgTypeEnum.Warning:
					if (this.MonitoredDeviceState.DeviceWarnings.MessageList.Count > 0 && this.MonitoredDeviceState.DeviceWarnings.MessageList[this.MonitoredDeviceState.DeviceWarnings.MessageList.Count - 1].Value == message)
						return;
					break;
			}
			AddMonitoringMessage(type, message);
		}

		public void AddMonitoringMessage(MonitoringMsgTypeEnum type, string message)
		{
			try
			{
				lock (_DeviceStateListSync)
				{
					// The audit log is created on the first message and only when a connection
					// string is configured; with none, messages go only to the device state lists.
					if (_AuditLog == null && !string.IsNullOrEmpty(_Context.Config.AuditLogCS))
						_AuditLog = new ARCAuditLog(_Context.Config.AuditLogCS);

					if (_AuditLog != null)
						_AuditLog.Log(DisplayName, _Context.Config.ARCStationName, "Engine", type.ToString(), message, null);

					switch (type)
					{
						case MonitoringMsgTypeEnum.CriticalError:
							MonitoredDeviceState.DeviceCriticalErrors.Add(message);
							break;
						case MonitoringMsgTypeEnum.Info:
							MonitoredDeviceState.DeviceInfo.Add(message);
							break;
						case MonitoringMsgTypeEnum.Warning:
							MonitoredDeviceState.DeviceWarnings.Add(message);
							break;
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure, such as a missing context, is written to the event log and not
				// rethrown, so callers never see it.
				EventLogManager.WriteEntry("Add Monitoring Name Thead " + Thread.CurrentThread.Name + "Source : "+ ex.Source+" Message :" + ex.Message + " Type :" + ex.GetType() + " Trace :" + ex.StackTrace, EventLogEntryType.Error);
			}

		}

		protected virtual void Dispose(bool disposing)
		{
			// Only the audit log is released, and only on the disposing path; nothing is done when
			// disposing is false.
			if (disposing)
			{
				if (_AuditLog != null)
					_AuditLog.Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
