/*
 * Applies per-role visibility and enabled rules from a permission table to controls through
 * reflection, so it works on any object with Name, Visible and Enabled properties and matching
 * change events. A rule is the cell in column "E" or "V" plus the role's one-character code, taken
 * from the row whose FORM and IDTRAN match the form and control names. When a rule denies access,
 * a handler is attached that turns the property back off whenever it becomes true. That handler
 * stays until UnsubscribeControl removes it or a later subscription replaces it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;


namespace EVTAVAN.ARC.Engine.Utilities
{
    public class PermissionSubscriber
    {
        private const string _name = "Name";
        private const string _v = "V";
        private const string _e = "E";
        private const string _visible = "Visible";
        private const string _enabled = "Enabled";
        private const string _visibleChanged = "VisibleChanged";
        private const string _enabledChanged = "EnabledChanged";

        private const string _form = "FORM";
        private const string _idTran = "IDTRAN";


        /// <summary>
        /// For example, Administrators gives "A", so its enabled rule is read from column "EA". A
        /// role missing from this map makes the lookup throw KeyNotFoundException.
        /// </summary>
        private static Dictionary<UserRoleEnum, string> _roles = new Dictionary<UserRoleEnum, string>()
        {
            {UserRoleEnum.UnAuthenticated, "X"},
            {UserRoleEnum.Administrators, "A"},
            {UserRoleEnum.Managers, "M"},
            {UserRoleEnum.Operators, "O"},
            {UserRoleEnum.Users, "U"},
            {UserRoleEnum.QualityUsers, "Q"},
            {UserRoleEnum.Users1, "1"},
            {UserRoleEnum.Users2, "2"},
            {UserRoleEnum.Users3, "3"},
            {UserRoleEnum.Users4, "4"},
            {UserRoleEnum.Users5, "5"},
        };
        /// <summary>
        /// This block prevents any component setter methods in the class to make the UI Visible/Enabled
        /// if UserRole is configured for denied to this control
        /// </summary>
        private static void Control_VisibleChanged(object sender, EventArgs e)
        {
            // If Visible is now true it is forced back to false, which raises the event again;
            // that second call finds false and stops.
            PropertyInfo pi = sender.GetType().GetProperty(_visible);
            if ((bool)pi.GetValue(sender, null))
                pi.SetValue(sender, false, null);
        }

        /// <summary>
        /// Same guard for Enabled: any change to true is undone immediately.
        /// </summary>
        private static void Control_EnabledChanged(object sender, EventArgs e)
        {
            PropertyInfo pi = sender.GetType().GetProperty(_enabled);
            if ((bool)pi.GetValue(sender, null))
                pi.SetValue(sender, false, null);
        }
        /// <summary>
        /// This method subscribes the VisibleChanged and EnabledChange events for all controls.
        /// These events prevent any change to the UI for unauthorized Controls.
        /// </summary>
        /// <param name="form">Form where subsribing these controls.</param>
        /// <param name="controls">The controls to be subscribed.</param>
        public static void SubscribeControls(Form form, object[] controls, UserRoleEnum userRole, SqlQueryResult tableRoles)
        {
            // The form's Name is the value matched against the FORM column.
            foreach (object oControl in controls)
                SubscribeControl(form, oControl, userRole, tableRoles);
        }

        /// <summary>
        /// For callers that already have the form name and the one-character role code.
        /// </summary>
        public static void SubscribeControls(string formName, object[] controls, string userRole, SqlQueryResult tableRoles)
        {
            foreach (object oControl in controls)
                SubscribeControl(formName, oControl, userRole, tableRoles);
        }

        public static void SubscribeControl(Form form, object control, UserRoleEnum userRole, SqlQueryResult tableRoles)
        {
            SubscribeControl(form.Name, control, _roles[userRole], tableRoles);
        }

        private static void SubscribeControl(string formName, object control, string userRole, SqlQueryResult tableRoles)
        {
            Type type = control.GetType();
            // The Name is read by reflection and matched against IDTRAN, so an object without a
            // Name property throws here.
            string name = type.GetProperty(_name).GetValue(control, null).ToString();
            if (type.FullName != "DevExpress.XtraBars.BarButtonItem" && type.FullName != "DevExpress.XtraBars.BarStaticItem")
            {
                // Guards from an earlier subscription are removed first, so a call with a more
                // permissive role does not keep the old lock or stack duplicate handlers.
                type.GetEvent(_visibleChanged).RemoveEventHandler(control, new EventHandler(Control_VisibleChanged));
                type.GetEvent(_enabledChanged).RemoveEventHandler(control, new EventHandler(Control_EnabledChanged));
            }

            // Each lookup may show its own error box, so a control absent from the table produces
            // two messages.
            bool? enable = GetPermission(formName, name, _e, userRole, tableRoles);
            bool? visible = GetPermission(formName, name, _v, userRole, tableRoles);

            // A null result (code "9") leaves the property as it is, while true or false is
            // written through.
            if (visible.HasValue)
            {
                // The two XtraBars item types are handled through their Visibility property
                // instead, set to 0 for true and 1 for false.
                if (type.FullName != "DevExpress.XtraBars.BarButtonItem" && type.FullName != "DevExpress.XtraBars.BarStaticItem")
                    type.GetProperty(_visible).SetValue(control, visible, null);
                else
                    type.GetProperty("Visibility").SetValue(control, visible.Value ? 0 : 1, null);
            }

            if (enable.HasValue)
                type.GetProperty(_enabled).SetValue(control, enable, null);

            // Guards are attached only for an explicit false, never for null or true, and never
            // for the two bar item types.
            if (type.FullName != "DevExpress.XtraBars.BarButtonItem" && type.FullName != "DevExpress.XtraBars.BarStaticItem")
            {
                if (visible == false)
                    type.GetEvent(_visibleChanged).AddEventHandler(control, new EventHandler(Control_VisibleChanged));

                if (enable == false)
                    type.GetEvent(_enabledChanged).AddEventHandler(control, new EventHandler(Control_EnabledChanged));
            }
        }

        /// <summary>
        /// This method unsubscribes the VisibleChanged and EnabledChange events for all controls.
        /// This method MUST be called at the FormClosed event. Otherwise, for next openings, the 
        /// subscribed event will not be unsubscribed leading to OnVisibleChange and OnEnabledChanged 
        /// methods to set the control as invisible and disabled
        /// </summary>
        /// <param name="controls">The controls to be unsubscribed.</param>
        public static void UnsubscribeControls(object[] controls)
        {
            foreach (object oControl in controls)
                UnsubscribeControl(oControl);
        }

        public static void UnsubscribeControl(object control)
        {
            Type type = control.GetType();
            type.GetEvent(_visibleChanged).RemoveEventHandler(control, new EventHandler(Control_VisibleChanged));
            type.GetEvent(_enabledChanged).RemoveEventHandler(control, new EventHandler(Control_EnabledChanged));
        }

        private static bool? GetPermission(string formName, string controlName, string enableVisible, string userRole, SqlQueryResult tableRoles)
        {
            // An empty or missing table, or one with no column for this role, denies access
            // without showing the error box.
            if (tableRoles == null || tableRoles.Table == null || tableRoles.Table.Rows.Count < 1 || !tableRoles.Table.Columns.Contains(enableVisible + userRole))
                return false;

            foreach (System.Data.DataRow dr in tableRoles.Table.Rows)
            {
                // The first row matching both names decides, and any later duplicates are ignored.
                if (dr[_form].ToString() == formName && dr[_idTran].ToString() == controlName)
                {
                    // "1" grants, "9" returns null meaning no rule, and "0" or any other text
                    // denies.
                    switch (dr[enableVisible + userRole].ToString()) 
                    {
                        case "0":
                            return false;
                        case "1":
                            return true;
                        case "9":
                            return null;
                        default:
                            return false;
                    }
                }
            }

            // This is reached only when no row matched; the message is shown and access is denied.
            MessageBox.Show(formName + "." + controlName + " \ris not found in database permission table", "ERROR: RolesMenus", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

            return false;
        }

        public static bool IsAllowed(Form form, string objectName, string enableVisible, UserRoleEnum userRole, SqlQueryResult tableRoles)
        {
            bool? isAllowed = GetPermission(form.Name, objectName, enableVisible, _roles[userRole], tableRoles);

            // Null ("9") counts as allowed, so only a denial yields false.
            return (isAllowed == true || !isAllowed.HasValue);
        }


        public static string GetValueOf(UserRoleEnum userRole)
        {
            return _roles[userRole];
        }

        /// <summary>
        /// The guard is attached before hiding, so any later attempt to show the control is undone
        /// until UnsubscribeControl runs.
        /// </summary>
        public static void ForceInvisible(Control control)
        {
            typeof(Control).GetEvent(_visibleChanged).AddEventHandler(control, new EventHandler(Control_VisibleChanged));
            control.Visible = false;
        }

        public static void ForceDisabled(Control control)
        {
            typeof(Control).GetEvent(_enabledChanged).AddEventHandler(control, new EventHandler(Control_EnabledChanged));
            control.Enabled = false;
        }
    }
}
