/*
 * Turns a login name and password into a role and keeps the resulting user as the instance's
 * current user. LogUser first tries the encrypted local account file through LogEvtavanUser. Only
 * when that gives no role does it try Windows logon through CheckUser, which checks the
 * credentials against a domain or the local machine. CheckUser then maps membership in groups
 * named prefix plus an ARC role name to a role. Domain accounts get their groups from the
 * directory and local ones from the machine's WinNT provider, while progress is appended to a
 * caller-supplied debug string and a user-facing message goes to another ref string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.DirectoryServices;
using System.Security.Principal;
using System.Runtime.InteropServices;
using EVTAVAN.ARC.Engine.Users;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Only LogUser, LogEvtavanUser and Lougout change the current user; the static helpers return
    /// results without touching instance state.
    /// </summary>
    public class UserManagement
    {
        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error read the Windows failure code after a false
        /// return; the token handle is written through phToken.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

        /// <summary>
        /// A relative name, so File.Exists and StreamReader resolve it against the process's
        /// current working directory, not the executable's folder.
        /// </summary>
        private const string AdvUserFilename = "evtavan.dat";

        public User CurrentUser
        {
            get { return _CurentUser; }
        }

        /// <summary>
        /// Starts as an unauthenticated user with an empty name, so CurrentUser is never null
        /// before a login; Lougout restores this same state.
        /// </summary>
        User _CurentUser = new User("", "", UserRoleEnum.UnAuthenticated);

        public UserManagement()
        {
            
        }

        /// <summary>
        /// A role from the account file wins, and Windows logon is tried only when the file gives
        /// UnAuthenticated. On a Windows success the stored name is the part after the backslash,
        /// without the domain. A failed Windows attempt leaves the previous current user in place.
        /// </summary>
        public UserRoleEnum LogUser(string userNameEx, string userPassword, ref string outputMessage, ref string debugMessage, string strArcGroupsPrefix)
        {
            string displayName = string.Empty;

            string userName = userNameEx;
            UserRoleEnum userRole = LogEvtavanUser(userNameEx, userPassword, ref outputMessage, ref debugMessage);
            if (userRole == UserRoleEnum.UnAuthenticated)
            {
                // Without a backslash the domain is the one of the account running the process, so
                // "op" typed while the process runs in domain "DOM" is checked as DOM and op.
                string userDomain = Environment.UserDomainName;
                debugMessage += $"169 userName:{userName}, Environment DomainName:{userDomain}" + Environment.NewLine;
                if (userNameEx.Contains(@"\"))
                {
                    // Only the first two segments are used: "DOM\op\x" gives domain "DOM" and user
                    // "op".
                    userDomain = userNameEx.Split('\\')[0];
                    userName = userNameEx.Split('\\')[1];
                }
                debugMessage += $"175 userName:{userName}, DomainName:{userDomain}" + Environment.NewLine;
                userRole = CheckUser(userDomain, userName, userPassword, ref outputMessage, ref displayName, ref debugMessage, strArcGroupsPrefix);
                if (userRole != UserRoleEnum.UnAuthenticated)
                {
                    _CurentUser = new User(userName, "", userRole);
                    _CurentUser.DisplayName = displayName;
                    // The message is replaced only when the caller passed a non-null string.
                    if (outputMessage != null)
                    {
                        outputMessage = UsersRes.UserLoggedMessage;
                        debugMessage += $"187 {UsersRes.UserLoggedMessage}";
                    }
                }
            }

            return userRole;
        }

        /// <summary>
        /// After decryption the file holds a client marker on its first line and one
        /// "name|password|role" entry on each following line. The name is compared
        /// case-insensitively and the password exactly, and only the first entry with a matching
        /// name is used.
        /// </summary>
        public UserRoleEnum LogEvtavanUser(string userNameEx, string userPassword, ref string outputMessage, ref string debugMessage)
        {
            bool authenticated = false;
            UserRoleEnum userRole = UserRoleEnum.UnAuthenticated;
            // Lowercased with the invariant culture so the comparison with file names does not
            // change with the current culture.
            string userName = userNameEx.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            string pwd = userPassword;
            string savPwd = string.Empty;
            string savRole = string.Empty;
            string advUserClient = string.Empty;
            if (System.IO.File.Exists(AdvUserFilename))
            {
                // Any failure while reading, decrypting or splitting is swallowed. For example,
                // the entry "op|pw" with a matching password sets authenticated, but reading its
                // missing role field throws; savRole stays empty and maps to UnAuthenticated
                // below.
                try
                {
                    using (System.IO.TextReader file = new System.IO.StreamReader(AdvUserFilename))
                    {
                        string cryptEnt = file.ReadToEnd();
                        string clearEnt = Utilities.DeCryptoStringV2.Decrypt(cryptEnt);
                        string[] delimiters = { "\r\n" };
                        string[] lines = clearEnt.Split(delimiters, StringSplitOptions.None);
                        // At least three lines are needed, so "client\r\nop|pw|ARCUsers" is
                        // ignored, while the same text with a trailing "\r\n" splits into three
                        // parts and is read.
                        if (lines.Length > 2)
                        {
                            advUserClient = lines[0];
                            for (int k = 1; k < lines.Length; k++)
                            {
                                string[] userPwdlist = lines[k].Split('|');
                                if (userPwdlist[0].ToLower(System.Globalization.CultureInfo.InvariantCulture) == userName)
                                {
                                    savPwd = userPwdlist[1];
                                    // The password is compared case-sensitively and ordinally.
                                    if (pwd == savPwd) authenticated = true;
                                    savRole = userPwdlist[2];
                                    // Stops at the first name match, so a later duplicate entry is
                                    // never checked, even if its password would match.
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                if (authenticated)
                {
                    // File roles carry no prefix, unlike the Windows path, which prepends
                    // strArcGroupsPrefix; an unknown role name falls to UnAuthenticated.
                    switch (savRole)
                    {
                        case "ARCAdministrators":
                            userRole = UserRoleEnum.Administrators;
                            break;
                        case "ARCManagers":
                            userRole = UserRoleEnum.Managers;
                            break;
                        case "ARCOperators":
                            userRole = UserRoleEnum.Operators;
                            break;
                        case "ARCUsers":
                            userRole = UserRoleEnum.Users;
                            break;
                        case "ARCQualityUsers":
                            userRole = UserRoleEnum.QualityUsers;
                            break;
                        case "ARCUsers1":
                            userRole = UserRoleEnum.Users1;
                            break;
                        case "ARCUsers2":
                            userRole = UserRoleEnum.Users2;
                            break;
                        case "ARCUsers3":
                            userRole = UserRoleEnum.Users3;
                            break;
                        case "ARCUsers4":
                            userRole = UserRoleEnum.Users4;
                            break;
                        case "ARCUsers5":
                            userRole = UserRoleEnum.Users5;
                            break;
                        default:
                            userRole = UserRoleEnum.UnAuthenticated;
                            break;
                    }
                }
            }

            if (userRole != UserRoleEnum.UnAuthenticated)
            {
                // The name is kept exactly as typed, domain part included, unlike the Windows path
                // in LogUser, and it also becomes the display name.
                _CurentUser = new User(userNameEx, "", userRole);
                _CurentUser.DisplayName = userNameEx;
                _CurentUser.EvtavanUserClient = advUserClient;
                // The client is marked valid only when the file's first line is exactly "*".
                _CurentUser.EvtavanUserClientValid = (advUserClient == "*");
                _CurentUser.EvtavanUserLogin = true;
                if (outputMessage != null)
                {
                    outputMessage = UsersRes.UserLoggedMessage;
                    debugMessage += $"283 {UsersRes.UserLoggedMessage}";
                }
            }
            return userRole;
        }

        /// <summary>
        /// Resets to the same empty unauthenticated user the field starts with.
        /// </summary>
        public void Lougout()
        {
            _CurentUser = new User("", "", UserRoleEnum.UnAuthenticated); 
        }

        /// <summary>
        /// Names are compared exactly and case-sensitively with the prefix prepended. A later match
        /// overwrites an earlier one, non-matching groups leave the role unchanged, and
        /// Administrators stops the scan. With prefix "X_", ["X_ARCUsers","X_ARCManagers"] gives
        /// Managers, ["X_ARCAdministrators","X_ARCUsers"] gives Administrators, and ["ARCUsers"]
        /// gives UnAuthenticated. A null or empty list gives UnAuthenticated.
        /// </summary>
        static private UserRoleEnum CheckUserMemberOfARCGroups(List<string> groups, string strArcGroupsPrefix, ref string debugMessage)
        {
            UserRoleEnum userRole = UserRoleEnum.UnAuthenticated;
            if (groups != null && groups.Count > 0)
            {
                foreach (var grp in groups)
                {
                    debugMessage += $"CheckUserMemberOfARCGroups group:{grp}" + Environment.NewLine;
                    if (grp == strArcGroupsPrefix + "ARCAdministrators") userRole = UserRoleEnum.Administrators;
                    else if (grp == strArcGroupsPrefix + "ARCManagers") userRole = UserRoleEnum.Managers;
                    else if (grp == strArcGroupsPrefix + "ARCOperators") userRole = UserRoleEnum.Operators;
                    else if (grp == strArcGroupsPrefix + "ARCUsers") userRole = UserRoleEnum.Users;
                    else if (grp == strArcGroupsPrefix + "ARCQualityUsers") userRole = UserRoleEnum.QualityUsers;
                    else if (grp == strArcGroupsPrefix + "ARCUsers1") userRole = UserRoleEnum.Users1;
                    else if (grp == strArcGroupsPrefix + "ARCUsers2") userRole = UserRoleEnum.Users2;
                    else if (grp == strArcGroupsPrefix + "ARCUsers3") userRole = UserRoleEnum.Users3;
                    else if (grp == strArcGroupsPrefix + "ARCUsers4") userRole = UserRoleEnum.Users4;
                    else if (grp == strArcGroupsPrefix + "ARCUsers5") userRole = UserRoleEnum.Users5;
                    if (userRole == UserRoleEnum.Administrators) break;
                }
            }
            return userRole;
        }

        /// <summary>
        /// Always overwrites outputMessage, unlike LogUser's null check, but writes displayName
        /// only when the domain check succeeded. Success in authentication without a matching group
        /// still returns UnAuthenticated.
        /// </summary>
        static public UserRoleEnum CheckUser(string userDomain, string userName, string userPassword, ref string outputMessage, ref string displayName, ref string debugMessage, string strArcGroupsPrefix)
        {
            UserRoleEnum userRole = UserRoleEnum.UnAuthenticated;
            var authenticated = AuthenticateUser(userDomain, userName, userPassword);
            if (authenticated == EAuthenticationResult.NOT_AUTHENTICATED)
            {
                outputMessage = UsersRes.InvalidLoginMessage;
                debugMessage += $"234 {authenticated} {UsersRes.InvalidLoginMessage}" + Environment.NewLine;
            }
            else
            {
                outputMessage = UsersRes.UserVerifiedMessage;
                debugMessage += $"237 {authenticated} {UsersRes.UserVerifiedMessage}" + Environment.NewLine;
                List<string> groups = null;
                // Domain groups are checked first, and the machine's local groups only when no
                // domain group matched.
                if (authenticated == EAuthenticationResult.DOMAIN_AUTHENTICATED)
                {
                    debugMessage += "241 " + authenticated + " " + Environment.NewLine;
                    // The lookup uses the bare user name in the default directory search root, not
                    // userDomain. A null result on failure is handled by
                    // CheckUserMemberOfARCGroups.
                    groups = ListGroupsOfDomainUser(userName);
                    if (groups != null)
                        debugMessage += "242 " + $"{(groups.Count)} Domain Groups found. {string.Join(",", groups.ToArray())}" + " " + Environment.NewLine;
                    userRole = CheckUserMemberOfARCGroups(groups, strArcGroupsPrefix, ref debugMessage);
                    debugMessage += "Check User Role from Domain Groups: " + userRole + " " + Environment.NewLine;
                    if (userRole == UserRoleEnum.UnAuthenticated)
                    {
                        debugMessage += "243 " + "Looking for Local Groups..." + Environment.NewLine;
                        // GetUserLocalGroups has no exception handling, so a failure there
                        // propagates out of CheckUser and LogUser.
                        groups = GetUserLocalGroups(userName, Environment.MachineName, userDomain);
                        if (groups!=null && groups.Count > 0)
                            debugMessage += $"{(groups.Count)} Local Groups found. {string.Join(",", groups.ToArray())}" + " " + Environment.NewLine;
                        userRole = CheckUserMemberOfARCGroups(groups, strArcGroupsPrefix, ref debugMessage);
                        debugMessage += "Check User Role from Local Groups: " + userRole + " " + Environment.NewLine;
                    }
                    // Fetched whether or not a role was found; it can be null when the directory
                    // lookup fails.
                    displayName = DisplayNameOfDomainUser(userName);
                    debugMessage += "245 DisplayName :" + displayName + " " + Environment.NewLine;
                }
                else if (authenticated == EAuthenticationResult.LOCAL_AUTHENTICATED)
                {
                    debugMessage += "247 " + authenticated + " " + Environment.NewLine;
                    // Local accounts are checked only against the machine's own groups, and
                    // displayName is left as the caller passed it.
                    groups = ListGroupsOfLocalUser(userName);
                    if (groups!=null && groups.Count > 0)
                        debugMessage += $"248 {(groups.Count)} Local Groups found. {string.Join(",", groups.ToArray())}" + " " + Environment.NewLine;
                    userRole = CheckUserMemberOfARCGroups(groups, strArcGroupsPrefix, ref debugMessage);
                    debugMessage += $"249 User Role: " + userRole + " " + Environment.NewLine;
                }
                // Valid credentials without any matching ARC group produce the InvalidGroups
                // message rather than the invalid login one.
                if (userRole == UserRoleEnum.UnAuthenticated)
                {
                    outputMessage = UsersRes.InvalidGroups;
                    debugMessage += $"267 {UsersRes.InvalidGroups}" + Environment.NewLine;
                }
                else
                {
                    outputMessage = UsersRes.UserLoggedMessage;
                    debugMessage += $"269 {UsersRes.UserLoggedMessage}" + Environment.NewLine;
                }
            }
            return userRole;
        }

        /// <summary>
        /// Validates Users for login
        /// </summary>
        /// <param name="path"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        static private bool AuthenticateUser_Sub(string path, string username, string password)
        {
            bool returnvalue = false;
            try
            {
                IntPtr handle = new IntPtr(0);
                handle = IntPtr.Zero;
                // The path argument is passed as the domain. The call returns true when Windows
                // accepts the credentials, and an exception from the call is rethrown as a plain
                // Exception carrying only the original message.
                returnvalue = LogonUser(username, path, password, 2, 0, ref handle);

            }
            catch (Exception ex)
            {
                throw new Exception("Error authenticating user." + ex.Message);
            }

            return returnvalue;
        }

        /// <summary>
        /// DOMAIN_AUTHENTICATED is returned only when a domain check was attempted and succeeded.
        /// </summary>
        private enum EAuthenticationResult
        {
            DOMAIN_AUTHENTICATED = 0,
            LOCAL_AUTHENTICATED = 1,
            NOT_AUTHENTICATED = 2,
        }
        /// <summary>
        /// A domain that is non-empty and differs from the machine name is tried first, and on
        /// failure the same credentials are retried against the machine. For example, with machine
        /// "PC1", domain "DOM" failing and local succeeding gives LOCAL_AUTHENTICATED, while domain
        /// "PC1" goes straight to the local attempt.
        /// </summary>
        static private EAuthenticationResult AuthenticateUser(string userDomainName, string username, string password)
        {
            var authenticated = false;
            if (!string.IsNullOrEmpty(userDomainName) && userDomainName != Environment.MachineName)
                authenticated = AuthenticateUser_Sub(userDomainName, username, password);
            if (authenticated)
                return EAuthenticationResult.DOMAIN_AUTHENTICATED;
            else
            {
                if (!authenticated) authenticated = AuthenticateUser_Sub(Environment.MachineName, username, password);
                if (authenticated)
                    return EAuthenticationResult.LOCAL_AUTHENTICATED;
                else
                    return EAuthenticationResult.NOT_AUTHENTICATED;
            }
        }

        /// <summary>
        /// Change the password of an Active Directory user
        /// Enter the path to your server, search the user, and change the password
        /// </summary>
        /// <param name="path">server path with o, dc ...</param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        static private bool ChangePassword(string path, string domain, string username, string password, string newPassword)
        {
            try
            {
                DirectoryEntry EntryToChange = new DirectoryEntry(path);
                DirectorySearcher Searcher = new DirectorySearcher(EntryToChange);
                Searcher.Filter = "(SAMAccountName=" + EscapeLdapFilterValue(username) + ")";
                SearchResult Result = Searcher.FindOne();
                DirectoryEntry User = Result.GetDirectoryEntry();
                object ret = User.Invoke("ChangePassword", new object[] { password, newPassword });
                User.CommitChanges();
            }
            catch (Exception)
            {
            }
            return true;
        }


        /// <summary>
        /// List groups of a domain user
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        static private List<string> ListGroupsOfDomainUser(string username)
        {
            // Each memberOf value is a distinguished name split on commas, and every part starting
            // with "CN=" (case-sensitive) is added with that prefix removed. So
            // "CN=ARCUsers,OU=Groups,DC=example,DC=com" adds "ARCUsers". Any exception during
            // search or parsing returns null rather than a partial list.
            List<string> groups = new List<string>();
            try
            {
                // The empty string is the filter argument, replaced below, so the search root
                // stays at the default.
                using (DirectorySearcher mySearcher = new DirectorySearcher(""))
                {
                    try
                    {
                        mySearcher.Filter = "(&(objectCategory=user)(samaccountname=" + EscapeLdapFilterValue(username) + "))";
                        SearchResult result = mySearcher.FindOne();

                        if (result != null)
                        {
                            int propCount = result.Properties["memberOf"].Count;
                            for (int counter = 0; counter < propCount; counter++)
                            {
                                string dn = result.Properties["memberOf"][counter].ToString();
                                string[] parts = dn.ToString().Split(',');
                                foreach (string part in parts)
                                    if (part.Substring(0, 3) == "CN=")
                                        groups.Add(part.Remove(0, 3));
                            }
                        }
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            return groups;
        }

        /// <summary>
        /// Get user displayName
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        static private string DisplayNameOfDomainUser(string username)
        {
            // Returns an empty string when no account matches. It returns null when the lookup
            // throws, including when the account has no displayname value to index.
            string displayName = string.Empty;
            try
            {
                using (DirectorySearcher mySearcher = new DirectorySearcher(""))
                {
                    try
                    {
                        mySearcher.Filter = "(&(objectCategory=user)(samaccountname=" + EscapeLdapFilterValue(username) + "))";
                        SearchResult result = mySearcher.FindOne();

                        if (result != null)
                        {
                            displayName = result.Properties["displayname"][0].ToString();
                        }
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            return displayName;
        }

        /// <summary>
        /// Escape the special characters of a value used in an LDAP search filter
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        static private string EscapeLdapFilterValue(string value)
        {
            // Null or empty input comes back unchanged. Each character is handled once, so escapes
            // are never escaped again: "a*(b)" becomes "a\2a\28b\29".
            if (string.IsNullOrEmpty(value)) return value;
            StringBuilder escaped = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': escaped.Append(@"\5c"); break;
                    case '*': escaped.Append(@"\2a"); break;
                    case '(': escaped.Append(@"\28"); break;
                    case ')': escaped.Append(@"\29"); break;
                    case '\0': escaped.Append(@"\00"); break;
                    default: escaped.Append(c); break;
                }
            }
            return escaped.ToString();
        }

        /// <summary>
        /// List groups of a local user
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        static private List<string> ListGroupsOfLocalUser(string username)
        {
            List<string> groups = new List<string>();
            try
            {
                // Binds to the local machine through the WinNT provider; any failure to find the
                // user or enumerate groups returns null.
                using (DirectoryEntry mySearcher = new DirectoryEntry("WinNT://" + Environment.MachineName + ",computer"))
                {
                    try
                    {
                        DirectoryEntry userEntry = mySearcher.Children.Find(username, "user");

                        if (userEntry != null)
                        {
                            // The ADSI Groups method returns an enumerable of group objects, each
                            // wrapped in a DirectoryEntry only to read its Name.
                            object obGroups = userEntry.Invoke("Groups", null);
                            foreach (object ob in (IEnumerable)obGroups)
                            {
                                DirectoryEntry member = new DirectoryEntry(ob);
                                groups.Add(member.Name);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            return groups;
        }

        /// <summary>
        /// Scans every child of the computer that is a Group and asks it whether it contains the
        /// WinNT path of domain and user. This finds local groups to which a domain account was
        /// added, at the cost of one IsMember call per group. It returns an empty list when none
        /// match.
        /// </summary>
        static private List<string> GetUserLocalGroups(string userAccountName, string computerName, string domainName)
        {
            List<string> memberOf = new List<string>();

            DirectoryEntry groups = new DirectoryEntry(string.Format("WinNT://{0},Computer", computerName), null, null, AuthenticationTypes.Secure);

            foreach (DirectoryEntry group in groups.Children)
            {
                if (group.SchemaClassName != "Group")
                {
                    continue;
                }

                string name = group.Name;

                // Writes one progress line to the console for each group checked.
                Console.WriteLine("Checking: {0}", name);

                if (IsUserMemberOfGroup(group, string.Format("WinNT://{0}/{1}", domainName, userAccountName)))
                {
                    memberOf.Add(name);
                }
            }
            return memberOf;
        }

        static private bool IsUserMemberOfGroup(DirectoryEntry group, string userPath)
        {
            // The ADSI IsMember call's result is cast directly to bool.
            return (bool)group.Invoke("IsMember", userPath);
        }

    }
}
