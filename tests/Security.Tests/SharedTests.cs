/*
 * xUnit tests for helpers that both tools share: the machine lock code reader, signed byte text
 * conversion, the activation XML builders and permission-ticket revocation. The extern alias lets
 * XMLParam and RevokeByPermissionTicket be taken from the EntitlementCreation assembly.
 */
extern alias EntitlementCreation;
using System;
using System.IO;
using System.Xml;
using Xunit;
using RevokeByPermissionTicket = EntitlementCreation::RevokeByPermissionTicket;
using XMLParam = EntitlementCreation::XMLParam;

/// <summary>The classes both tools share.</summary>
public class SharedTests
{
    public SharedTests()
    {
        // xUnit builds a new instance for each test, so Harness.Fresh runs before every test.
        Harness.Fresh();
    }

    [Fact]
    public void MachineLockCode_ReadsTheSelectorAsHex()
    {
        var lockCode = new MachineLockCode();
        string code = lockCode.getLockCode("1E");

        Assert.NotEqual("", code);
        // The string selector is read as hex, so "1E" and the integer 30 must give the same code.
        Assert.Equal(code, lockCode.getLockCode(30));
        // The parameterless overload must match selector 30.
        Assert.Equal(code, new MachineLockCode().getLockCode());
        Assert.NotEqual(code, lockCode.getLockCode("1F"));
        // An empty selector returns an empty code, but text that is not hex throws a
        // FormatException.
        Assert.Equal("", lockCode.getLockCode(""));
        Assert.Throws<FormatException>(() => lockCode.getLockCode("xyz"));
    }

    [Fact]
    public void SMUtils_SignedByteTextBothWays()
    {
        // Bytes are written as signed values, so 200 becomes 200 - 256 = -56 and 255 becomes -1;
        // the next line reverses this.
        Assert.Equal("-56,0,127,-1", SMUtils.ByteToIntString(new byte[] { 200, 0, 127, 255 }));
        Assert.Equal(new byte[] { 200, 0, 127, 255 }, SMUtils.IntStringToByte("-56,0,127,-1"));
    }

    [Fact]
    public void XMLParam_StandaloneHasClientOnly_NetworkAddsPrimary()
    {
        var standalone = new XmlDocument();
        standalone.LoadXml(XMLParam.getCreateAndCompleteActivationStandaloneXML("ITEM", "PK", "1E", "CODE"));
        var network = new XmlDocument();
        network.LoadXml(XMLParam.getCreateAndCompleteActivationNetworkXML("ITEM", "PK", "1E", "CODE"));

        foreach (XmlDocument doc in new[] { standalone, network })
        {
            Assert.Equal("ITEM", doc.SelectSingleNode("//lineItemIdentifier/lineItemId").InnerText);
            Assert.Equal("PK", doc.SelectSingleNode("//lineItemIdentifier/productKey").InnerText);
            Assert.Equal("1E", doc.SelectSingleNode("//attribute[attributeName='CLIENT_1_CRITERIA']/attributeValue").InnerText);
            Assert.Equal("CODE", doc.SelectSingleNode("//attribute[attributeName='CLIENT_1_INFO']/attributeValue").InnerText);
        }
        // Only the network XML adds PRIMARY_1_INFO, and it holds the same lock code as
        // CLIENT_1_INFO.
        Assert.Null(standalone.SelectSingleNode("//attribute[attributeName='PRIMARY_1_INFO']"));
        Assert.Equal("CODE", network.SelectSingleNode("//attribute[attributeName='PRIMARY_1_INFO']/attributeValue").InnerText);
    }

    [Fact]
    public void RevokeByPermissionTicket_RefusedByTheLicenceManager_ReturnsTheEmptyTicket()
    {
        var revoke = new RevokeByPermissionTicket { Server_Name = "NO-NET" };

        // When the revoke is refused, the result is the single byte 0 and no revocation_tkt file
        // is written.
        Assert.Equal(new byte[] { 0 }, revoke.revoke(new byte[] { 1, 2, 3 }));
        Assert.False(File.Exists(Path.Combine(Harness.StartupPath, "revocation_tkt")));
    }
}
