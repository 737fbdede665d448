using System;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// User logged in the application, with the role that UserManagement found for him.
    /// </summary>
    public class User
    {
        private string _Name;
        private UserRoleEnum _Role;
        private string _DisplayName = string.Empty;
        private string _EvtavanUserClient = string.Empty;
        private bool _EvtavanUserClientValid = false;
        private bool _EvtavanUserLogin = false;

        public User(string name, string password, UserRoleEnum role)
        {
            _Name = name;
            _Role = role;
        }

        public string Name
        {
            get { return _Name; }
        }

        public UserRoleEnum Role
        {
            get { return _Role; }
        }

        public string DisplayName
        {
            get { return _DisplayName; }
            set { _DisplayName = value; }
        }

        /// <summary>
        /// Client named on the first line of the vendor user file ("*" for every client).
        /// </summary>
        public string EvtavanUserClient
        {
            get { return _EvtavanUserClient; }
            set { _EvtavanUserClient = value; }
        }

        public bool EvtavanUserClientValid
        {
            get { return _EvtavanUserClientValid; }
            set { _EvtavanUserClientValid = value; }
        }

        /// <summary>
        /// True when the user was logged from the vendor user file rather than from Windows.
        /// </summary>
        public bool EvtavanUserLogin
        {
            get { return _EvtavanUserLogin; }
            set { _EvtavanUserLogin = value; }
        }
    }
}
