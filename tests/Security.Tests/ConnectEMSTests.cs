using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

/// <summary>ConnectEMS's jobs, through its Form1 as its Program creates it.</summary>
public class ConnectEMSTests
{
    const string EID = "0123456789abcdef0123456789abcdef0123";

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
    public void Load_ShowsModeRegisteredVersionAndLockCode()
    {
        Harness.Install("Spirit", "2025", EID, "AID-2025", "LOC-2025");
        using (var form = Harness.NewConnectEMS())
        {
            var dialogs = Harness.Dialogs(() => Harness.Click(form, "Form1_Load"));

            Assert.Equal("On-Premise Mode", Harness.Get<ToolStripStatusLabel>(form, "toolStripStatusLabel1").Text);
            Assert.Equal(EID, Harness.Get<TextBox>(form, "textEID").Text);
            Assert.Equal("AID-2025", Harness.Get<TextBox>(form, "textAID").Text);
            Assert.True(Harness.Get<Button>(form, "btnActivate").Enabled);
            Assert.True(Harness.Get<Button>(form, "btnRevoke").Enabled);
            Assert.Equal(new MachineLockCode().getLockCode(), Harness.Get<TextBox>(form, "textLockCode").Text);
            Assert.Contains(dialogs, d => d.StartsWith("EMSサーバーに接続できません。"));
            Assert.True(Harness.EmsSaw("GET /ems/api/v5/entitlements/eId=" + EID));
        }
    }
}
