/*
 * Drives ConnectEMS's Form1 the way its user would: private handlers and methods are called
 * through Harness reflection, each message box is answered OK, and the test then checks the form's
 * fields, the EMS request log, the registry and the startup folder's files. The EMS server refuses
 * every request with 401. So the registration and revocation tests expect the form to stop at the
 * first refusal, show its message and write no licence files.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

/// <summary>ConnectEMS's start, load, registration and revocation, through its Form1 as its Program creates it, then the code behind EMS's refusal.</summary>
public class ConnectEMSTests
{
    /// <summary>
    /// Thirty-six characters: EidEntry shows this is the length the form treats as a complete EID,
    /// while a four-character "0123" only clears the form.
    /// </summary>
    const string EID = "0123456789abcdef0123456789abcdef0123";
    /// <summary>
    /// Exact text, line break included, of the box shown when the EMS entitlement lookup is
    /// refused; expected once per lookup.
    /// </summary>
    const string CannotConnect = "EMSサーバーに接続できません。ネットワーク環境をご確認ください。\n本プログラムを終了します。";

    /// <summary>
    /// xUnit builds a new instance for every test, so each one starts from Fresh's blank state.
    /// </summary>
    public ConnectEMSTests()
    {
        Harness.Fresh();
    }

    [Fact]
    public void Start_WithNothingInTheWay_GoesOnAndLoads()
    {
        using (var form = Harness.NewConnectEMS())
        {
            form.Show();
            Assert.True(form.Visible);
        }
    }

    [Fact]
    public void Start_WithLicenceServerIni_DeletesItWhenConfirmed()
    {
        string ini = Harness.LicenceServerIni;
        Directory.CreateDirectory(Path.GetDirectoryName(ini));
        File.WriteAllText(ini, "server");

        // Construction alone shows the prompt, and Dialogs' OK counts as confirmation to delete
        // the file.
        var dialogs = Harness.Dialogs(() => Harness.NewConnectEMS().Dispose());

        Assert.StartsWith("このPCにはライセンスサーバの情報が登録されています。", Assert.Single(dialogs));
        Assert.False(File.Exists(ini));
    }

    [Fact]
    public void Load_ShowsModeRegisteredVersionAndLockCode()
    {
        Harness.Install("Spirit", "2025", EID, "AID-2025", "LOC-2025");
        using (var form = Harness.NewConnectEMS())
        {
            // Called directly rather than through Show, so the lookup's box is caught by Dialogs.
            var dialogs = Harness.Dialogs(() => Harness.Click(form, "Form1_Load"));

            // No sntlcloudp configuration file exists after Fresh, so the mode is on-premise.
            Assert.Equal("On-Premise Mode", Harness.Get<ToolStripStatusLabel>(form, "toolStripStatusLabel1").Text);
            Assert.Equal(EID, Harness.Get<TextBox>(form, "textEID").Text);
            Assert.Equal("AID-2025", Harness.Get<TextBox>(form, "textAID").Text);
            Assert.True(Harness.Get<Button>(form, "btnActivate").Enabled);
            Assert.True(Harness.Get<Button>(form, "btnRevoke").Enabled);
            // Both sides read the same machine's ID through the RMS SDK, so a second instance
            // gives the same text.
            Assert.Equal(new MachineLockCode().getLockCode(), Harness.Get<TextBox>(form, "textLockCode").Text);
            // Load looks the registered EID up on EMS, and the 401 gives exactly one
            // cannot-connect box.
            Assert.Equal(new[] { CannotConnect }, dialogs);
            Assert.True(Harness.EmsSaw("GET /ems/api/v5/entitlements/eId=" + EID));
        }
    }

    [Fact]
    public void CheckStatus_WithCloudConfiguration_IsLeasedMode()
    {
        File.WriteAllText(Path.Combine(Harness.StartupPath, "sntlcloudp_configuration_1.xml"), "<configuration/>");
        using (var form = Harness.NewConnectEMS())
        {
            Assert.Equal(0, Harness.Call(form, "CheckStatus"));
            Assert.Equal("Cloud Serverd - Leased Mode", Harness.Get<ToolStripStatusLabel>(form, "toolStripStatusLabel1").Text);
        }
    }

    [Fact]
    public void EidEntry_OtherLengthClears_FullLengthAsksEms()
    {
        using (var form = Harness.NewConnectEMS())
        {
            var textEID = Harness.Get<TextBox>(form, "textEID");
            // Set first so that the clearing done by a short EID is visible.
            Harness.Get<TextBox>(form, "textCustomerID").Text = "customer";
            Harness.Get<Button>(form, "btnRevoke").Enabled = true;

            Assert.Empty(Harness.Dialogs(() => textEID.Text = "0123"));
            Assert.Equal("", Harness.Get<TextBox>(form, "textCustomerID").Text);
            Assert.False(Harness.Get<Button>(form, "btnActivate").Enabled);
            Assert.False(Harness.Get<Button>(form, "btnRevoke").Enabled);

            // Only the full-length EID triggers the EMS lookup.
            Assert.Equal(new[] { CannotConnect }, Harness.Dialogs(() => textEID.Text = EID));
            Assert.True(Harness.EmsSaw("GET /ems/api/v5/entitlements/eId=" + EID));
        }
    }

    [Fact]
    public void Regist_RefusedByEms_StopsBeforeActivatingAndWritesNoLicence()
    {
        using (var form = Harness.NewConnectEMS())
        {
            // Entered inside Dialogs so the lookup's box is answered and kept out of the
            // registration's list.
            Harness.Dialogs(() => Harness.Get<TextBox>(form, "textEID").Text = EID);

            var dialogs = Harness.Dialogs(() => Harness.Click(form, "btnRegist_Click"));

            Assert.Equal(new[] { "登録IDの作成に失敗しました。" }, dialogs);
            Assert.True(Harness.EmsSaw("GET /ems/api/v5/entitlements/eId=" + EID));
            // A negative EmsSaw waits out its full five seconds before returning false.
            Assert.False(Harness.EmsSaw("bulkActivate"));
            Assert.False(File.Exists(Path.Combine(Harness.StartupPath, "lservrc")));
            Assert.False(File.Exists(Path.Combine(Harness.StartupPath, "licenseReg")));
        }
    }

    [Fact]
    public void Revoke_WhileTheCadRuns_IsRefused()
    {
        using (var form = Harness.NewConnectEMS())
        {
            // A copy of sleep runs under the CAD's process name, so the handler refuses before any
            // EMS call.
            Harness.WhileRunning("MDrafSpr64", () =>
                Assert.Equal(new[] { "M-Draf Spirit が起動中のため、ライセンス解除ができません。" }, Harness.Dialogs(() => Harness.Click(form, "btnDelete_Click"))));
            Assert.False(Harness.EmsSaw("activations"));
        }
    }

    [Fact]
    public void RegistAndRevoke_WhileTheCadWindowIsOpen_StopAtTheWarning()
    {
        using (var form = Harness.NewConnectEMS())
        {
            Harness.Dialogs(() => Harness.Get<TextBox>(form, "textEID").Text = EID);

            // An unmapped X window with the CAD's class name stays open while both handlers run.
            Harness.WhileWindowOpen("MDSpt04MainClass", () =>
            {
                foreach (string handler in new[] { "btnRegist_Click", "btnDelete_Click" })
                {
                    Assert.Equal(new[] { "M-Draf Spirit が起動しているため、ライセンス操作を中止しました。\nM-Draf Spirit を終了し、再度ライセンス操作を行って下さい。" }, Harness.Dialogs(() => Harness.Click(form, handler)));
                    // Takes the quit that the tool's Application.Exit posts, so it ends no later message box.
                    Application.DoEvents();
                }
            });
            Assert.False(Harness.EmsSaw("activations"));
        }
    }

    [Fact]
    public void Revoke_RefusedByEms_LogsTheAidFromLicenseReg()
    {
        File.WriteAllText(Path.Combine(Harness.StartupPath, "licenseReg"), "EID=" + EID + "\r\nAID=AID-7\r\nLocation=\r\nLockCode=x\r\n");
        using (var form = Harness.NewConnectEMS())
        {
            Harness.Dialogs(() => Harness.Get<TextBox>(form, "textEID").Text = EID);

            // Both activation requests are refused; the form stops at the ticket step with its
            // failure box.
            var dialogs = Harness.Dialogs(() => Harness.Click(form, "btnDelete_Click"));

            Assert.Equal(new[] { "permissionTicetの取得に失敗しました。" }, dialogs);
            Assert.True(Harness.EmsSaw("GET /ems/api/v5/activations"));
            Assert.True(Harness.EmsSaw("POST /ems/api/v5/activations/aId=AID-7/generatePermissionTickets"));
            // The AID in the request and the log is the one read from licenseReg; the log uses a
            // full-width colon.
            Assert.Contains("AID：AID-7", File.ReadAllText(Assert.Single(Harness.ErrorLogs())));
        }
    }

    [Fact]
    public void Quit_ClosesTheForm()
    {
        // No using block, since the quit handler is expected to dispose the form.
        var form = Harness.NewConnectEMS();
        form.Show();
        Harness.Click(form, "button1_Click");
        Assert.True(form.IsDisposed);
    }

    [Fact]
    public void LicenceFiles_CreateLicenseFileAndGetAidfromLicense()
    {
        using (var form = Harness.NewConnectEMS())
        {
            // Three keys with a count of 2: KEY3 is dropped and the AID follows as a #AID= line.
            Harness.Call(form, "createLicenseFile", new[] { "KEY1", "KEY2", "KEY3" }, 2, "AID-3");
            Assert.Equal(new[] { "KEY1", "KEY2", "#AID=AID-3" }, File.ReadAllLines(Path.Combine(Harness.StartupPath, "lservrc")));

            // Returns AID-4 from licenseReg although lservrc still holds #AID=AID-3.
            File.WriteAllText(Path.Combine(Harness.StartupPath, "licenseReg"), "EID=" + EID + "\r\nAID=AID-4\r\nLocation=\r\n");
            Assert.Equal("AID-4", Harness.Call(form, "getAidfromLicense"));
        }
    }

    [Fact]
    public void RegistAndUnregistOneVersion_SetAndBlankValues_CopyAndDeleteFiles()
    {
        string execPath = Harness.Install("Spirit", "2024");
        File.WriteAllText(Path.Combine(Harness.StartupPath, "lservrc"), "KEY\r\n#AID=A\r\n");
        // licenseREG here and licenseReg below are distinct files on a case-sensitive file system.
        File.WriteAllText(Path.Combine(Harness.StartupPath, "licenseREG"), "EID=E\r\nAID=A\r\nLocation=L\r\n");
        using (var form = Harness.NewConnectEMS())
        {
            Harness.Get<TextBox>(form, "textCustomerID").Text = "Customer";

            Harness.Call(form, "registOneVersionLicense", "2024", "E", "A", "L");
            // 2016 was never installed; registering it must not throw or touch 2024's values.
            Harness.Call(form, "registOneVersionLicense", "2016", "E", "A", "L");

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Sybelix\Spirit\2024\General"))
            {
                Assert.Equal(new[] { "E", "A", "L", "Customer" }, new[] { "EID", "AID", "Location", "Customer" }.Select(v => key.GetValue(v)));
            }
            Assert.Equal("KEY\r\n#AID=A\r\n", File.ReadAllText(Path.Combine(execPath, "lservrc")));
            Assert.True(File.Exists(Path.Combine(execPath, "licenseREG")));

            File.WriteAllText(Path.Combine(execPath, "licenseReg"), "EID=E\r\n");
            // Blanks the four registry values to empty strings instead of deleting them.
            Harness.Call(form, "unregistOneVersionLicense", "2024");

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Sybelix\Spirit\2024\General"))
            {
                Assert.Equal(new[] { "", "", "", "" }, new[] { "EID", "AID", "Location", "Customer" }.Select(v => key.GetValue(v)));
            }
            Assert.False(File.Exists(Path.Combine(execPath, "lservrc")));
            Assert.False(File.Exists(Path.Combine(execPath, "licenseReg")));
        }
    }

    [Fact]
    public void RevokeTicket_RefusedByTheLicenceStore_ReturnsFalse()
    {
        // A ticket in the startup folder lets revoke reach the licence store's install, which
        // throws status 1.
        File.WriteAllBytes(Path.Combine(Harness.StartupPath, "permissionTkt"), new byte[] { 1, 2, 3 });
        using (var form = Harness.NewConnectEMS())
        {
            bool revoked = true;
            var dialogs = Harness.Dialogs(() => revoked = form.revoke());

            Assert.False(revoked);
            // revoke shows the exception's message, then its status code, in two boxes.
            Assert.Equal(new[] { "API call fail with message:install refused: no licence store on this machine", "API call fail with error-code:1" }, dialogs);
            Assert.False(File.Exists(Path.Combine(Harness.StartupPath, "revocationTkt")));
        }
    }
}
