/*
 * Tests UserManagement's login against an evtavan.dat file that each test writes.
 * InFolderWithUserFile encrypts the given clear text into that file, in a new temp folder, and
 * makes that folder the current directory while the test body runs. The clear text is a client
 * line followed by user|password|role lines. The tests check the role returned, the logged user,
 * and whether the client line is accepted.
 */
using System;
using System.IO;
using EVTAVAN.ARC.Engine.Utilities;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    // evtavan.dat is read from the current directory, which is process-wide: run these alone.
    [CollectionDefinition("UserManagementCurrentDirectory", DisableParallelization = true)]
    public class UserManagementCurrentDirectoryCollection
    {
    }

    [Collection("UserManagementCurrentDirectory")]
    public class UserManagementTests
    {
        [Fact]
        public void LogsAUserInFromTheVendorUserFileAndRefusesAWrongPassword()
        {
            // The client line "*" and one administrator account.
            InFolderWithUserFile("*\r\nadmin|secret|ARCAdministrators\r\n", () =>
            {
                UserManagement users = new UserManagement();
                string message = string.Empty, debug = string.Empty;

                // "Admin" is typed while the file holds "admin": the test expects the match to
                // ignore case, with CurrentUser.Name keeping the typed form.
                Assert.Equal(UserRoleEnum.Administrators, users.LogUser("Admin", "secret", ref message, ref debug, ""));
                Assert.Equal("User logged.", message);
                Assert.Equal("Admin", users.CurrentUser.Name);
                Assert.True(users.CurrentUser.EvtavanUserLogin);

                string refused = string.Empty;
                // A fresh UserManagement with a wrong password gives UnAuthenticated and leaves
                // the message unchanged.
                Assert.Equal(UserRoleEnum.UnAuthenticated, new UserManagement().LogEvtavanUser("admin", "wrong", ref refused, ref debug));
                Assert.Equal(string.Empty, refused);
            });
        }

        [Theory]
        [InlineData("*", "ARCQualityUsers", UserRoleEnum.QualityUsers, true)]
        [InlineData("PLANT2", "ARCUsers3", UserRoleEnum.Users3, false)]
        [InlineData("*", "ARCGuests", UserRoleEnum.UnAuthenticated, false)]
        public void MapsTheFileRoleAndChecksTheClientLine(string client, string roleName, UserRoleEnum expected, bool clientValid)
        {
            // A second account follows, so the login has to pick the line for op.
            InFolderWithUserFile(client + "\r\nop|pw|" + roleName + "\r\nother|pw2|ARCAdministrators", () =>
            {
                UserManagement users = new UserManagement();
                string message = string.Empty, debug = string.Empty;

                Assert.Equal(expected, users.LogEvtavanUser("op", "pw", ref message, ref debug));
                Assert.Equal(expected, users.CurrentUser.Role);
                // The "*" client line is accepted and "PLANT2" is not; an ARCGuests user maps to
                // UnAuthenticated and its client is not valid, even under "*".
                Assert.Equal(clientValid, users.CurrentUser.EvtavanUserClientValid);
            });
        }

        private static void InFolderWithUserFile(string clearContent, Action test)
        {
            string folder = Path.Combine(Path.GetTempPath(), "arc-users-" + Guid.NewGuid().ToString("N"));
            string previous = Directory.GetCurrentDirectory();
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "evtavan.dat"), CryptoString.EncryptNoKey(clearContent));
                Directory.SetCurrentDirectory(folder);
                test();
            }
            finally
            {
                // The previous directory is restored before the delete, so the folder is no longer
                // the process's working directory when it is removed.
                Directory.SetCurrentDirectory(previous);
                Directory.Delete(folder, true);
            }
        }
    }
}
