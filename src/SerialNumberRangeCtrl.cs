/*
 * Edits per-pack-type serial number settings for a configurable plugin and stores them under
 * indexed keys in the plugin's CustomConfig. SetLineAndContext reads the keys into string arrays
 * indexed by pack-type position, fills in defaults and shows slot 1. The event handlers copy each
 * edit into the slot of the selected pack type, and switching pack type reloads the fields from
 * that slot. ValidateData checks slots 1 and up, including a database lookup for custom procedure
 * names, and ApplyChange writes the arrays back. A master checkbox enables the whole range group,
 * and controlStatus saves and restores the inner controls' enabled state around it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Settings page for serial number ranges. SetLineAndContext must run before ApplyChange,
    /// ValidateData or any handler that reads the arrays, because it fills _Line and the arrays.
    /// </summary>
    public class SerialNumberRangeCtrl : Configuration.DeviceControls.PluginControlConfigBase
    {

        #region Declaration

        /// <summary>
        /// Plugin whose CustomConfig is read in SetLineAndContext and written in ApplyChange; it is
        /// null until SetLineAndContext runs.
        /// </summary>
        private Configuration.ConfigurablePlugin _Line;
        private System.Windows.Forms.GroupBox grpRange;
        private System.Windows.Forms.GroupBox grpSNConfig;
        private System.Windows.Forms.TextBox txtSerialRandom;
        private System.Windows.Forms.TextBox txtFormat;
        private System.Windows.Forms.ComboBox cbSNType;
        private System.Windows.Forms.ComboBox cbPrefix2;
        private System.Windows.Forms.ComboBox cbPrefix1;
        private System.Windows.Forms.TextBox txtPrefix;
        private System.Windows.Forms.ComboBox cmbPackType;
        private System.Windows.Forms.Label lblPackType;
        private System.Windows.Forms.Label lblSerialRandom;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label lblFormat;
        private System.Windows.Forms.Label lblAddFixedValue;
        private System.Windows.Forms.Label lblAddLineNumber;
        private System.Windows.Forms.GroupBox grpSNRange;
        private System.Windows.Forms.GroupBox grpSSCC;
        private System.Windows.Forms.TextBox txtSNSSCCTo;
        private System.Windows.Forms.TextBox txtSNSSCCFrom;
        private System.Windows.Forms.Label lblSNSSCCTo;
        private System.Windows.Forms.Label lblSNSSCCFrom;
        private System.Windows.Forms.GroupBox grpSGTIN;
        private System.Windows.Forms.Label lblSNSGTINFrom;
        private System.Windows.Forms.TextBox txtSNSGTINTo;
        private System.Windows.Forms.TextBox txtSNSGTINFrom;
        private System.Windows.Forms.Label lblSNSGTINTo;
        /// <summary>
        /// Created hidden in InitializeComponent, as is grpSNRange, so its checked state is driven
        /// from the stored CreateSN values rather than by the user.
        /// </summary>
        private System.Windows.Forms.CheckBox chkSN;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelInitialSerialRange;
        /// <summary>
        /// Master switch, stored as "UseSerialisation"; when unchecked, ValidateData accepts
        /// everything and ApplyChange saves only this flag.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxUseSerialisation;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSscc;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSgtin;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSerialNumberRange;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelPackType;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;

        /// <summary>
        /// Each array below holds one string per pack-type position, so slot n always matches
        /// cmbPackType item n; all values are kept as text and converted only during validation.
        /// </summary>
        private string[] _prefix = new string[5];
        private string[] _prefix1 = new string[5];
        private string[] _prefix2 = new string[5];
        private string[] _sntype = new string[5];
        private string[] _serialrandom = new string[5];
        private string[] _format = new string[5];
        private string[] _snSGTINFrom = new string[5];
        private string[] _snSGTINTo = new string[5];
        private string[] _snSSCCFrom = new string[5];
        private string[] _snSSCCTo = new string[5];
        /// <summary>
        /// "Y" or "N" per pack type, saved under the CreateSN key; index 0 is always forced to "N"
        /// on load.
        /// </summary>
        private string[] _snCheck = new string[5];
        /// <summary>
        /// Name of a stored procedure per pack type; ValidateData checks that it exists, and the
        /// text box is only enabled for pack-type index 4.
        /// </summary>
        private string[] _snCustomSQLProc = new string[5];

        /// <summary>
        /// Snapshot of nine control states used by Backup/Restore/ResetControlStatus; slots 0–6 and
        /// 8 are Enabled flags, slot 7 is chkSN.Checked.
        /// </summary>
        private bool[] controlStatus = new bool[9];
        private TextBox txtCustomSQLProc;
        private Label lblCustomSQLProc;

        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public SerialNumberRangeCtrl()
            : base()
        {
            // Builds the controls only; the arrays stay unfilled until SetLineAndContext is
            // called.
            InitializeComponent();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="line"></param>
        /// <param name="context"></param>
        public SerialNumberRangeCtrl(Configuration.ConfigurablePlugin line, Configuration.DeviceControls.ConfigurationContext context)
            : base(line, context)
        {
            InitializeComponent();
            // Loads the stored settings straight away, so a control built this way is ready for
            // ApplyChange and ValidateData.
            SetLineAndContext(line, context);
        }
        #endregion

        #region Overriden Functions and Base Methods

        /// <summary>
        /// Sets the plugin and context and loads the settings
        /// </summary>
        /// <param name="line"></param>
        /// <param name="context"></param>
        public void SetLineAndContext(Configuration.ConfigurablePlugin line, Configuration.DeviceControls.ConfigurationContext context)
        {
            // Hands the plugin and context to the base class as well as keeping _Line, so base
            // members and this class see the same plugin.
            base.Context = context;
            base.Plugin = line;

            _Line = line;

            // Pack-type items come from BaseRoutine.globTypeBox(); their positions are the array
            // indexes and the numeric suffixes of every stored key.
            cmbPackType.Items.Clear();
            cmbPackType.Items.AddRange(BaseRoutine.globTypeBox());

            // Each setting is stored under its name followed by the pack-type index, for example
            // "Format" + 2 gives the key "Format2".
            for (int n = 0; n < cmbPackType.Items.Count; n++)
            {
                _prefix[n] = _Line.CustomConfig.Read("Prefix" + n);
                _prefix1[n] = _Line.CustomConfig.Read("Prefix1" + n);
                _prefix2[n] = _Line.CustomConfig.Read("Prefix2" + n);
                _sntype[n] = _Line.CustomConfig.Read("Sntype" + n);
                _format[n] = _Line.CustomConfig.Read("Format" + n);
                _serialrandom[n] = _Line.CustomConfig.Read("SerialRandom" + n);
                _snSGTINFrom[n] = _Line.CustomConfig.Read("SNSGTINFrom" + n);
                _snSGTINTo[n] = _Line.CustomConfig.Read("SNSGTINTo" + n);
                _snSSCCFrom[n] = _Line.CustomConfig.Read("SNSSCCFrom" + n);
                _snSSCCTo[n] = _Line.CustomConfig.Read("SNSSCCTo" + n);
                _snCheck[n] = _Line.CustomConfig.Read("CreateSN" + n);
                _snCustomSQLProc[n] = _Line.CustomConfig.Read("CustomSQLProc" + n);
               

                // Index 0 is never shown (the selection handler moves it to 1) and is skipped by
                // validation, so it gets fixed values: no range creation and "0" for all four
                // range bounds.
                if (n == 0)
                {
                    _snCheck[n] = "N";

                    if (string.IsNullOrEmpty(_snSGTINFrom[n]))
                        _snSGTINFrom[n] = "0";

                    if (string.IsNullOrEmpty(_snSGTINTo[n]))
                        _snSGTINTo[n] = "0";

                    if (string.IsNullOrEmpty(_snSSCCFrom[n]))
                        _snSSCCFrom[n] = "0";

                    if (string.IsNullOrEmpty(_snSSCCTo[n]))
                        _snSSCCTo[n] = "0";
                }

                // Defaults for missing keys: empty prefix text, "Null" for both prefix sources and
                // the SN type, format "14" and serial random "1". These match the values
                // SetDefaultValues assigns.
                if (string.IsNullOrEmpty(_prefix[n]))
                    _prefix[n] = string.Empty;
                if (string.IsNullOrEmpty(_prefix1[n]))
                    _prefix1[n] = "Null";
                if (string.IsNullOrEmpty(_prefix2[n]))
                    _prefix2[n] = "Null";
                if (string.IsNullOrEmpty(_sntype[n]))
                    _sntype[n] = "Null";
                if (string.IsNullOrEmpty(_format[n]))
                    _format[n] = "14";
                if (string.IsNullOrEmpty(_serialrandom[n]))
                    _serialrandom[n] = "1";

                if (_serialrandom[n].Length == 0)
                    _serialrandom[n] = "1";
                if (_format[n].Length == 0)
                    _format[n] = "14";
            }

            // The selection is set before the fields below, so each field's change handler writes
            // its value into slot 1 rather than into another pack type's slot.
            cmbPackType.SelectedIndex = 1;
            txtPrefix.Text = _prefix[1];
            cbPrefix1.Text = _prefix1[1];
            cbPrefix2.Text = _prefix2[1];
            cbSNType.Text = _sntype[1];
            txtFormat.Text = _format[1];
            txtSerialRandom.Text = _serialrandom[1];

            txtSNSGTINFrom.Text = _snSGTINFrom[1];
            txtSNSGTINTo.Text = _snSGTINTo[1];
            txtSNSSCCFrom.Text = _snSSCCFrom[1];
            txtSNSSCCTo.Text = _snSSCCTo[1];
            txtCustomSQLProc.Text = _snCustomSQLProc[1];

            // Only the exact string "Y" enables range creation; a missing or other value leaves it
            // off and disables the range group.
            if (_snCheck[1] == "Y")
            {
                chkSN.Checked = true;
                grpSNRange.Enabled = true;
            }
            else
            {
                chkSN.Checked = false;
                grpSNRange.Enabled = false;
            }          
            // Taken before the master checkbox is set, so if that change fires the checked
            // handler, RestoreControlStatus gets back the state just loaded.
            BackupControlStatus();
           
            // A missing or unparsable "UseSerialisation" value throws inside bool.Parse; the empty
            // catch turns that into false, which leaves serialisation off.
            bool serialisaionEnabled = false;
            try
            {
                serialisaionEnabled = bool.Parse(_Line.CustomConfig.Read("UseSerialisation"));
            }
            catch { }

            // Assigns grpRange.Enabled first and then the checkbox, so both agree even when
            // Checked does not change and its handler does not run.
            checkBoxUseSerialisation.Checked = grpRange.Enabled = serialisaionEnabled;

        }

        /// <summary>
        /// Overriding the base class method
        /// </summary>
        public override void ApplyChange()
        {
            // The flag is written every time; the per-pack-type values are written only when it is
            // on, so turning serialisation off keeps the previously stored values in CustomConfig.
            bool serialisationEnabled = this.checkBoxUseSerialisation.Checked;
            _Line.CustomConfig.Write("UseSerialisation", serialisationEnabled.ToString());

            // Save Packing parameters
            if (serialisationEnabled)
            {
                // Writes every slot, index 0 included, under the same key scheme SetLineAndContext
                // reads.
                for (int n = 0; n < cmbPackType.Items.Count; n++)
                {
                    _Line.CustomConfig.Write("Prefix" + n, _prefix[n]);
                    _Line.CustomConfig.Write("Prefix1" + n, _prefix1[n]);
                    _Line.CustomConfig.Write("Prefix2" + n, _prefix2[n]);
                    _Line.CustomConfig.Write("Sntype" + n, _sntype[n]);
                    _Line.CustomConfig.Write("SerialRandom" + n, _serialrandom[n]);
                    _Line.CustomConfig.Write("Format" + n, _format[n]);
                    _Line.CustomConfig.Write("SNSGTINFrom" + n, _snSGTINFrom[n]);
                    _Line.CustomConfig.Write("SNSGTINTo" + n, _snSGTINTo[n]);
                    _Line.CustomConfig.Write("SNSSCCFrom" + n, _snSSCCFrom[n]);
                    _Line.CustomConfig.Write("SNSSCCTo" + n, _snSSCCTo[n]);
                    _Line.CustomConfig.Write("CreateSN" + n, _snCheck[n]);
                    _Line.CustomConfig.Write("CustomSQLProc" + n, _snCustomSQLProc[n]);
                }
            }
        }

        /// <summary>
        /// Checks every pack type from index 1 on and returns true only if no check failed. Each
        /// failure selects that pack type in the combo (which reloads the fields) and sets an error
        /// on the matching control, so after the loop the combo shows the last pack type that
        /// failed. txtArcConnStr is the SQL Server connection string used to look up custom
        /// procedures.
        /// </summary>
        public bool ValidateData(string txtArcConnStr)
        {
            // With serialisation off nothing is saved per pack type, so nothing is checked.
            if (!checkBoxUseSerialisation.Checked)
                return true;

            // flgSaveSettings collects the overall result across all pack types; the other two
            // flags gate the follow-up checks of a single field after its presence or parse check
            // fails.
            bool flgSaveSettings = true;
            bool flgStep2Run = true;
            bool flgStep2_5Run = true;

            //Validate Pack Type Settings            

            for (int n = 0; n < cmbPackType.Items.Count; n++)
            {
                // Slot 0 is hidden and filled with fixed values, so it is not validated.
                if (n == 0)
                {
                }
                else
                { 
                    if (!string.IsNullOrEmpty(_snCustomSQLProc[n]))
                    {
                        // Queries the SQL Server sysobjects catalog for an object of type 'P'
                        // (stored procedure) with the given name; the name is passed as a
                        // parameter, not joined into the SQL text.
                        string sql = "select * from sysobjects where type='P' and name=@name";
                        bool sqlResult = false;

                        // A new connection is opened for each pack type that names a procedure; a
                        // connection or query failure raises an exception out of ValidateData
                        // instead of setting an error.
                        using (System.Data.SqlClient.SqlConnection my_connection = new System.Data.SqlClient.SqlConnection(txtArcConnStr))
                        {
                            my_connection.Open();
                            using (System.Data.SqlClient.SqlCommand my_command = new System.Data.SqlClient.SqlCommand(sql, my_connection))
                            {
                                my_command.Parameters.AddWithValue("@name", _snCustomSQLProc[n]);
                                using (System.Data.SqlClient.SqlDataReader reader = my_command.ExecuteReader())
                                {

                                    // One returned row is enough to show the procedure exists.
                                    while (reader.Read())
                                    {   
                                        sqlResult = true;
                                        break;
                                    } 
                                }
                            }
                        }
                        if (!sqlResult)
                        {
                            cmbPackType.SelectedIndex = n;
                            SetError(txtCustomSQLProc, "SQL Proc is not existing");
                            flgSaveSettings = false;
                        }
                    }

                    // Serial random must be present, and then it must pass
                    // StringValidator.IsStrictPositiveInteger; the numeric check is skipped when
                    // the value is missing so that only one error shows for the field.
                    if (string.IsNullOrEmpty(_serialrandom[n]))
                    {
                        cmbPackType.SelectedIndex = n;
                        this.SetError(txtSerialRandom, "Serial Random is Mandatory.");
                        flgSaveSettings = false;
                        flgStep2Run = false;
                    }

                    if (flgStep2Run)
                    {
                        if (!Configuration.DeviceControls.StringValidator.IsStrictPositiveInteger(_serialrandom[n]))
                        {
                            cmbPackType.SelectedIndex = n;
                            this.SetError(txtSerialRandom, "Serial Random is not numeric");
                            flgSaveSettings = false;
                        }
                    }

                    // Reset so the format checks below run independently of the serial random
                    // result.
                    flgStep2Run = true;

                    // Format goes through three steps, each run only if the one before passed:
                    // present, accepted by IsStrictPositiveInteger, and at most 20. For example
                    // "20" passes, while "21" fails only the last step.
                    if (string.IsNullOrEmpty(_format[n]))
                    {
                        cmbPackType.SelectedIndex = n;
                        this.SetError(txtFormat, "Format is Mandatory.");
                        flgSaveSettings = false;
                        flgStep2Run = false;
                    }

                    if (flgStep2Run)
                    {
                        if (!Configuration.DeviceControls.StringValidator.IsStrictPositiveInteger(_format[n]))
                        {
                            cmbPackType.SelectedIndex = n;
                            this.SetError(txtFormat, "Format is not numeric");
                            flgSaveSettings = false;
                            flgStep2Run = false;
                        }
                    }

                    if (flgStep2Run)
                    {
                        if (Convert.ToInt32(_format[n], System.Globalization.CultureInfo.InvariantCulture) > 20)
                        {
                            cmbPackType.SelectedIndex = n;
                            this.SetError(txtFormat, "Format not > 20");
                            flgSaveSettings = false;
                        }
                    }

                    // A "Fixed" prefix source takes its text from txtPrefix, so that text must not
                    // be empty when either prefix slot is "Fixed".
                    if ((_prefix1[n] == "Fixed") && (string.IsNullOrEmpty(_prefix[n])))
                    {
                        cmbPackType.SelectedIndex = n;
                        this.SetError(txtPrefix, "Prefix can not be empty");
                        flgSaveSettings = false;
                    }

                    if ((_prefix2[n] == "Fixed") && (string.IsNullOrEmpty(_prefix[n])))
                    {
                        cmbPackType.SelectedIndex = n;
                        this.SetError(txtPrefix, "Prefix can not be empty");
                        flgSaveSettings = false;
                    }

                    // SN type "EPC-ARC" requires range creation ("Y") for that pack type.
                    if ((_sntype[n] == "EPC-ARC") && (_snCheck[n] == "N"))
                    {
                        cmbPackType.SelectedIndex = n;
                        this.SetError(chkSN, "The SN Range is Mandatory.");
                        flgSaveSettings = false;
                    }
                    // SN types Order, Batch/Lot and Date each require the same value to be chosen
                    // as Prefix1 or Prefix2. For example, type "Date" with prefixes "Fixed" and
                    // "Null" fails.
                    if ((_sntype[n] == "Order") && ((_prefix1[n] != "Order") && (_prefix2[n] != "Order")))
                    {
                        cmbPackType.SelectedIndex = n;
                        this.SetError(cbSNType, "Order is not set as a Prefix");
                        flgSaveSettings = false;
                    }

                    if ((_sntype[n] == "Batch/Lot") && ((_prefix1[n] != "Batch/Lot") && (_prefix2[n] != "Batch/Lot")))
                    {
                        cmbPackType.SelectedIndex = n;
                        this.SetError(cbSNType, "Batch/Lot is not set as a Prefix");
                        flgSaveSettings = false;
                    }

                    if ((_sntype[n] == "Date") && ((_prefix1[n] != "Date") && (_prefix2[n] != "Date")))
                    {
                        cmbPackType.SelectedIndex = n;
                        this.SetError(cbSNType, "Date is not set as a Prefix");
                        flgSaveSettings = false;
                    }

                    // Range bounds are checked only when range creation is on; the SGTIN pair and
                    // the SSCC pair are each checked only if at least one of their two values is
                    // filled.
                    if (_snCheck[n] == "Y")
                    {
                        Int64 intSGTINFrom = 0;
                        Int64 intSGTINTo = 0;
                        Int64 intSSCCFrom = 0;
                        Int64 intSSCCTo = 0;

                        // All four bounds empty means no range at all, which is an error when
                        // range creation is on.
                        if ((string.IsNullOrEmpty(_snSGTINFrom[n]) && string.IsNullOrEmpty(_snSGTINTo[n]) && string.IsNullOrEmpty(_snSSCCTo[n]) && string.IsNullOrEmpty(_snSSCCFrom[n])))
                        {
                            cmbPackType.SelectedIndex = n;
                            this.SetError(chkSN, "The SN Range is not suitable");
                            flgSaveSettings = false;
                        }

                        // If either SGTIN bound is filled, both become mandatory and each must
                        // parse as a 64-bit integer using the invariant culture.
                        if (!(string.IsNullOrEmpty(_snSGTINFrom[n])) || !(string.IsNullOrEmpty(_snSGTINTo[n])))
                        {
                            flgStep2_5Run = true;
                            if (string.IsNullOrEmpty(_snSGTINFrom[n]))
                            {
                                cmbPackType.SelectedIndex = n;
                                this.SetError(txtSNSGTINFrom, "The SN From is Mandatory.");
                                flgSaveSettings = false;
                                flgStep2_5Run = false;
                            }

                            if (flgStep2_5Run)
                            {
                                try
                                {
                                    intSGTINFrom = Convert.ToInt64(_snSGTINFrom[n], System.Globalization.CultureInfo.InvariantCulture);
                                }
                                catch
                                {
                                    cmbPackType.SelectedIndex = n;
                                    this.SetError(txtSNSGTINFrom, "The SN From must be an integer");
                                    flgSaveSettings = false;
                                }
                            }
                            if (flgStep2_5Run)
                            {
                                // This limit counts characters of the text, not the numeric value,
                                // whereas the SSCC checks below compare the parsed value.
                                if (_snSGTINFrom[n].Length > 20)
                                {
                                    cmbPackType.SelectedIndex = n;
                                    this.SetError(txtSNSGTINFrom, "The SN From must be not > 20 digits");
                                    flgSaveSettings = false;
                                }
                            }

                            flgStep2_5Run = true;

                            if (string.IsNullOrEmpty(_snSGTINTo[n]))
                            {
                                cmbPackType.SelectedIndex = n;
                                this.SetError(txtSNSGTINTo, "The SN To is Mandatory.");
                                flgSaveSettings = false;
                                flgStep2_5Run = false;
                            }
                            if (flgStep2_5Run)
                            {
                                try
                                {
                                    intSGTINTo = Convert.ToInt64(_snSGTINTo[n], System.Globalization.CultureInfo.InvariantCulture);
                                }
                                catch
                                {
                                    cmbPackType.SelectedIndex = n;
                                    this.SetError(txtSNSGTINTo, "The SN To must be an integer");
                                    flgSaveSettings = false;
                                    flgStep2_5Run = false;
                                }
                            }
                            if (flgStep2_5Run)
                            {
                                if (_snSGTINTo[n].Length > 20)
                                {
                                    cmbPackType.SelectedIndex = n;
                                    this.SetError(txtSNSGTINTo, "The SN To must be not > 20 digits");
                                    flgSaveSettings = false;
                                }
                            }
                            // The From < To check runs only while no error has been found so far
                            // in any pack type, so it is reported only on otherwise valid input.
                            // Equal bounds fail, for example From "100" and To "100".
                            if (flgSaveSettings)
                            {
                                if (!(intSGTINFrom < intSGTINTo))
                                {
                                    cmbPackType.SelectedIndex = n;
                                    this.SetError(txtSNSGTINTo, "The SN To must be greater than SN From");
                                    flgSaveSettings = false;
                                }
                            }
                        }
                        // The SSCC pair follows the same steps as SGTIN, but each parsed value
                        // must not exceed 999999999.
                        if (!(string.IsNullOrEmpty(_snSSCCFrom[n])) || !(string.IsNullOrEmpty(_snSSCCTo[n])))
                        {
                            flgStep2_5Run = true;
                            if (string.IsNullOrEmpty(_snSSCCFrom[n]))
                            {
                                cmbPackType.SelectedIndex = n;
                                this.SetError(txtSNSSCCFrom, "The SN From is Mandatory.");
                                flgSaveSettings = false;
                                flgStep2_5Run = false;
                            }

                            if (flgStep2_5Run)
                            {
                                try
                                {
                                    intSSCCFrom = Convert.ToInt64(_snSSCCFrom[n], System.Globalization.CultureInfo.InvariantCulture);
                                }
                                catch
                                {
                                    cmbPackType.SelectedIndex = n;
                                    this.SetError(txtSNSSCCFrom, "The SN From must be an integer");
                                    flgSaveSettings = false;
                                    flgStep2_5Run = false;
                                }
                            }
                            if (flgStep2_5Run)
                            {
                                if (intSSCCFrom > 999999999)
                                {
                                    cmbPackType.SelectedIndex = n;
                                    this.SetError(txtSNSSCCFrom, "The SN From must be not > 999999999");
                                    flgSaveSettings = false;
                                }
                            }
                            flgStep2_5Run = true;

                            if (string.IsNullOrEmpty(_snSSCCTo[n]))
                            {
                                cmbPackType.SelectedIndex = n;
                                this.SetError(txtSNSSCCTo, "The SN To is Mandatory.");
                                flgSaveSettings = false;
                                flgStep2_5Run = false;
                            }
                            if (flgStep2_5Run)
                            {
                                try
                                {
                                    intSSCCTo = Convert.ToInt64(_snSSCCTo[n], System.Globalization.CultureInfo.InvariantCulture);
                                }
                                catch
                                {
                                    cmbPackType.SelectedIndex = n;
                                    this.SetError(txtSNSSCCTo, "The SN To must be an integer");
                                    flgSaveSettings = false;
                                    flgStep2_5Run = false;
                                }
                            }
                            if (flgStep2_5Run)
                            {
                                if (intSSCCTo > 999999999)
                                {
                                    cmbPackType.SelectedIndex = n;
                                    this.SetError(txtSNSSCCTo, "The SN To must be not > 999999999");
                                    flgSaveSettings = false;
                                }
                            }
                            // As with SGTIN, the order check needs a clean run so far and a
                            // strictly larger To value.
                            if (flgSaveSettings)
                            {
                                if (!(intSSCCFrom < intSSCCTo))
                                {
                                    cmbPackType.SelectedIndex = n;
                                    this.SetError(txtSNSSCCTo, "The SN To must be greater than SN From");
                                    flgSaveSettings = false;
                                }
                            }
                        }
                    }
                }
            }

            // Errors are cleared only when every pack type passes; on failure the errors set above
            // stay visible and the method returns false.
            if (flgSaveSettings)
            {
                this.SetError(chkSN, string.Empty);
                this.SetError(cbSNType, string.Empty);
                this.SetError(txtFormat, string.Empty);
                this.SetError(txtPrefix, string.Empty);
                this.SetError(txtSerialRandom,string.Empty);
                this.SetError(txtSNSGTINTo, string.Empty);
                this.SetError(txtSNSGTINFrom, string.Empty);
                this.SetError(txtSNSSCCTo, string.Empty);
                this.SetError(txtSNSSCCFrom, string.Empty);
                this.SetError(txtCustomSQLProc, string.Empty);
            }
            else
                return false;

            return true;
        }

        #endregion

        #region Funcions

        /// <summary>
        /// Set default values
        /// </summary>
        public void SetDefaultValues()
        {

            // The selection is set first so the field reloads from the selection handler happen
            // before the arrays are reset below.
            cmbPackType.SelectedIndex = 1;

            // Resets prefix, type, format, serial random and range-creation values for every slot
            // to the defaults SetLineAndContext uses for missing keys; the range bounds and
            // procedure names are not touched.
            for (int n = 0; n < cmbPackType.Items.Count; n++)
            {
                _prefix[n] = string.Empty;
                _prefix1[n] = "Null";
                _prefix2[n] = "Null";
                _sntype[n] = "Null";
                _format[n] = "14";
                _serialrandom[n] = "1";
                _snCheck[n] = "N";
            }
            txtFormat.Text = string.Empty;
            txtSerialRandom.Text = string.Empty;
            txtPrefix.Text = string.Empty;

            // Sets both the controls and the saved snapshot, so a later RestoreControlStatus gives
            // back this same reset state.
            ResetControlStatus();

            // If the box was checked, unchecking it fires its handler, which backs up the reset
            // state and disables grpRange.
            checkBoxUseSerialisation.Checked = false;
        }
        #endregion

        #region Events

        /// <summary>
        /// Loads every field from the newly selected pack type's slot. The assignments fire the
        /// fields' change handlers, which write the same values back into that slot.
        /// </summary>
        private void cmbPackType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 cannot be shown; choosing it moves the selection to 1, which raises this
            // handler again, so the rest of the body runs for slot 1 (and then once more on return
            // from the nested call).
            if (cmbPackType.SelectedIndex == 0)
                cmbPackType.SelectedIndex = 1;

            txtPrefix.Text = _prefix[cmbPackType.SelectedIndex];
            cbPrefix1.Text = _prefix1[cmbPackType.SelectedIndex];
            cbPrefix2.Text = _prefix2[cmbPackType.SelectedIndex];
            cbSNType.Text = _sntype[cmbPackType.SelectedIndex];
            txtFormat.Text = _format[cmbPackType.SelectedIndex];
            txtSerialRandom.Text = _serialrandom[cmbPackType.SelectedIndex];
            // The prefix text box is enabled only when one of the two prefix sources is "Fixed".
            txtPrefix.Enabled = false;
            if (((cbPrefix1.Text == "Fixed"))
                    || ((cbPrefix2.Text == "Fixed")))
                txtPrefix.Enabled = true;

            txtSNSGTINFrom.Text = _snSGTINFrom[cmbPackType.SelectedIndex];
            txtSNSGTINTo.Text = _snSGTINTo[cmbPackType.SelectedIndex];
            txtSNSSCCFrom.Text = _snSSCCFrom[cmbPackType.SelectedIndex];
            txtSNSSCCTo.Text = _snSSCCTo[cmbPackType.SelectedIndex];
            txtCustomSQLProc.Text = _snCustomSQLProc[cmbPackType.SelectedIndex];

            // Only pack-type index 4 allows a custom SQL procedure; for the others the stored name
            // is shown but cannot be edited.
            if (cmbPackType.SelectedIndex == 4)
                txtCustomSQLProc.Enabled = true;
            else
                txtCustomSQLProc.Enabled = false;

            // Shows the slot's range-creation state; setting chkSN.Checked fires
            // chkSN_CheckedChanged, which keeps _snCheck and grpSNRange in step.
            if (_snCheck[cmbPackType.SelectedIndex] == "Y")
            {
                chkSN.Checked = true;
                grpSNRange.Enabled = true;
            }
            else
            {
                chkSN.Checked = false;
                grpSNRange.Enabled = false;
            }

        }

       
        /// <summary>
        /// Stores the chosen Prefix1 source for the current pack type and updates the dependent
        /// controls. The check for index -1 skips storing while no pack type is selected, for
        /// example during InitializeComponent or before the combo is filled.
        /// </summary>
        private void cbPrefix1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbPackType.SelectedIndex > -1)
            {
                _prefix1[cmbPackType.SelectedIndex] = cbPrefix1.Text;

                if ((cbPrefix1.Text == "Fixed") || (cbPrefix2.Text == "Fixed"))
                    txtPrefix.Enabled = true;
                else
                {
                    txtPrefix.Enabled = false;
                }

                // Prefix2 is usable only once Prefix1 is set; setting Prefix1 back to "Null"
                // disables Prefix2 and forces it to "Null", which fires the Prefix2 handler and
                // stores "Null" in that slot as well.
                if (cbPrefix1.Text != "Null")
                    cbPrefix2.Enabled = true;
                else
                {
                    cbPrefix2.Enabled = false;
                    cbPrefix2.Text = "Null";
                }
            }
        }

        /// <summary>
        /// Stores the chosen Prefix2 source for the current pack type and updates the prefix text
        /// box.
        /// </summary>
        private void cbPrefix2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbPackType.SelectedIndex > -1)
            {
                _prefix2[cmbPackType.SelectedIndex] = cbPrefix2.Text;

                // Both prefixes would share the single txtPrefix value, so a second "Fixed" is not
                // allowed: Prefix2 is reset to "Null", and the nested handler call overwrites the
                // "Fixed" just stored with "Null".
                if ((cbPrefix2.Text == "Fixed") && (cbPrefix1.Text == "Fixed"))
                    cbPrefix2.Text = "Null";

                if ((cbPrefix2.Text == "Fixed") || (cbPrefix1.Text == "Fixed"))
                    txtPrefix.Enabled = true;
                else
                {
                    txtPrefix.Enabled = false;
                }

            }
        }

        /// <summary>
        /// This and the following change handlers copy the edited text into the slot of the
        /// selected pack type, so values are kept per pack type without a separate save step;
        /// nothing is stored while no pack type is selected.
        /// </summary>
        private void txtFormat_TextChanged(object sender, EventArgs e)
        {
            if (cmbPackType.SelectedIndex > -1)
                _format[cmbPackType.SelectedIndex] = txtFormat.Text;
        }

        private void txtCustomSQLProc_TextChanged(object sender, EventArgs e)
        {
            if (cmbPackType.SelectedIndex > -1)
                _snCustomSQLProc[cmbPackType.SelectedIndex] = txtCustomSQLProc.Text;
        }

        private void txtSerialRandom_TextChanged(object sender, EventArgs e)
        {
            if (cmbPackType.SelectedIndex > -1)
                _serialrandom[cmbPackType.SelectedIndex] = txtSerialRandom.Text;
        }


        private void txtPrefix_TextChanged(object sender, EventArgs e)
        {
            if (cmbPackType.SelectedIndex > -1)
                _prefix[cmbPackType.SelectedIndex] = txtPrefix.Text;
        }

        private void txtSNSGTINFrom_TextChanged(object sender, EventArgs e)
        {
            if (cmbPackType.SelectedIndex > -1)
                _snSGTINFrom[cmbPackType.SelectedIndex] = txtSNSGTINFrom.Text;
        }

        private void txtSNSGTINTo_TextChanged(object sender, EventArgs e)
        {
            if (cmbPackType.SelectedIndex > -1)
                _snSGTINTo[cmbPackType.SelectedIndex] = txtSNSGTINTo.Text;
        }

        private void txtSNSSCCFrom_TextChanged(object sender, EventArgs e)
        {
            if (cmbPackType.SelectedIndex > -1)
                _snSSCCFrom[cmbPackType.SelectedIndex] = txtSNSSCCFrom.Text;
        }

        private void txtSNSSCCTo_TextChanged(object sender, EventArgs e)
        {
            if (cmbPackType.SelectedIndex > -1)
                _snSSCCTo[cmbPackType.SelectedIndex] = txtSNSSCCTo.Text;
        }

        private void cbSNType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbPackType.SelectedIndex > -1)
                _sntype[cmbPackType.SelectedIndex] = cbSNType.Text;
        }

        /// <summary>
        /// Keeps the range group's enabled state equal to the checkbox and records "Y" or "N" for
        /// the current pack type.
        /// </summary>
        private void chkSN_CheckedChanged(object sender, EventArgs e)
        {
            grpSNRange.Enabled = chkSN.Checked;
            if (cmbPackType.SelectedIndex > -1)
                _snCheck[cmbPackType.SelectedIndex] = chkSN.Checked ? "Y" : "N";

        }

        /// <summary>
        /// Unchecking saves the inner controls' state before grpRange is disabled, and checking
        /// enables grpRange and then puts that saved state back, so inner controls return exactly
        /// as they were.
        /// </summary>
        private void checkBoxUserSerialisation_CheckedChanged(object sender, EventArgs e)
        {
            if (!checkBoxUseSerialisation.Checked)
            {
                BackupControlStatus();
                grpRange.Enabled = false;
            }
            else
            {
                grpRange.Enabled = true;
                RestoreControlStatus();
            }
        }

        /// <summary>
        /// Captures the current state of nine controls into controlStatus, in the slot order
        /// RestoreControlStatus reads.
        /// </summary>
        private void BackupControlStatus()
        {
            controlStatus[0] = cmbPackType.Enabled;
            controlStatus[1] = cbPrefix1.Enabled;
            controlStatus[2] = cbPrefix2.Enabled;
            controlStatus[3] = cbSNType.Enabled;
            controlStatus[4] = txtFormat.Enabled;
            controlStatus[5] = txtSerialRandom.Enabled;
            controlStatus[6] = txtPrefix.Enabled;
            // Slot 7 keeps chkSN's checked value, not its enabled flag, so a restore can re-check
            // the box and, through its handler, update _snCheck for the current pack type.
            controlStatus[7] = chkSN.Checked;
            controlStatus[8] = grpSNRange.Enabled;
        }

        /// <summary>
        /// Writes controlStatus back in the same slot order as BackupControlStatus; it shows the
        /// last backup, or the defaults written by ResetControlStatus.
        /// </summary>
        private void RestoreControlStatus()
        {
            cmbPackType.Enabled = controlStatus[0];
            cbPrefix1.Enabled = controlStatus[1];
            cbPrefix2.Enabled = controlStatus[2];
            cbSNType.Enabled = controlStatus[3];
            txtFormat.Enabled = controlStatus[4];
            txtSerialRandom.Enabled = controlStatus[5];
            txtPrefix.Enabled = controlStatus[6];
            chkSN.Checked = controlStatus[7];
            grpSNRange.Enabled = controlStatus[8];
        }

        /// <summary>
        /// Enables the pack-type, prefix-source, SN-type, format and serial random controls,
        /// disables the prefix text and range group, and unchecks chkSN, writing each value into
        /// both the control and the snapshot.
        /// </summary>
        private void ResetControlStatus()
        {
            this.cmbPackType.Enabled = controlStatus[0] = true;
            this.cbPrefix1.Enabled = controlStatus[1] = true;
            this.cbPrefix2.Enabled = controlStatus[2] = true;
            this.cbSNType.Enabled = controlStatus[3] = true;
            this.txtFormat.Enabled = controlStatus[4] = true;
            this.txtSerialRandom.Enabled = controlStatus[5] = true;
            this.txtPrefix.Enabled = controlStatus[6] = false;
            this.chkSN.Checked = controlStatus[7] = false;
            this.grpSNRange.Enabled = controlStatus[8] = false;
        }

        #endregion
        /// <summary>
        /// Standard designer dispose: releases the components container when disposing and one
        /// exists, then lets the base class release the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Builds the nested layout. The main table holds the serialisation checkbox above
        /// grpRange. Inside grpRange sit the pack-type row, the settings group, and the hidden
        /// chkSN and grpSNRange, whose SGTIN and SSCC boxes are side by side. Event handlers are
        /// wired here. cbPrefix2 and txtPrefix start disabled, and txtPrefix accepts at most 15
        /// characters.
        /// </summary>
        private void InitializeComponent()
        {
            this.grpRange = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelSerialNumberRange = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelPackType = new System.Windows.Forms.TableLayoutPanel();
            this.lblPackType = new System.Windows.Forms.Label();
            this.cmbPackType = new System.Windows.Forms.ComboBox();
            this.chkSN = new System.Windows.Forms.CheckBox();
            this.grpSNRange = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelInitialSerialRange = new System.Windows.Forms.TableLayoutPanel();
            this.grpSSCC = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelSscc = new System.Windows.Forms.TableLayoutPanel();
            this.txtSNSSCCTo = new System.Windows.Forms.TextBox();
            this.lblSNSSCCFrom = new System.Windows.Forms.Label();
            this.txtSNSSCCFrom = new System.Windows.Forms.TextBox();
            this.lblSNSSCCTo = new System.Windows.Forms.Label();
            this.grpSGTIN = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelSgtin = new System.Windows.Forms.TableLayoutPanel();
            this.txtSNSGTINTo = new System.Windows.Forms.TextBox();
            this.lblSNSGTINFrom = new System.Windows.Forms.Label();
            this.txtSNSGTINFrom = new System.Windows.Forms.TextBox();
            this.lblSNSGTINTo = new System.Windows.Forms.Label();
            this.grpSNConfig = new System.Windows.Forms.GroupBox();
            this.txtCustomSQLProc = new System.Windows.Forms.TextBox();
            this.lblCustomSQLProc = new System.Windows.Forms.Label();
            this.txtSerialRandom = new System.Windows.Forms.TextBox();
            this.txtFormat = new System.Windows.Forms.TextBox();
            this.lblSerialRandom = new System.Windows.Forms.Label();
            this.cbSNType = new System.Windows.Forms.ComboBox();
            this.lblFormat = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.cbPrefix2 = new System.Windows.Forms.ComboBox();
            this.cbPrefix1 = new System.Windows.Forms.ComboBox();
            this.lblAddFixedValue = new System.Windows.Forms.Label();
            this.txtPrefix = new System.Windows.Forms.TextBox();
            this.lblAddLineNumber = new System.Windows.Forms.Label();
            this.checkBoxUseSerialisation = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.grpRange.SuspendLayout();
            this.tableLayoutPanelSerialNumberRange.SuspendLayout();
            this.tableLayoutPanelPackType.SuspendLayout();
            this.grpSNRange.SuspendLayout();
            this.tableLayoutPanelInitialSerialRange.SuspendLayout();
            this.grpSSCC.SuspendLayout();
            this.tableLayoutPanelSscc.SuspendLayout();
            this.grpSGTIN.SuspendLayout();
            this.tableLayoutPanelSgtin.SuspendLayout();
            this.grpSNConfig.SuspendLayout();
            this.tableLayoutPanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpRange
            // 
            this.tableLayoutPanelMain.SetColumnSpan(this.grpRange, 2);
            this.grpRange.Controls.Add(this.tableLayoutPanelSerialNumberRange);
            this.grpRange.Location = new System.Drawing.Point(3, 29);
            this.grpRange.Name = "grpRange";
            this.grpRange.Padding = new System.Windows.Forms.Padding(8, 4, 8, 8);
            this.grpRange.Size = new System.Drawing.Size(505, 395);
            this.grpRange.TabIndex = 51;
            this.grpRange.TabStop = false;
            this.grpRange.Text = "Serial Number Range Settings";
            // 
            // tableLayoutPanelSerialNumberRange
            // 
            this.tableLayoutPanelSerialNumberRange.ColumnCount = 1;
            this.tableLayoutPanelSerialNumberRange.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSerialNumberRange.Controls.Add(this.tableLayoutPanelPackType, 0, 1);
            this.tableLayoutPanelSerialNumberRange.Controls.Add(this.chkSN, 0, 4);
            this.tableLayoutPanelSerialNumberRange.Controls.Add(this.grpSNRange, 0, 5);
            this.tableLayoutPanelSerialNumberRange.Controls.Add(this.grpSNConfig, 0, 2);
            this.tableLayoutPanelSerialNumberRange.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelSerialNumberRange.Location = new System.Drawing.Point(8, 17);
            this.tableLayoutPanelSerialNumberRange.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelSerialNumberRange.Name = "tableLayoutPanelSerialNumberRange";
            this.tableLayoutPanelSerialNumberRange.RowCount = 6;
            this.tableLayoutPanelSerialNumberRange.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelSerialNumberRange.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelSerialNumberRange.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelSerialNumberRange.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSerialNumberRange.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelSerialNumberRange.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelSerialNumberRange.Size = new System.Drawing.Size(489, 370);
            this.tableLayoutPanelSerialNumberRange.TabIndex = 32;
            // 
            // tableLayoutPanelPackType
            // 
            this.tableLayoutPanelPackType.AutoSize = true;
            this.tableLayoutPanelPackType.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelPackType.ColumnCount = 3;
            this.tableLayoutPanelPackType.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelPackType.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelPackType.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelPackType.Controls.Add(this.lblPackType, 0, 0);
            this.tableLayoutPanelPackType.Controls.Add(this.cmbPackType, 1, 0);
            this.tableLayoutPanelPackType.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanelPackType.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanelPackType.Name = "tableLayoutPanelPackType";
            this.tableLayoutPanelPackType.RowCount = 1;
            this.tableLayoutPanelPackType.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelPackType.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanelPackType.Size = new System.Drawing.Size(483, 27);
            this.tableLayoutPanelPackType.TabIndex = 33;
            // 
            // lblPackType
            // 
            this.lblPackType.AutoSize = true;
            this.lblPackType.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblPackType.Location = new System.Drawing.Point(3, 0);
            this.lblPackType.Name = "lblPackType";
            this.lblPackType.Padding = new System.Windows.Forms.Padding(5, 5, 0, 0);
            this.lblPackType.Size = new System.Drawing.Size(67, 18);
            this.lblPackType.TabIndex = 24;
            this.lblPackType.Text = "Pack Type:";
            // 
            // cmbPackType
            // 
            this.cmbPackType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPackType.FormattingEnabled = true;
            this.cmbPackType.Location = new System.Drawing.Point(76, 3);
            this.cmbPackType.Name = "cmbPackType";
            this.cmbPackType.Size = new System.Drawing.Size(100, 21);
            this.cmbPackType.TabIndex = 28;
            this.cmbPackType.SelectedIndexChanged += new System.EventHandler(this.cmbPackType_SelectedIndexChanged);
            // 
            // chkSN
            // 
            this.chkSN.AutoSize = true;
            this.chkSN.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkSN.Location = new System.Drawing.Point(3, 240);
            this.chkSN.Name = "chkSN";
            this.chkSN.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.chkSN.Size = new System.Drawing.Size(129, 17);
            this.chkSN.TabIndex = 30;
            this.chkSN.Text = "Create Serial Range:";
            this.chkSN.UseVisualStyleBackColor = true;
            this.chkSN.Visible = false;
            this.chkSN.CheckedChanged += new System.EventHandler(this.chkSN_CheckedChanged);
            // 
            // grpSNRange
            // 
            this.grpSNRange.AutoSize = true;
            this.grpSNRange.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grpSNRange.Controls.Add(this.tableLayoutPanelInitialSerialRange);
            this.grpSNRange.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.grpSNRange.Location = new System.Drawing.Point(3, 263);
            this.grpSNRange.Name = "grpSNRange";
            this.grpSNRange.Padding = new System.Windows.Forms.Padding(2);
            this.grpSNRange.Size = new System.Drawing.Size(483, 104);
            this.grpSNRange.TabIndex = 29;
            this.grpSNRange.TabStop = false;
            this.grpSNRange.Text = "Initial Serial Range Settings";
            this.grpSNRange.Visible = false;
            // 
            // tableLayoutPanelInitialSerialRange
            // 
            this.tableLayoutPanelInitialSerialRange.AutoSize = true;
            this.tableLayoutPanelInitialSerialRange.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelInitialSerialRange.ColumnCount = 2;
            this.tableLayoutPanelInitialSerialRange.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelInitialSerialRange.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelInitialSerialRange.Controls.Add(this.grpSSCC, 1, 0);
            this.tableLayoutPanelInitialSerialRange.Controls.Add(this.grpSGTIN, 0, 0);
            this.tableLayoutPanelInitialSerialRange.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelInitialSerialRange.Location = new System.Drawing.Point(2, 15);
            this.tableLayoutPanelInitialSerialRange.Name = "tableLayoutPanelInitialSerialRange";
            this.tableLayoutPanelInitialSerialRange.Padding = new System.Windows.Forms.Padding(4);
            this.tableLayoutPanelInitialSerialRange.RowCount = 1;
            this.tableLayoutPanelInitialSerialRange.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelInitialSerialRange.Size = new System.Drawing.Size(479, 87);
            this.tableLayoutPanelInitialSerialRange.TabIndex = 31;
            // 
            // grpSSCC
            // 
            this.grpSSCC.AutoSize = true;
            this.grpSSCC.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grpSSCC.Controls.Add(this.tableLayoutPanelSscc);
            this.grpSSCC.Dock = System.Windows.Forms.DockStyle.Top;
            this.grpSSCC.Location = new System.Drawing.Point(245, 7);
            this.grpSSCC.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.grpSSCC.Name = "grpSSCC";
            this.grpSSCC.Padding = new System.Windows.Forms.Padding(4);
            this.grpSSCC.Size = new System.Drawing.Size(227, 73);
            this.grpSSCC.TabIndex = 8;
            this.grpSSCC.TabStop = false;
            this.grpSSCC.Text = "SSCC:";
            // 
            // tableLayoutPanelSscc
            // 
            this.tableLayoutPanelSscc.AutoSize = true;
            this.tableLayoutPanelSscc.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelSscc.ColumnCount = 2;
            this.tableLayoutPanelSscc.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelSscc.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSscc.Controls.Add(this.txtSNSSCCTo, 1, 1);
            this.tableLayoutPanelSscc.Controls.Add(this.lblSNSSCCFrom, 0, 0);
            this.tableLayoutPanelSscc.Controls.Add(this.txtSNSSCCFrom, 1, 0);
            this.tableLayoutPanelSscc.Controls.Add(this.lblSNSSCCTo, 0, 1);
            this.tableLayoutPanelSscc.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanelSscc.Location = new System.Drawing.Point(4, 17);
            this.tableLayoutPanelSscc.Name = "tableLayoutPanelSscc";
            this.tableLayoutPanelSscc.RowCount = 2;
            this.tableLayoutPanelSscc.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSscc.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSscc.Size = new System.Drawing.Size(219, 52);
            this.tableLayoutPanelSscc.TabIndex = 32;
            // 
            // txtSNSSCCTo
            // 
            this.txtSNSSCCTo.Dock = System.Windows.Forms.DockStyle.Top;
            this.txtSNSSCCTo.Location = new System.Drawing.Point(42, 29);
            this.txtSNSSCCTo.Margin = new System.Windows.Forms.Padding(3, 3, 16, 3);
            this.txtSNSSCCTo.Name = "txtSNSSCCTo";
            this.txtSNSSCCTo.Size = new System.Drawing.Size(161, 20);
            this.txtSNSSCCTo.TabIndex = 8;
            this.txtSNSSCCTo.TextChanged += new System.EventHandler(this.txtSNSSCCTo_TextChanged);
            // 
            // lblSNSSCCFrom
            // 
            this.lblSNSSCCFrom.AutoSize = true;
            this.lblSNSSCCFrom.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblSNSSCCFrom.Location = new System.Drawing.Point(3, 0);
            this.lblSNSSCCFrom.Name = "lblSNSSCCFrom";
            this.lblSNSSCCFrom.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.lblSNSSCCFrom.Size = new System.Drawing.Size(33, 18);
            this.lblSNSSCCFrom.TabIndex = 2;
            this.lblSNSSCCFrom.Text = "From:";
            // 
            // txtSNSSCCFrom
            // 
            this.txtSNSSCCFrom.Dock = System.Windows.Forms.DockStyle.Top;
            this.txtSNSSCCFrom.Location = new System.Drawing.Point(42, 3);
            this.txtSNSSCCFrom.Margin = new System.Windows.Forms.Padding(3, 3, 16, 3);
            this.txtSNSSCCFrom.Name = "txtSNSSCCFrom";
            this.txtSNSSCCFrom.Size = new System.Drawing.Size(161, 20);
            this.txtSNSSCCFrom.TabIndex = 7;
            this.txtSNSSCCFrom.TextChanged += new System.EventHandler(this.txtSNSSCCFrom_TextChanged);
            // 
            // lblSNSSCCTo
            // 
            this.lblSNSSCCTo.AutoSize = true;
            this.lblSNSSCCTo.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblSNSSCCTo.Location = new System.Drawing.Point(3, 26);
            this.lblSNSSCCTo.Name = "lblSNSSCCTo";
            this.lblSNSSCCTo.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.lblSNSSCCTo.Size = new System.Drawing.Size(33, 18);
            this.lblSNSSCCTo.TabIndex = 6;
            this.lblSNSSCCTo.Text = "To:";
            // 
            // grpSGTIN
            // 
            this.grpSGTIN.AutoSize = true;
            this.grpSGTIN.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grpSGTIN.Controls.Add(this.tableLayoutPanelSgtin);
            this.grpSGTIN.Dock = System.Windows.Forms.DockStyle.Top;
            this.grpSGTIN.Location = new System.Drawing.Point(7, 7);
            this.grpSGTIN.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
            this.grpSGTIN.Name = "grpSGTIN";
            this.grpSGTIN.Padding = new System.Windows.Forms.Padding(4);
            this.grpSGTIN.Size = new System.Drawing.Size(226, 73);
            this.grpSGTIN.TabIndex = 7;
            this.grpSGTIN.TabStop = false;
            this.grpSGTIN.Text = "SGTIN:";
            // 
            // tableLayoutPanelSgtin
            // 
            this.tableLayoutPanelSgtin.AutoSize = true;
            this.tableLayoutPanelSgtin.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelSgtin.ColumnCount = 2;
            this.tableLayoutPanelSgtin.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelSgtin.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSgtin.Controls.Add(this.txtSNSGTINTo, 1, 1);
            this.tableLayoutPanelSgtin.Controls.Add(this.lblSNSGTINFrom, 0, 0);
            this.tableLayoutPanelSgtin.Controls.Add(this.txtSNSGTINFrom, 1, 0);
            this.tableLayoutPanelSgtin.Controls.Add(this.lblSNSGTINTo, 0, 1);
            this.tableLayoutPanelSgtin.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanelSgtin.Location = new System.Drawing.Point(4, 17);
            this.tableLayoutPanelSgtin.Name = "tableLayoutPanelSgtin";
            this.tableLayoutPanelSgtin.RowCount = 2;
            this.tableLayoutPanelSgtin.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSgtin.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSgtin.Size = new System.Drawing.Size(218, 52);
            this.tableLayoutPanelSgtin.TabIndex = 32;
            // 
            // txtSNSGTINTo
            // 
            this.txtSNSGTINTo.Dock = System.Windows.Forms.DockStyle.Top;
            this.txtSNSGTINTo.Location = new System.Drawing.Point(42, 29);
            this.txtSNSGTINTo.Margin = new System.Windows.Forms.Padding(3, 3, 16, 3);
            this.txtSNSGTINTo.Name = "txtSNSGTINTo";
            this.txtSNSGTINTo.Size = new System.Drawing.Size(160, 20);
            this.txtSNSGTINTo.TabIndex = 6;
            this.txtSNSGTINTo.TextChanged += new System.EventHandler(this.txtSNSGTINTo_TextChanged);
            // 
            // lblSNSGTINFrom
            // 
            this.lblSNSGTINFrom.AutoSize = true;
            this.lblSNSGTINFrom.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblSNSGTINFrom.Location = new System.Drawing.Point(3, 0);
            this.lblSNSGTINFrom.Name = "lblSNSGTINFrom";
            this.lblSNSGTINFrom.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.lblSNSGTINFrom.Size = new System.Drawing.Size(33, 18);
            this.lblSNSGTINFrom.TabIndex = 1;
            this.lblSNSGTINFrom.Text = "From:";
            // 
            // txtSNSGTINFrom
            // 
            this.txtSNSGTINFrom.Dock = System.Windows.Forms.DockStyle.Top;
            this.txtSNSGTINFrom.Location = new System.Drawing.Point(42, 3);
            this.txtSNSGTINFrom.Margin = new System.Windows.Forms.Padding(3, 3, 16, 3);
            this.txtSNSGTINFrom.Name = "txtSNSGTINFrom";
            this.txtSNSGTINFrom.Size = new System.Drawing.Size(160, 20);
            this.txtSNSGTINFrom.TabIndex = 4;
            this.txtSNSGTINFrom.TextChanged += new System.EventHandler(this.txtSNSGTINFrom_TextChanged);
            // 
            // lblSNSGTINTo
            // 
            this.lblSNSGTINTo.AutoSize = true;
            this.lblSNSGTINTo.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblSNSGTINTo.Location = new System.Drawing.Point(3, 26);
            this.lblSNSGTINTo.Name = "lblSNSGTINTo";
            this.lblSNSGTINTo.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.lblSNSGTINTo.Size = new System.Drawing.Size(33, 18);
            this.lblSNSGTINTo.TabIndex = 5;
            this.lblSNSGTINTo.Text = "To:";
            // 
            // grpSNConfig
            // 
            this.grpSNConfig.AutoSize = true;
            this.grpSNConfig.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grpSNConfig.Controls.Add(this.txtCustomSQLProc);
            this.grpSNConfig.Controls.Add(this.lblCustomSQLProc);
            this.grpSNConfig.Controls.Add(this.txtSerialRandom);
            this.grpSNConfig.Controls.Add(this.txtFormat);
            this.grpSNConfig.Controls.Add(this.lblSerialRandom);
            this.grpSNConfig.Controls.Add(this.cbSNType);
            this.grpSNConfig.Controls.Add(this.lblFormat);
            this.grpSNConfig.Controls.Add(this.label5);
            this.grpSNConfig.Controls.Add(this.cbPrefix2);
            this.grpSNConfig.Controls.Add(this.cbPrefix1);
            this.grpSNConfig.Controls.Add(this.lblAddFixedValue);
            this.grpSNConfig.Controls.Add(this.txtPrefix);
            this.grpSNConfig.Controls.Add(this.lblAddLineNumber);
            this.grpSNConfig.Dock = System.Windows.Forms.DockStyle.Top;
            this.grpSNConfig.Location = new System.Drawing.Point(3, 36);
            this.grpSNConfig.Name = "grpSNConfig";
            this.grpSNConfig.Size = new System.Drawing.Size(483, 197);
            this.grpSNConfig.TabIndex = 24;
            this.grpSNConfig.TabStop = false;
            this.grpSNConfig.Text = "Settings";
            // 
            // txtCustomSQLProc
            // 
            this.txtCustomSQLProc.Location = new System.Drawing.Point(157, 158);
            this.txtCustomSQLProc.Name = "txtCustomSQLProc";
            this.txtCustomSQLProc.Size = new System.Drawing.Size(261, 20);
            this.txtCustomSQLProc.TabIndex = 23;
            this.txtCustomSQLProc.TextChanged += new System.EventHandler(this.txtCustomSQLProc_TextChanged);
            // 
            // lblCustomSQLProc
            // 
            this.lblCustomSQLProc.AutoSize = true;
            this.lblCustomSQLProc.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblCustomSQLProc.Location = new System.Drawing.Point(17, 161);
            this.lblCustomSQLProc.Name = "lblCustomSQLProc";
            this.lblCustomSQLProc.Size = new System.Drawing.Size(121, 13);
            this.lblCustomSQLProc.TabIndex = 22;
            this.lblCustomSQLProc.Text = "Custom SQL Procedure:";
            // 
            // txtSerialRandom
            // 
            this.txtSerialRandom.Location = new System.Drawing.Point(157, 128);
            this.txtSerialRandom.Name = "txtSerialRandom";
            this.txtSerialRandom.Size = new System.Drawing.Size(100, 20);
            this.txtSerialRandom.TabIndex = 21;
            this.txtSerialRandom.TextChanged += new System.EventHandler(this.txtSerialRandom_TextChanged);
            // 
            // txtFormat
            // 
            this.txtFormat.Location = new System.Drawing.Point(157, 102);
            this.txtFormat.Name = "txtFormat";
            this.txtFormat.Size = new System.Drawing.Size(100, 20);
            this.txtFormat.TabIndex = 20;
            this.txtFormat.TextChanged += new System.EventHandler(this.txtFormat_TextChanged);
            // 
            // lblSerialRandom
            // 
            this.lblSerialRandom.AutoSize = true;
            this.lblSerialRandom.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblSerialRandom.Location = new System.Drawing.Point(17, 131);
            this.lblSerialRandom.Name = "lblSerialRandom";
            this.lblSerialRandom.Size = new System.Drawing.Size(79, 13);
            this.lblSerialRandom.TabIndex = 19;
            this.lblSerialRandom.Text = "Serial Random:";
            // 
            // cbSNType
            // 
            this.cbSNType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSNType.FormattingEnabled = true;
            this.cbSNType.Items.AddRange(new object[] {
            "EPC-ARC",
            "EPC-AII",
            "Order",
            "Batch/Lot",
            "Date",
            "Null"});
            this.cbSNType.Location = new System.Drawing.Point(157, 75);
            this.cbSNType.Name = "cbSNType";
            this.cbSNType.Size = new System.Drawing.Size(100, 21);
            this.cbSNType.TabIndex = 19;
            this.cbSNType.SelectedIndexChanged += new System.EventHandler(this.cbSNType_SelectedIndexChanged);
            // 
            // lblFormat
            // 
            this.lblFormat.AutoSize = true;
            this.lblFormat.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblFormat.Location = new System.Drawing.Point(17, 105);
            this.lblFormat.Name = "lblFormat";
            this.lblFormat.Size = new System.Drawing.Size(54, 13);
            this.lblFormat.TabIndex = 9;
            this.lblFormat.Text = "Format to:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label5.Location = new System.Drawing.Point(17, 78);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(52, 13);
            this.label5.TabIndex = 17;
            this.label5.Text = "SN Type:";
            // 
            // cbPrefix2
            // 
            this.cbPrefix2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPrefix2.Enabled = false;
            this.cbPrefix2.FormattingEnabled = true;
            this.cbPrefix2.Items.AddRange(new object[] {
            "Null",
            "Fixed",
            "PLLine",
            "Order",
            "Batch/Lot",
            "Date"});
            this.cbPrefix2.Location = new System.Drawing.Point(157, 48);
            this.cbPrefix2.Name = "cbPrefix2";
            this.cbPrefix2.Size = new System.Drawing.Size(100, 21);
            this.cbPrefix2.TabIndex = 18;
            this.cbPrefix2.SelectedIndexChanged += new System.EventHandler(this.cbPrefix2_SelectedIndexChanged);
            // 
            // cbPrefix1
            // 
            this.cbPrefix1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPrefix1.FormattingEnabled = true;
            this.cbPrefix1.Items.AddRange(new object[] {
            "Null",
            "Fixed",
            "PLLine",
            "Order",
            "Batch/Lot",
            "Date"});
            this.cbPrefix1.Location = new System.Drawing.Point(157, 21);
            this.cbPrefix1.Name = "cbPrefix1";
            this.cbPrefix1.Size = new System.Drawing.Size(100, 21);
            this.cbPrefix1.TabIndex = 17;
            this.cbPrefix1.SelectedIndexChanged += new System.EventHandler(this.cbPrefix1_SelectedIndexChanged);
            // 
            // lblAddFixedValue
            // 
            this.lblAddFixedValue.AutoSize = true;
            this.lblAddFixedValue.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblAddFixedValue.Location = new System.Drawing.Point(17, 51);
            this.lblAddFixedValue.Name = "lblAddFixedValue";
            this.lblAddFixedValue.Size = new System.Drawing.Size(64, 13);
            this.lblAddFixedValue.TabIndex = 4;
            this.lblAddFixedValue.Text = "Add Prefix2:";
            // 
            // txtPrefix
            // 
            this.txtPrefix.Enabled = false;
            this.txtPrefix.Location = new System.Drawing.Point(297, 21);
            this.txtPrefix.MaxLength = 15;
            this.txtPrefix.Name = "txtPrefix";
            this.txtPrefix.Size = new System.Drawing.Size(100, 20);
            this.txtPrefix.TabIndex = 16;
            this.txtPrefix.TextChanged += new System.EventHandler(this.txtPrefix_TextChanged);
            // 
            // lblAddLineNumber
            // 
            this.lblAddLineNumber.AutoSize = true;
            this.lblAddLineNumber.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblAddLineNumber.Location = new System.Drawing.Point(17, 24);
            this.lblAddLineNumber.Name = "lblAddLineNumber";
            this.lblAddLineNumber.Size = new System.Drawing.Size(64, 13);
            this.lblAddLineNumber.TabIndex = 3;
            this.lblAddLineNumber.Text = "Add Prefix1:";
            // 
            // checkBoxUseSerialisation
            // 
            this.checkBoxUseSerialisation.AutoSize = true;
            this.checkBoxUseSerialisation.Location = new System.Drawing.Point(3, 3);
            this.checkBoxUseSerialisation.Name = "checkBoxUseSerialisation";
            this.checkBoxUseSerialisation.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.checkBoxUseSerialisation.Size = new System.Drawing.Size(190, 20);
            this.checkBoxUseSerialisation.TabIndex = 31;
            this.checkBoxUseSerialisation.Text = "Use Serial Number Range Settings";
            this.checkBoxUseSerialisation.UseVisualStyleBackColor = true;
            this.checkBoxUseSerialisation.CheckedChanged += new System.EventHandler(this.checkBoxUserSerialisation_CheckedChanged);
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.AutoSize = true;
            this.tableLayoutPanelMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelMain.ColumnCount = 2;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelMain.Controls.Add(this.checkBoxUseSerialisation, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(this.grpRange, 0, 1);
            this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 2;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(511, 427);
            this.tableLayoutPanelMain.TabIndex = 52;
            // 
            // SerialNumberRangeCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanelMain);
            this.Name = "SerialNumberRangeCtrl";
            this.Size = new System.Drawing.Size(511, 427);
            this.grpRange.ResumeLayout(false);
            this.tableLayoutPanelSerialNumberRange.ResumeLayout(false);
            this.tableLayoutPanelSerialNumberRange.PerformLayout();
            this.tableLayoutPanelPackType.ResumeLayout(false);
            this.tableLayoutPanelPackType.PerformLayout();
            this.grpSNRange.ResumeLayout(false);
            this.grpSNRange.PerformLayout();
            this.tableLayoutPanelInitialSerialRange.ResumeLayout(false);
            this.tableLayoutPanelInitialSerialRange.PerformLayout();
            this.grpSSCC.ResumeLayout(false);
            this.grpSSCC.PerformLayout();
            this.tableLayoutPanelSscc.ResumeLayout(false);
            this.tableLayoutPanelSscc.PerformLayout();
            this.grpSGTIN.ResumeLayout(false);
            this.grpSGTIN.PerformLayout();
            this.tableLayoutPanelSgtin.ResumeLayout(false);
            this.tableLayoutPanelSgtin.PerformLayout();
            this.grpSNConfig.ResumeLayout(false);
            this.grpSNConfig.PerformLayout();
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
