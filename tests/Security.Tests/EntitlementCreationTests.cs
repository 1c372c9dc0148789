/*
 * Drives EntitlementCreation's Form1, reached through the extern alias, as ConnectEMSTests does.
 * Private handlers are called by reflection, boxes are answered OK, and the EMS log, registry and
 * files are checked. This form logs in on the v4_2 XML service by POSTing the EID as a form field.
 * So its requests are logged with eid= in the body. A refused login while typing or loading shows
 * no box; failures surface only from registration or revocation.
 */
extern alias EntitlementCreation;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

/// <summary>EntitlementCreation's load, registration and revocation, through its Form1 as its Program creates it, then the code behind EMS's refusal.</summary>
public class EntitlementCreationTests
{
    /// <summary>
    /// The length checks rely on this EID having the full 36 characters.
    /// </summary>
    const string EID = "0123456789abcdef0123456789abcdef0123";

    public EntitlementCreationTests()
    {
        Harness.Fresh();
    }

    [Fact]
    public void Load_LogsInPerVersionAndKeepsTheEid()
    {
        Harness.Install("MDrafLT", "2020", EID, "AID-2020", "LOC-2020");
        using (var form = Harness.NewEntitlementCreation())
        {
            // Show raises Load, whose refused login shows no box, so no Dialogs wrapper is needed.
            form.Show();

            Assert.True(form.Visible);
            Assert.Equal("On-Premise Mode", Harness.Get<ToolStripStatusLabel>(form, "toolStripStatusLabel1").Text);
            Assert.Equal(EID, Harness.Get<TextBox>(form, "textEID").Text);
            Assert.Equal("AID-2020", Harness.Get<TextBox>(form, "textAID").Text);
            Assert.True(Harness.Get<Button>(form, "btnActivate").Enabled);
            Assert.True(Harness.Get<Button>(form, "btnRevoke").Enabled);
            // The server logs the form body after the path, which is how the EID is seen.
            Assert.True(Harness.EmsSaw("POST /ems/v4_2/loginByEID.xml eid=" + EID));
        }
    }

    [Fact]
    public void EidEntry_OtherLengthClears_FullLengthIsRefusedQuietly()
    {
        using (var form = Harness.NewEntitlementCreation())
        {
            var textEID = Harness.Get<TextBox>(form, "textEID");
            Harness.Get<TextBox>(form, "textCustomerID").Text = "customer";
            Harness.Get<Button>(form, "btnRevoke").Enabled = true;

            Assert.Empty(Harness.Dialogs(() => textEID.Text = "0123"));
            Assert.Equal("", Harness.Get<TextBox>(form, "textCustomerID").Text);
            Assert.False(Harness.Get<Button>(form, "btnRevoke").Enabled);

            // The full-length EID logs in, is refused and shows nothing, so Activate stays
            // disabled.
            Assert.Empty(Harness.Dialogs(() => textEID.Text = EID));
            Assert.True(Harness.EmsSaw("POST /ems/v4_2/loginByEID.xml eid=" + EID));
            Assert.False(Harness.Get<Button>(form, "btnActivate").Enabled);
        }
    }

    [Fact]
    public void Regist_RefusedLogin_SaysSo()
    {
        using (var form = Harness.NewEntitlementCreation())
        {
            Harness.Get<TextBox>(form, "textEID").Text = EID;

            // Registration logs in again, and the 401 gives the login-failure box before any
            // licence file is written.
            Assert.Equal(new[] { "Entitlement IDでのログインに失敗しました。" }, Harness.Dialogs(() => Harness.Click(form, "btnRegist_Click")));
            Assert.False(File.Exists(Path.Combine(Harness.StartupPath, "lservrc")));
        }
    }

    [Fact]
    public void Revoke_WhileTheCadRuns_IsRefused_ElseTheLoginIs()
    {
        using (var form = Harness.NewEntitlementCreation())
        {
            Harness.WhileRunning("MDrafLt", () =>
                Assert.Equal(new[] { "M-Draf Spirit LT が起動中のため、ライセンス解除ができません。" }, Harness.Dialogs(() => Harness.Click(form, "btnDelete_Click"))));
            // No login request was made while the process ran.
            Assert.False(Harness.EmsSaw("loginByEID"));

            // With the process gone, revocation reaches the EMS login, which is refused with its
            // own box.
            Assert.Equal(new[] { "EMSサーバへのEntitlement IDでのログインに失敗しました。" }, Harness.Dialogs(() => Harness.Click(form, "btnDelete_Click")));
            Assert.True(Harness.EmsSaw("POST /ems/v4_2/loginByEID.xml"));
        }
    }

    [Fact]
    public void Quit_ClosesTheForm()
    {
        var form = Harness.NewEntitlementCreation();
        form.Show();
        Harness.Click(form, "button1_Click");
        Assert.True(form.IsDisposed);
    }

    [Fact]
    public void LicenceFile_CreateLicenseFileThenGetAidfromLicense()
    {
        using (var form = Harness.NewEntitlementCreation())
        {
            Harness.Call(form, "createLicenseFile", new[] { "KEY1", "KEY2", "KEY3" }, 2, "AID-5");

            Assert.Equal(new[] { "KEY1", "KEY2", "#AID=AID-5" }, File.ReadAllLines(Path.Combine(Harness.StartupPath, "lservrc")));
            // AID-5 exists only in lservrc, since Fresh removed any licenseReg.
            Assert.Equal("AID-5", Harness.Call(form, "getAidfromLicense"));
        }
    }

    [Fact]
    public void GetEIDfromlisenceReg_PresentMissingAndEmpty_InBothForms()
    {
        string execPath = Harness.Install("MDrafLT", "2018");
        string licenseREG = Path.Combine(execPath, "licenseREG");
        foreach (Form form in new Form[] { Harness.NewEntitlementCreation(), Harness.NewConnectEMS() })
        using (form)
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Sybelix\MDrafLT\2018\General"))
        {
            File.Delete(licenseREG);
            // The array goes to Invoke whole, so the method's by-reference strings are written
            // back into its first three slots; the fourth is the version's registry key.
            var args = new object[] { "", "", "", key };
            Assert.Equal(false, Harness.Call(form, "getEIDfromlisenceReg", args));

            File.WriteAllText(licenseREG, "EID=\r\nAID=A\r\nLocation=L\r\n");
            // An empty EID= line returns false, though AID and Location are set.
            Assert.Equal(false, Harness.Call(form, "getEIDfromlisenceReg", args));

            File.WriteAllText(licenseREG, "EID=E\r\nAID=A\r\nLocation=L\r\n");
            Assert.Equal(true, Harness.Call(form, "getEIDfromlisenceReg", args));
            Assert.Equal(new object[] { "E", "A", "L" }, new[] { args[0], args[1], args[2] });
        }
    }
}
