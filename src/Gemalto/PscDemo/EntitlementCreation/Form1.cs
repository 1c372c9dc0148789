/*
 * Registers or revokes a machine-bound license against an EMS web service and records the result
 * on the machine. On load, the form scans five version keys in HKLM. Each stored entitlement ID is
 * checked against the server, and the first one whose entitlement is not of LICENSE_TYPE "0" fills
 * the ID boxes; later keys overwrite earlier ones. Registering logs in by entitlement ID, creates
 * and retrieves an activation, and may revoke and re-activate. It then writes lservrc and
 * licenseReg and copies both into each key's ExecPath. Revoking exchanges a permission ticket for
 * a revocation ticket, then blanks the registry values and deletes the files. The handlers share
 * sessionId, LocationNum and the text boxes.
 */
using System;
using System.Windows.Forms;
using Gemalto.PSC.Utils;
using Microsoft.Win32;
using System.IO;
using System.Text;
using System.Xml;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;

namespace Gemalto.PscDemo.EntitlementCreation
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Holds the session ID from the most recent successful login by any handler. It is copied
        /// into EMSConnect.EMSSessionId before each authenticated call.
        /// </summary>
        protected string sessionId = string.Empty;
        /// <summary>
        /// Passed as emsWSVersion on every EMSConnectConfig this form builds.
        /// </summary>
        private string WS_VERSION = "v4_2";

        /// <summary>
        /// Set during the registry scan from the last version key whose entitlement is not type
        /// "0", so the newest qualifying version wins. The value comes either from the Location
        /// registry value or from the licenseREG file. btnRegist_Click uses it as a fallback when
        /// the activation PUT does not answer Created.
        /// </summary>
        private string LocationNum = "";

        /// <summary>
        /// Reset to zero at each scan and raised once for every version key that qualified and
        /// carried a non-empty AID.
        /// </summary>
        int numOfLic;
        /// <summary>
        /// Threshold on the number of license keys in a retrieved activation. With 3 keys, 3 &lt; 5
        /// and registration goes through revoke and re-activate; with 5 or more, the keys are
        /// written to lservrc directly.
        /// </summary>
        int licenseCntNum = 5; //Registed License num

        public Form1()
        {
            // Must run first so that textURL and the other controls exist before the URL override
            // below.
            InitializeComponent();
            // A non-null EMS_URL environment variable replaces the designer's default server URL.
            // When the variable is unset, GetEnvironmentVariable gives null and the default stays.
            textURL.Text = Environment.GetEnvironmentVariable("EMS_URL") ?? textURL.Text;
        }

        /// <summary>
        /// Maps the four listed organization names, compared exactly and case-sensitively, to their
        /// year strings. Every other input, null included, gives "2020".
        /// </summary>
        private string getVersion(string OrgName)
        {
            if (OrgName == "MDrafLT 2016")
                return "2016";
            if (OrgName == "MDrafLT 2017")
                return "2017";
            if (OrgName == "MDrafLT 2018")
                return "2018";
            if (OrgName == "MDrafLT 2019")
                return "2019";

            return "2020";
        }

        /// <summary>
        /// Appends a block to the log box: two newlines, a header with the test name, the message,
        /// then the server code and server message of connect's last response. It must be called
        /// after a Post, Get or Put has filled connect.emsResponse.
        /// </summary>
        private void updateTextMessage(string testname, string message, Gemalto.PSC.Utils.EMSConnect connect)
        {
            textBox1.AppendText(Environment.NewLine);
            textBox1.AppendText(Environment.NewLine);
            textBox1.AppendText("********~~Test: " + testname + "~~********");
            textBox1.AppendText(Environment.NewLine);
            textBox1.AppendText(message);
            textBox1.AppendText(Environment.NewLine);
            textBox1.AppendText("********~~Result: " + connect.emsResponse.serverCode);
            textBox1.AppendText(Environment.NewLine);
            textBox1.AppendText("********~~Info: " + connect.emsResponse.serverMessage);
        }

        /// <summary>
        /// Same header and message as the overload above, but it closes with a line of asterisks
        /// and a trailing newline instead of server results; it is used for local completion
        /// markers.
        /// </summary>
        private void updateTextMessage(string testname, string message)
        {
            textBox1.AppendText(Environment.NewLine);
            textBox1.AppendText(Environment.NewLine);
            textBox1.AppendText("********~~Test: " + testname + "~~********");
            textBox1.AppendText(Environment.NewLine);
            textBox1.AppendText(message);
            textBox1.AppendText(Environment.NewLine);
            textBox1.AppendText("************************************************");
            textBox1.AppendText(Environment.NewLine);
        }

        /// <summary>
        /// Reads the licenseREG file from the key's ExecPath folder in Shift_JIS. It expects the
        /// three lines licenseReg is written with, in the order EID=, AID=, Location=. Each value
        /// is taken by cutting off the prefix length without checking the prefix text, so "EID=abc"
        /// gives "abc". It returns false when the file is absent or the first line carries no ID,
        /// and leaves the ref values as they were in that case.
        /// </summary>
        private bool getEIDfromlisenceReg(ref string eid,ref string aid, ref string location, RegistryKey regkey)
        {
            string licenseRegPath;
            // String concatenation treats a missing ExecPath (null) as empty, which leaves just
            // "\licenseREG".
            licenseRegPath = (string)regkey.GetValue("ExecPath") + "\\licenseREG";
            if (!File.Exists(licenseRegPath))
            {
                return false;
            }

            StreamReader ifs = new StreamReader(licenseRegPath, Encoding.GetEncoding("Shift_JIS"));
            string tmpLineStr = string.Empty;
            //EID
            tmpLineStr = ifs.ReadLine();
            // A first line of four characters or fewer, such as "EID=", holds no ID; the reader is
            // closed before returning false.
            if(tmpLineStr.Length <= ("EID=").Length)
            {
                ifs.Close();
                return false;
            }
            else
            {
                // Skips the first four characters whatever they are and keeps the rest of the
                // line.
                eid = tmpLineStr.Substring(("EID=").Length, (tmpLineStr.Length - ("EID=").Length));
            }
            //AID
            tmpLineStr = ifs.ReadLine();
            // The AID line is read without a length check, and Substring(4, n−4) keeps everything
            // after the fourth character.
            aid = tmpLineStr.Substring(("AID=").Length, (tmpLineStr.Length - ("AID=").Length));

            //Location
            tmpLineStr = ifs.ReadLine();
            // Same cut for the Location line, using the nine-character length of "Location=".
            location = tmpLineStr.Substring(("Location=").Length, (tmpLineStr.Length - ("Location=").Length));

            ifs.Close();
            return true;
        }

        /// <summary>
        /// Scans the five version keys, oldest label first. Each key is handled the same way: a
        /// registry EID is checked against the server; only if that value is missing or empty is
        /// licenseREG tried instead. An entry is taken only when CheckNetworkLicense returns false.
        /// Both buttons start disabled, so a scan that finds nothing leaves them off.
        /// </summary>
        private void chkVersionLicense()
        {
            // Holds the CheckNetworkLicense result for the version being checked. True means the
            // entitlement is type "0" or the form has closed, and that version is skipped.
            bool ret = false;
            numOfLic = 0;
            btnActivate.Enabled = false;
            btnRevoke.Enabled = false;

            string getloc;
            string getAid;
            string getEid;

            RegistryKey registKey;

            //2016のチェック
            #region 2016
            getloc = "";
            getAid = "";
            getEid = "";
            // OpenSubKey opens the key read-only and returns null when the key does not exist,
            // which skips this version.
            registKey = Registry.LocalMachine.OpenSubKey("Software\\Sybelix\\MDrafLT\\2016\\General");
            if (registKey != null)
            {
                getEid = (string)registKey.GetValue("EID");

                if(getEid != null && getEid.Length > 0)
                {
                    // One login and entitlement fetch per version key that has an EID, so up to
                    // five server round trips happen during load.
                    ret = CheckNetworkLicense(getEid);
                    if (!ret)
                    {
                        // Assigning Text raises textEID_TextChanged. For a 36-character ID, that
                        // handler logs in once more, refreshes the customer ID and enables
                        // Activate.
                        textEID.Text = getEid;
                        getAid = (string)registKey.GetValue("AID");
                        if (getAid != null && getAid.Length > 0)
                        {
                            // An empty AID does not clear the box, so an AID set by an earlier
                            // version stays while the EID comes from a later one.
                            textAID.Text = getAid;
                        }
                        // A missing Location value casts to null; btnRegist_Click checks for null
                        // before using LocationNum.
                        LocationNum = (string)registKey.GetValue("Location");
                        if (getAid != null && getAid.Length > 0) { numOfLic++; }
                    }
                }
                else if(getEIDfromlisenceReg(ref getEid, ref getAid, ref getloc, registKey))
                {
                    // The licenseREG fallback supplies EID, AID and location together from the
                    // file in ExecPath. The check against the server is the same as for the
                    // registry path.
                    ret = CheckNetworkLicense(getEid);
                    if (!ret)
                    {
                        textEID.Text = getEid;
                        if (getAid != null && getAid.Length > 0)
                        {
                            textAID.Text = getAid;
                        }
                        LocationNum = getloc;
                        if (getAid != null && getAid.Length > 0) { numOfLic++; }
                    }
                }
                // The key is closed in both branches before the next version's key is opened.
                registKey.Close();
            }
            #endregion
            //2017のチェック
            #region 2017
            getloc = "";
            getAid = "";
            getEid = "";
            registKey = Registry.LocalMachine.OpenSubKey("Software\\Sybelix\\MDrafLT\\2017\\General");
            if (registKey != null)
            {
                getEid = (string)registKey.GetValue("EID");

                if (getEid != null && getEid.Length > 0)
                {
                    // Same steps as the first block. A qualifying entry here overwrites the EID,
                    // AID and LocationNum set by older versions.
                    ret = CheckNetworkLicense(getEid);
                    if (!ret)
                    {
                        textEID.Text = getEid;
                        getAid = (string)registKey.GetValue("AID");
                        if (getAid != null && getAid.Length > 0)
                        {
                            textAID.Text = getAid;
                        }
                        LocationNum = (string)registKey.GetValue("Location");
                        if (getAid != null && getAid.Length > 0) { numOfLic++; }
                    }
                }
                else if (getEIDfromlisenceReg(ref getEid, ref getAid, ref getloc, registKey))
                {
                    ret = CheckNetworkLicense(getEid);
                    if (!ret)
                    {
                        textEID.Text = getEid;
                        if (getAid != null && getAid.Length > 0)
                        {
                            textAID.Text = getAid;
                        }
                        LocationNum = getloc;
                        if (getAid != null && getAid.Length > 0) { numOfLic++; }
                    }
                }
                registKey.Close();
            }
            #endregion
            //2018のチェック
            #region 2018
            getloc = "";
            getAid = "";
            getEid = "";
            registKey = Registry.LocalMachine.OpenSubKey("Software\\Sybelix\\MDrafLT\\2018\\General");
            if (registKey != null)
            {
                getEid = (string)registKey.GetValue("EID");

                if (getEid != null && getEid.Length > 0)
                {
                    // Same steps again; the result here replaces anything taken from the two older
                    // keys.
                    ret = CheckNetworkLicense(getEid);
                    if (!ret)
                    {
                        textEID.Text = getEid;
                        getAid = (string)registKey.GetValue("AID");
                        if (getAid != null && getAid.Length > 0)
                        {
                            textAID.Text = getAid;
                        }
                        LocationNum = (string)registKey.GetValue("Location");
                        if (getAid != null && getAid.Length > 0) { numOfLic++; }
                    }
                }
                else if (getEIDfromlisenceReg(ref getEid, ref getAid, ref getloc, registKey))
                {
                    ret = CheckNetworkLicense(getEid);
                    if (!ret)
                    {
                        textEID.Text = getEid;
                        if (getAid != null && getAid.Length > 0)
                        {
                            textAID.Text = getAid;
                        }
                        LocationNum = getloc;
                        if (getAid != null && getAid.Length > 0) { numOfLic++; }
                    }
                }
                registKey.Close();
            }
            #endregion
            //2019のチェック
            #region 2019
            getloc = "";
            getAid = "";
            getEid = "";
            registKey = Registry.LocalMachine.OpenSubKey("Software\\Sybelix\\MDrafLT\\2019\\General");
            if (registKey != null)
            {
                getEid = (string)registKey.GetValue("EID");

                if (getEid != null && getEid.Length > 0)
                {
                    // Same steps; only a qualifying entry in the last key can override this one.
                    ret = CheckNetworkLicense(getEid);
                    if (!ret)
                    {
                        textEID.Text = getEid;
                        getAid = (string)registKey.GetValue("AID");
                        if (getAid != null && getAid.Length > 0)
                        {
                            textAID.Text = getAid;
                        }
                        LocationNum = (string)registKey.GetValue("Location");
                        if (getAid != null && getAid.Length > 0) { numOfLic++; }
                    }
                }
                else if (getEIDfromlisenceReg(ref getEid, ref getAid, ref getloc, registKey))
                {
                    ret = CheckNetworkLicense(getEid);
                    if (!ret)
                    {
                        textEID.Text = getEid;
                        if (getAid != null && getAid.Length > 0)
                        {
                            textAID.Text = getAid;
                        }
                        LocationNum = getloc;
                        if (getAid != null && getAid.Length > 0) { numOfLic++; }
                    }
                }
                registKey.Close();
            }
            #endregion
            //2020のチェック
            #region 2020
            getloc = "";
            getAid = "";
            getEid = "";
            registKey = Registry.LocalMachine.OpenSubKey("Software\\Sybelix\\MDrafLT\\2020\\General");
            if (registKey != null)
            {
                getEid = (string)registKey.GetValue("EID");

                if (getEid != null && getEid.Length > 0)
                {
                    // Last key scanned, so a qualifying entry here always ends up in the boxes and
                    // LocationNum.
                    ret = CheckNetworkLicense(getEid);
                    if (!ret)
                    {
                        textEID.Text = getEid;
                        getAid = (string)registKey.GetValue("AID");
                        if (getAid != null && getAid.Length > 0)
                        {
                            textAID.Text = getAid;
                        }
                        LocationNum = (string)registKey.GetValue("Location");
                        if (getAid != null && getAid.Length > 0) { numOfLic++; }
                    }
                }
                else if (getEIDfromlisenceReg(ref getEid, ref getAid, ref getloc, registKey))
                {
                    ret = CheckNetworkLicense(getEid);
                    if (!ret)
                    {
                        textEID.Text = getEid;
                        if (getAid != null && getAid.Length > 0)
                        {
                            textAID.Text = getAid;
                        }
                        LocationNum = getloc;
                        if (getAid != null && getAid.Length > 0) { numOfLic++; }
                    }
                }
                registKey.Close();
            }
            #endregion
            // Activate is enabled when any version filled the EID box.
            if (textEID.Text.Length > 0) { btnActivate.Enabled = true; }
            // Revoke is enabled only when an AID was found; an EID alone is not enough.
            if (textAID.Text.Length > 0) { btnRevoke.Enabled = true; }
        }


        /// <summary>
        /// 動作モードを設定する
        /// </summary>
        /// <returns>1: オフライン動作</returns>
        private int CheckStatus()
        {
            // The mode is fixed at 1 with no condition, and only the status label text is set; the
            // designer keeps that label hidden.
            int status = 0;
            {
                // オフライン動作
                status = 1;
                toolStripStatusLabel1.Text = "On-Premise Mode";
            }

            return status;
        }

        /// <summary>
        /// Returns true when the entitlement's first LICENSE_TYPE attribute is "0". A failed login, a
        /// failed fetch or a missing attribute all give false. As side effects it replaces sessionId
        /// and the customer ID box. On a connection exception it shows an error, closes the form and
        /// gives true, as it does without a call once the form is closed, so the scan fills no box
        /// and connects no more.
        /// </summary>
        private bool CheckNetworkLicense(string eid)
        {
            if (IsDisposed) { return true; }
            string entId = "";

            // Every call builds its configuration from the hidden URL and port boxes. The port
            // defaults to 443 in the designer.
            EMSConnectConfig emsConConf = new EMSConnectConfig();
            emsConConf.emsURL = textURL.Text;
            emsConConf.emsPort = textPort.Text;
            emsConConf.emsWSVersion = WS_VERSION;

            EMSConnect connect = new EMSConnect();

            Dictionary<string, string> loginParams = new Dictionary<string, string>();
            loginParams.Add("eid", eid);

            try
            {
                // Only this Post is inside the try block. Exceptions from the later Get or from
                // XML parsing reach the caller.
                connect.Post(emsConConf, "", "/loginByEID.xml", loginParams);
            }
            catch (Exception)
            {
                MessageBox.Show("EMSサーバーに接続できません。ネットワーク環境をご確認ください。" + "\n" + "本プログラムを終了します。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
                return true;
            }

            // Formats the parameters for the log, for example a single entry becomes "eid =
            // value".
            string loginParamStr = string.Join(" & ", loginParams.Select(m => m.Key + " = " + m.Value));
            updateTextMessage("Login", "Params: " + loginParamStr, connect);

            XmlDocument retDoc = new XmlDocument();
            // The login reply is XML whose EMSResponse/stat must read "ok" before sessionId and
            // entId are read.
            retDoc.LoadXml(connect.emsResponse.serverMessage);
            if (retDoc.SelectNodes("EMSResponse/stat")[0].InnerText != "ok")
            {
                return false;
            }

            sessionId = retDoc.SelectNodes("EMSResponse/sessionId")[0].InnerText;
            entId = retDoc.SelectNodes("EMSResponse/entId")[0].InnerText;

            // The entitlement GET is authenticated by the session ID just received; the
            // entitlement ID from the login builds the resource path.
            connect.EMSSessionId = this.sessionId;
            Dictionary<string, string> getParams = new Dictionary<string, string>();
            connect.Get(emsConConf, "", "/ws/entitlement/" + entId + ".ws", getParams);
            updateTextMessage("Get Entitlement", "EntId: " + entId, connect);
            if (connect.emsResponse.serverCode != "OK")
            {
                return false;
            }

            retDoc.LoadXml(connect.emsResponse.serverMessage);
            var eid_PkId = retDoc.SelectNodes("entitlement/productKey/pkId")[0].InnerText;
            var eid_itemId = retDoc.SelectNodes("entitlement/productKey/Item/ItemId")[0].InnerText;
            var eid_availQty = retDoc.SelectNodes("entitlement/productKey/Item/availableQuantity")[0].InnerText;
            textCustomerID.Text = retDoc.SelectNodes("entitlement/customerIdentifier/custIdentifier")[0].InnerText;

            XmlNodeList licenseModelAttribs = retDoc.SelectNodes("entitlement/productKey/Item/product/feature/licenseModel/attribute");
            string LicenseMode = "";

            // Only the first attribute whose Name is LICENSE_TYPE is read. With none, LicenseMode
            // stays "" and the method gives false.
            foreach (XmlNode item in licenseModelAttribs)
            {
                if (item.SelectSingleNode("Name").InnerText == "LICENSE_TYPE")
                {
                    LicenseMode = item.SelectSingleNode("value").InnerText;
                    break;
                }
            }

            if (LicenseMode == "0")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Order matters here: the scan must finish before focus is chosen, because the scan is
        /// what fills textEID.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            CheckStatus();
            chkVersionLicense();
            // With no stored ID, focus goes to the ID box for typing; otherwise it goes to
            // Activate, so pressing Enter starts registration.
            if (textEID.Text.Length == 0)
            {
                textEID.Select();
            }
            else
            {
                btnActivate.Select();
            }

        }

        /// <summary>
        /// Overwrites lservrc in the program's startup folder, encoded as Shift_JIS. It writes the
        /// first licenseCnt entries of the array one per line, then a final line "#AID=" plus the
        /// AID. licenseCnt must not exceed the array length.
        /// </summary>
        private void createLicenseFile(string[] licensestring,int licenseCnt,string aid)
        {
            Encoding sjisEnc = Encoding.GetEncoding("Shift_JIS");
            string lservrcPath = Application.StartupPath + "\\lservrc";
            StreamWriter ofs = new StreamWriter(lservrcPath, false, sjisEnc);

            for (int i = 0; i < licenseCnt; i++)
            {
                ofs.WriteLine(licensestring[i]);
            }
            ofs.Write("#AID=");
            ofs.WriteLine(aid);
            ofs.Close();
        }

        /// <summary>
        /// Reads lservrc from the startup folder and returns the text after "AID=" on the first
        /// line containing it. For "#AID=123", pos is 1, getPos is 5 and the result is "123". With
        /// no such line it returns "". A missing file makes the StreamReader constructor throw
        /// FileNotFoundException.
        /// </summary>
        private string getAidfromLicense()
        {
            string retStr="";
            string lineStr;
            string lservrcPath = Application.StartupPath + "\\lservrc";
            StreamReader ifs = new StreamReader(lservrcPath);

            while((lineStr=ifs.ReadLine()) != null)
            {
                int pos = lineStr.IndexOf("AID=");
                if (pos >= 0)
                {
                    int getPos = pos + 4;
                    retStr = lineStr.Substring(getPos);
                    break;
                }
            }

            ifs.Close();
            return retStr;
        }

        /// <summary>
        /// Registration sequence, each step needing the one before: login, entitlement fetch,
        /// activation PUT, activation GET. When fewer than licenseCntNum keys come back, it adds
        /// revocation and a second activation. It then writes files and registry values. Any failed
        /// step shows an error and returns with the form still open, except a connection failure at
        /// login, which closes the form.
        /// </summary>
        private void btnRegist_Click(object sender, EventArgs e)
        {
            // The entitlement ID is taken from the box as typed or as filled by the scan.
            string eid = textEID.Text;
            string entId = "";



            EMSConnectConfig emsConConf = new EMSConnectConfig();
            emsConConf.emsURL = textURL.Text;
            emsConConf.emsPort = textPort.Text;
            emsConConf.emsWSVersion = WS_VERSION;

            EMSConnect connect = new EMSConnect();

            Dictionary<string, string> loginParams = new Dictionary<string, string>();
            loginParams.Add("eid", eid);

            try
            {
                connect.Post(emsConConf, "", "/loginByEID.xml", loginParams);
            }
            catch (Exception)
            {
                MessageBox.Show("EMSサーバーに接続できません。ネットワーク環境をご確認ください。" + "\n" + "本プログラムを終了します。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
                return;
            }

            string loginParamStr = string.Join(" & ", loginParams.Select(m => m.Key + " = " + m.Value));
            updateTextMessage("Login", "Params: " + loginParamStr, connect);

            XmlDocument retDoc = new XmlDocument();
            retDoc.LoadXml(connect.emsResponse.serverMessage);
            // A stat other than "ok" ends the handler after an error message; nothing local has
            // changed at this point.
            if (retDoc.SelectNodes("EMSResponse/stat")[0].InnerText != "ok")
            {
                MessageBox.Show("Entitlement IDでのログインに失敗しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            sessionId = retDoc.SelectNodes("EMSResponse/sessionId")[0].InnerText;
            entId = retDoc.SelectNodes("EMSResponse/entId")[0].InnerText;

            connect.EMSSessionId = this.sessionId;
            Dictionary<string, string> getParams = new Dictionary<string, string>();
            connect.Get(emsConConf, "", "/ws/entitlement/" + entId + ".ws", getParams);
            updateTextMessage("Get Entitlement", "EntId: " + entId, connect);
            if (connect.emsResponse.serverCode != "OK")
            {
                MessageBox.Show("Entitlement IDの登録情報の取得に失敗しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            retDoc.LoadXml(connect.emsResponse.serverMessage);
            // The product key ID and item ID feed the activation request bodies built below.
            var eid_PkId = retDoc.SelectNodes("entitlement/productKey/pkId")[0].InnerText;
            var eid_itemId = retDoc.SelectNodes("entitlement/productKey/Item/ItemId")[0].InnerText;
            var eid_availQty = retDoc.SelectNodes("entitlement/productKey/Item/availableQuantity")[0].InnerText;
            // Stays empty when no CLIENT_1_CRITERIA attribute exists, and is passed on as it
            // stands.
            String fingerprint = "";
            textCustomerID.Text = retDoc.SelectNodes("entitlement/customerIdentifier/custIdentifier")[0].InnerText;

            XmlNodeList licenseModelAttribs = retDoc.SelectNodes("entitlement/productKey/Item/product/feature/licenseModel/attribute");
            string LicenseMode="";

            // The first LICENSE_TYPE attribute decides the mode. With none, LicenseMode stays ""
            // and the flow continues as standalone.
            foreach (XmlNode item in licenseModelAttribs)
            {
                if(item.SelectSingleNode("Name").InnerText == "LICENSE_TYPE")
                {
                    LicenseMode = item.SelectSingleNode("value").InnerText;
                    break;
                }
            }

            if (LicenseMode == "0")
            {
                //Networkライセンスの登録なので終了
                Close();
                return;
            }


            // The activation attributes hold the fingerprint under CLIENT_1_CRITERIA; the loop
            // keeps the first match.
            XmlNodeList attribNodes = retDoc.SelectNodes("entitlement/productKey/Item/activationAttributes/attributeGroup/attribute");

            //CLIENT_1_CRITERIAに登録されているUIDを引き出す
            foreach (XmlNode item in attribNodes)
            {
                if (item.SelectSingleNode("attributeName").InnerText == "CLIENT_1_CRITERIA")
                {
                    fingerprint = item.SelectSingleNode("attributeValue").InnerText;
                    break;
                }
            }


            MachineLockCode machinelock = new MachineLockCode();
            //Lock codeの取得
            string lockcode = "";
            // The lock code is computed locally by MachineLockCode from the fingerprint and sent
            // with the activation request.
            lockcode = machinelock.getLockCode(fingerprint);

            //activation登録処理
            string createparam = "";
            if (LicenseMode == "0")
            {
                // XMLParam builds the request body from item ID, product key ID, fingerprint and
                // lock code.
                createparam = XMLParam.getCreateAndCompleteActivationNetworkXML(eid_itemId, eid_PkId, fingerprint, lockcode);
            }
            else
            {
                createparam = XMLParam.getCreateAndCompleteActivationStandaloneXML(eid_itemId, eid_PkId, fingerprint, lockcode);
            }

            // getParams is still empty here, so the PUT carries only the XML body.
            connect.Put(emsConConf, createparam, "/ws/activation.ws", getParams);
            updateTextMessage("CreateAndCompleteActivation", "pkId: " + eid_PkId, connect);
            string activation_location;

            // Anything but Created falls back to the location saved by an earlier registration
            // (LocationNum from the scan), so that existing activation is retrieved instead. With
            // none saved, the user sees an error and the handler stops.
            if (connect.emsResponse.serverCode != "Created")
            {
                if(LocationNum != null && LocationNum.Length > 0)
                {
                    activation_location = LocationNum;
                }
                else
                {
                    MessageBox.Show("登録IDの作成に失敗しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            else
            {
                // A Created reply carries the new activation's location, which becomes the
                // resource path for the GET below.
                activation_location = connect.emsResponse.successLocation;
            }

            // Retrieves the full activation, which holds the license keys and the AID.
            connect.Get(emsConConf, "", "/ws/activation/" + activation_location + ".ws", getParams);
            updateTextMessage("Retrieve Activation", "location: " + activation_location, connect);

            if (connect.emsResponse.serverCode != "OK")
            {
                MessageBox.Show("ライセンスの登録に失敗しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }


            retDoc.LoadXml(connect.emsResponse.serverMessage);
            // Counts every licenseKey node and takes the AID from the first lineItem. Both feed
            // the threshold check and the files written at the end.
            int licenseCnt = retDoc.SelectNodes("groupActivation/licenseKeyInfo/licenseKey").Count;
            String aid = retDoc.SelectNodes("groupActivation/userInput/lineItem/aid")[0].InnerText;
            // With licenseCntNum at 5, for example 2 keys lead to revocation and re-activation,
            // while 5 keys skip straight to writing files.
            if (licenseCnt < licenseCntNum)
            {
                getParams.Clear();
                getParams.Add("aid", aid);
                // Requests revocation of the activation by its AID. The reply must have HTTP OK
                // and stat "ok" before the permission ticket and rid are read.
                connect.Post(emsConConf, "", "/createRevocationRequest.xml", getParams);
                updateTextMessage("createRevocationRequest", "aid: " + aid, connect);

                if (connect.emsResponse.serverCode != "OK")
                {
                    MessageBox.Show("AIDのリクエスト処理に失敗しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                retDoc.LoadXml(connect.emsResponse.serverMessage);
                if (retDoc.SelectNodes("EMSResponse/stat")[0].InnerText != "ok")
                {
                    MessageBox.Show("permissionTicetの取得に失敗しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                string permissionTicket = retDoc.SelectNodes("EMSResponse/permissionTicket")[0].InnerText;
                string rid = retDoc.SelectNodes("EMSResponse/rid")[0].InnerText;

                // Drops the first and last character of the ticket text, so a text of length n
                // leaves n−2 characters. SMUtils.IntStringToByte then turns the rest into bytes.
                string PTkt = permissionTicket.Substring(1, permissionTicket.Length - 2);
                byte[] tkt = SMUtils.IntStringToByte(PTkt);

                // Written to a path relative to the current working directory, not the startup
                // folder.
                File.WriteAllBytes("permissionTkt", tkt);

                // Server_Name is "localhost" for mode "0" and "NO-NET" otherwise; revoke turns the
                // permission ticket into revocation data.
                RevokeByPermissionTicket rbpt = new RevokeByPermissionTicket();
                if (LicenseMode == "0") //Network License
                {
                    rbpt.Server_Name = "localhost";
                }
                else //Standalone License
                {
                    rbpt.Server_Name = "NO-NET";
                }

                byte[] revokeData = rbpt.revoke(tkt);
                // The revocation bytes go back to text with SMUtils.ByteToIntString. That text is
                // both saved to revocationTkt and uploaded.
                string revokeString = SMUtils.ByteToIntString(revokeData);

                File.WriteAllText("revocationTkt", revokeString);

                //uploadRevocationOutput処理
                getParams.Clear();
                // The upload needs both the revocation text and the rid returned by the revocation
                // request.
                getParams.Add("revokeTicket", revokeString);
                getParams.Add("rid", rid);
                connect.Post(emsConConf, "", "/uploadRevocationOutput.xml", getParams);
                updateTextMessage("uploadRevocationOutput", "rid: " + rid, connect);
                if (connect.emsResponse.serverCode != "OK")
                {
                    MessageBox.Show("revocationTicetの登録に失敗しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                retDoc.LoadXml(connect.emsResponse.serverMessage);
                if (retDoc.SelectNodes("EMSResponse/stat")[0].InnerText != "ok")
                {
                    //すでにDBにRIDがある場合にはこのエラーが返ってくる。
                    MessageBox.Show("ライセンスの解除に失敗しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }


                // Logs the end of revocation; re-activation follows with the same request body as
                // the first PUT.
                updateTextMessage("Remove Fingerprint", "Complete Revocation!");

                //再アクティベーションする
                if (LicenseMode == "0") //Network
                {
                    createparam = XMLParam.getCreateAndCompleteActivationNetworkXML(eid_itemId, eid_PkId, fingerprint, lockcode);
                }
                else
                {
                    createparam = XMLParam.getCreateAndCompleteActivationStandaloneXML(eid_itemId, eid_PkId, fingerprint, lockcode);
                }

                // getParams still holds revokeTicket and rid from the upload and goes with this
                // PUT.
                connect.Put(emsConConf, createparam, "/ws/activation.ws", getParams);
                updateTextMessage("CreateAndCompleteActivation", "pkId: " + eid_PkId, connect);
                // LocationNum is cleared, so unlike the first PUT there is no fallback here:
                // anything but Created ends the handler.
                LocationNum = "";

                if (connect.emsResponse.serverCode != "Created")
                {
                    MessageBox.Show("登録IDの作成に失敗しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                activation_location = connect.emsResponse.successLocation;

                connect.Get(emsConConf, "", "/ws/activation/" + activation_location + ".ws", getParams);
                updateTextMessage("Retrieve Activation", "location: " + activation_location, connect);

                if (connect.emsResponse.serverCode != "OK")
                {
                    MessageBox.Show("ライセンスの登録に失敗しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                retDoc.LoadXml(connect.emsResponse.serverMessage);
                // The count and AID are replaced by the new activation's values. There is no
                // second threshold check, so these are written even if still below licenseCntNum.
                licenseCnt = retDoc.SelectNodes("groupActivation/licenseKeyInfo/licenseKey").Count;
                aid = retDoc.SelectNodes("groupActivation/userInput/lineItem/aid")[0].InnerText;
            }

            // retDoc now holds the latest retrieved activation, from either the first GET or the
            // re-activation GET. The array gets exactly one slot per licenseKey node.
            string[] licensestring  = new string[licenseCnt];

            int i;
            for (i =0; i<licenseCnt; i++)
            {
                licensestring[i] = retDoc.SelectNodes("groupActivation/licenseKeyInfo/licenseKey")[i].InnerText;
            }

            //ライセンスキーファイルの作成
            createLicenseFile(licensestring,licenseCnt,aid);
            // licenseReg is written next to lservrc with the three lines in the order
            // getEIDfromlisenceReg reads them: EID=, AID=, Location=.
            Encoding sjisEnc = Encoding.GetEncoding("Shift_JIS");
            string registFile = Application.StartupPath + "\\licenseReg";
            StreamWriter registFileRW = new StreamWriter(registFile, false, sjisEnc);
            registFileRW.Write("EID=");
            registFileRW.WriteLine(textEID.Text);
            registFileRW.Write("AID=");
            registFileRW.WriteLine(aid);
            registFileRW.Write("Location=");
            registFileRW.WriteLine(activation_location);
            registFileRW.Close();

            RegistryKey registKey;
            // Each version key is opened writable; keys that do not exist are skipped, and any
            // number of them may be updated.
            registKey = Registry.LocalMachine.OpenSubKey("Software\\Sybelix\\MDrafLT\\2016\\General", true);
            string getkeyStr;
            string getExecPath;
            string filePath1;
            string filePath2;

            if (registKey != null)
            {
                // Storing the values lets the next scan find this EID in the registry without
                // falling back to licenseREG.
                registKey.SetValue("EID", textEID.Text, RegistryValueKind.String);
                registKey.SetValue("AID", aid, RegistryValueKind.String);
                registKey.SetValue("Location", activation_location, RegistryValueKind.String);
                getkeyStr = "ExecPath";
                // ExecPath is read before Close, because the key handle is no longer usable after
                // it.
                getExecPath = (string)registKey.GetValue(getkeyStr);
                
                registKey.Close();

                filePath1 = Application.StartupPath + "\\lservrc";
                filePath2 = getExecPath + "\\lservrc";
                // Copies only when the target differs from the source ignoring case. For example,
                // a startup folder of C:\App and an ExecPath of c:\app compare equal, and
                // File.Copy onto the same file is avoided.
                if (filePath1.ToUpper() != filePath2.ToUpper())
                {
                    // The overwrite flag replaces an lservrc already in ExecPath.
                    File.Copy(filePath1, filePath2, true);

                }

                filePath1 = Application.StartupPath + "\\licenseREG";
                filePath2 = getExecPath + "\\licenseREG";
                if (filePath1.ToUpper() != filePath2.ToUpper())
                {
                    File.Copy(filePath1, filePath2, true);
                }


            }
            // Same registry update and file copies as the block above, for the next version key.
            registKey = Registry.LocalMachine.OpenSubKey("Software\\Sybelix\\MDrafLT\\2017\\General", true);
            if (registKey != null)
            {
                registKey.SetValue("EID", textEID.Text, RegistryValueKind.String);
                registKey.SetValue("AID", aid, RegistryValueKind.String);
                registKey.SetValue("Location", activation_location, RegistryValueKind.String);
                getkeyStr = "ExecPath";
                getExecPath = (string)registKey.GetValue(getkeyStr);
                registKey.Close();

                filePath1 = Application.StartupPath + "\\lservrc";
                filePath2 = getExecPath + "\\lservrc";
                if (filePath1.ToUpper() != filePath2.ToUpper())
                {
                    File.Copy(filePath1, filePath2, true);
                }

                filePath1 = Application.StartupPath + "\\licenseREG";
                filePath2 = getExecPath + "\\licenseREG";
                if (filePath1.ToUpper() != filePath2.ToUpper())
                {
                    File.Copy(filePath1, filePath2, true);
                }
            }
            // Same update and copies for this version key.
            registKey = Registry.LocalMachine.OpenSubKey("Software\\Sybelix\\MDrafLT\\2018\\General", true);
            if (registKey != null)
            {
                registKey.SetValue("EID", textEID.Text, RegistryValueKind.String);
                registKey.SetValue("AID", aid, RegistryValueKind.String);
                registKey.SetValue("Location", activation_location, RegistryValueKind.String);
                getkeyStr = "ExecPath";
                getExecPath = (string)registKey.GetValue(getkeyStr);
                registKey.Close();

                filePath1 = Application.StartupPath + "\\lservrc";
                filePath2 = getExecPath + "\\lservrc";
                if (filePath1.ToUpper() != filePath2.ToUpper())
                {
                    File.Copy(filePath1, filePath2, true);
                }

                filePath1 = Application.StartupPath + "\\licenseREG";
                filePath2 = getExecPath + "\\licenseREG";
                if (filePath1.ToUpper() != filePath2.ToUpper())
                {
                    File.Copy(filePath1, filePath2, true);
                }
            }
            // Same update and copies for this version key.
            registKey = Registry.LocalMachine.OpenSubKey("Software\\Sybelix\\MDrafLT\\2019\\General", true);
            if (registKey != null)
            {
                registKey.SetValue("EID", textEID.Text, RegistryValueKind.String);
                registKey.SetValue("AID", aid, RegistryValueKind.String);
                registKey.SetValue("Location", activation_location, RegistryValueKind.String);
                getkeyStr = "ExecPath";
                getExecPath = (string)registKey.GetValue(getkeyStr);
                registKey.Close();

                filePath1 = Application.StartupPath + "\\lservrc";
                filePath2 = getExecPath + "\\lservrc";
                if (filePath1.ToUpper() != filePath2.ToUpper())
                {
                    File.Copy(filePath1, filePath2, true);
                }

                filePath1 = Application.StartupPath + "\\licenseREG";
                filePath2 = getExecPath + "\\licenseREG";
                if (filePath1.ToUpper() != filePath2.ToUpper())
                {
                    File.Copy(filePath1, filePath2, true);
                }
            }
            // Same update and copies for the last version key.
            registKey = Registry.LocalMachine.OpenSubKey("Software\\Sybelix\\MDrafLT\\2020\\General", true);
            if (registKey != null)
            {
                registKey.SetValue("EID", textEID.Text, RegistryValueKind.String);
                registKey.SetValue("AID", aid, RegistryValueKind.String);
                registKey.SetValue("Location", activation_location, RegistryValueKind.String);
                getkeyStr = "ExecPath";
                getExecPath = (string)registKey.GetValue(getkeyStr);
                registKey.Close();

                filePath1 = Application.StartupPath + "\\lservrc";
                filePath2 = getExecPath + "\\lservrc";
                if (filePath1.ToUpper() != filePath2.ToUpper())
                {
                    File.Copy(filePath1, filePath2, true);
                }

                filePath1 = Application.StartupPath + "\\licenseREG";
                filePath2 = getExecPath + "\\licenseREG";
                if (filePath1.ToUpper() != filePath2.ToUpper())
                {
                    File.Copy(filePath1, filePath2, true);
                }
            }
            updateTextMessage("Regist Fingerprint", "Complete Activation!");

            // Reached only after every step succeeded; the form closes once the user dismisses the
            // message.
            MessageBox.Show("スタンドアロンライセンスの登録を終了しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Information);
            Close();
            return;
        }

        /// <summary>
        /// Revocation sequence: it refuses to start while either of two processes runs. Then:
        /// login, entitlement fetch for the mode, revocation request by the AID in lservrc, local
        /// revoke, upload of the result. It finishes by blanking the registry values and deleting
        /// the license files from each ExecPath.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            Process[] ps1 = System.Diagnostics.Process.GetProcessesByName("MDrafLt64");
            Process[] ps2 = System.Diagnostics.Process.GetProcessesByName("MDrafLt");
            // Any running instance under either process name blocks revocation; the name is
            // matched without the .exe suffix.
            if (ps1.Length > 0 || ps2.Length > 0)
            {
                MessageBox.Show("M-Draf Spirit LT が起動中のため、ライセンス解除ができません。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            string eid = textEID.Text;
            string entId = "";

            EMSConnectConfig emsConConf = new EMSConnectConfig();
            emsConConf.emsURL = textURL.Text;
            emsConConf.emsPort = textPort.Text;
            emsConConf.emsWSVersion = WS_VERSION;

            EMSConnect connect = new EMSConnect();

            Dictionary<string, string> loginParams = new Dictionary<string, string>();
            loginParams.Add("eid", eid);

            try
            {
                connect.Post(emsConConf, "", "/loginByEID.xml", loginParams);
            }
            catch (Exception)
            {
                MessageBox.Show("EMSサーバーに接続できません。ネットワーク環境をご確認ください。" + "\n" + "本プログラムを終了します。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
                return;
            }

            string loginParamStr = string.Join(" & ", loginParams.Select(m => m.Key + " = " + m.Value));
            updateTextMessage("Login", "Params: " + loginParamStr, connect);

            XmlDocument retDoc = new XmlDocument();
            retDoc.LoadXml(connect.emsResponse.serverMessage);
            // A failed login stops here, before lservrc is read.
            if (retDoc.SelectNodes("EMSResponse/stat")[0].InnerText != "ok")
            {
                MessageBox.Show("EMSサーバへのEntitlement IDでのログインに失敗しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            sessionId = retDoc.SelectNodes("EMSResponse/sessionId")[0].InnerText;
            entId = retDoc.SelectNodes("EMSResponse/entId")[0].InnerText;

            connect.EMSSessionId = this.sessionId;
            Dictionary<string, string> getParams = new Dictionary<string, string>();
            connect.Get(emsConConf, "", "/ws/entitlement/" + entId + ".ws", getParams);
            updateTextMessage("Get Entitlement", "EntId: " + entId, connect);
            if (connect.emsResponse.serverCode != "OK")
            {
                MessageBox.Show("EMSサーバからの登録情報の取得に失敗しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            retDoc.LoadXml(connect.emsResponse.serverMessage);
            var eid_PkId = retDoc.SelectNodes("entitlement/productKey/pkId")[0].InnerText;
            var eid_itemId = retDoc.SelectNodes("entitlement/productKey/Item/ItemId")[0].InnerText;
            var eid_availQty = retDoc.SelectNodes("entitlement/productKey/Item/availableQuantity")[0].InnerText;
            textCustomerID.Text = retDoc.SelectNodes("entitlement/customerIdentifier/custIdentifier")[0].InnerText;

            XmlNodeList licenseModelAttribs = retDoc.SelectNodes("entitlement/productKey/Item/product/feature/licenseModel/attribute");
            // The default here is "1", so an entitlement without LICENSE_TYPE revokes with
            // Server_Name "NO-NET".
            string LicenseMode = "1";

            foreach (XmlNode item in licenseModelAttribs)
            {
                if (item.SelectSingleNode("Name").InnerText == "LICENSE_TYPE")
                {
                    LicenseMode = item.SelectSingleNode("value").InnerText;
                    break;
                }
            }

            // The AID comes from lservrc in the startup folder, not from the AID box or the
            // registry.
            string aid = getAidfromLicense();

            getParams.Clear();
            getParams.Add("aid", aid);
            connect.Post(emsConConf, "", "/createRevocationRequest.xml", getParams);
            updateTextMessage("createRevocationRequest", "aid: " + aid, connect);

            if (connect.emsResponse.serverCode != "OK")
            {
                MessageBox.Show("AIDのリクエスト処理に失敗しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            retDoc.LoadXml(connect.emsResponse.serverMessage);
            if (retDoc.SelectNodes("EMSResponse/stat")[0].InnerText != "ok")
            {
                MessageBox.Show("permissionTicetの取得に失敗しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            string permissionTicket = retDoc.SelectNodes("EMSResponse/permissionTicket")[0].InnerText;
            string rid = retDoc.SelectNodes("EMSResponse/rid")[0].InnerText;

            // Same trimming as in registration: the first and last character are dropped before
            // conversion to bytes.
            string PTkt = permissionTicket.Substring(1, permissionTicket.Length - 2);
            byte[] tkt = SMUtils.IntStringToByte(PTkt);

            File.WriteAllBytes("permissionTkt", tkt);

            RevokeByPermissionTicket rbpt = new RevokeByPermissionTicket();
            // Network type revokes against "localhost"; every other mode value uses "NO-NET".
            if (LicenseMode == "0") //Network License
            {
                rbpt.Server_Name = "localhost";
            }
            else //Standalone License
            {
                rbpt.Server_Name = "NO-NET";
            }

            byte[] revokeData = rbpt.revoke(tkt);
            string revokeString = SMUtils.ByteToIntString(revokeData);

            File.WriteAllText("revocationTkt", revokeString);

            //uploadRevocationOutput処理
            getParams.Clear();
            getParams.Add("revokeTicket", revokeString);
            getParams.Add("rid", rid);
            // Uploading the revocation output with its rid completes the revocation on the server;
            // the stat check below must still pass.
            connect.Post(emsConConf, "", "/uploadRevocationOutput.xml", getParams);
            updateTextMessage("uploadRevocationOutput", "rid: " + rid, connect);
            if (connect.emsResponse.serverCode != "OK")
            {
                MessageBox.Show("revocationTicetの登録に失敗しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            retDoc.LoadXml(connect.emsResponse.serverMessage);
            if (retDoc.SelectNodes("EMSResponse/stat")[0].InnerText != "ok")
            {
                //すでにDBにRIDがある場合にはこのエラーが返ってくる。
                MessageBox.Show("ライセンスの解除に失敗しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }


            updateTextMessage("Remove Fingerprint", "Complete Revocation!");

            // The message is shown before the local cleanup below, which runs after the user
            // closes it.
            MessageBox.Show("ライセンスの解除を終了しました。本プログラムを終了します。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Information);


            RegistryKey registKey;
            // The values are set to empty strings rather than removed, so the next scan sees no
            // EID and falls back to licenseREG, which is deleted below.
            registKey = Registry.LocalMachine.OpenSubKey("Software\\Sybelix\\MDrafLT\\2016\\General", true);
            string getkeyStr;
            string getExecPath;
            string filePath;

            if (registKey != null)
            {
                registKey.SetValue("EID", "", RegistryValueKind.String);
                registKey.SetValue("AID", "", RegistryValueKind.String);
                registKey.SetValue("Location", "", RegistryValueKind.String);

                getkeyStr = "ExecPath";
                getExecPath = (string)registKey.GetValue(getkeyStr);
                registKey.Close();

                filePath = getExecPath + "\\lservrc";
                // File.Delete raises no error when the file does not exist.
                File.Delete(filePath);
                filePath = getExecPath + "\\licenseReg";
                File.Delete(filePath);
            }

            // Same clearing and deletion for the next version key.
            registKey = Registry.LocalMachine.OpenSubKey("Software\\Sybelix\\MDrafLT\\2017\\General", true);
            if (registKey != null)
            {
                registKey.SetValue("EID", "", RegistryValueKind.String);
                registKey.SetValue("AID", "", RegistryValueKind.String);
                registKey.SetValue("Location", "", RegistryValueKind.String);

                getkeyStr = "ExecPath";
                getExecPath = (string)registKey.GetValue(getkeyStr);
                registKey.Close();

                filePath = getExecPath + "\\lservrc";
                File.Delete(filePath);
                filePath = getExecPath + "\\licenseReg";
                File.Delete(filePath);
            }

            // Same clearing and deletion for this version key.
            registKey = Registry.LocalMachine.OpenSubKey("Software\\Sybelix\\MDrafLT\\2018\\General", true);
            if (registKey != null)
            {
                registKey.SetValue("EID", "", RegistryValueKind.String);
                registKey.SetValue("AID", "", RegistryValueKind.String);
                registKey.SetValue("Location", "", RegistryValueKind.String);

                getkeyStr = "ExecPath";
                getExecPath = (string)registKey.GetValue(getkeyStr);
                registKey.Close();

                filePath = getExecPath + "\\lservrc";
                File.Delete(filePath);
                filePath = getExecPath + "\\licenseReg";
                File.Delete(filePath);
            }

            // Same clearing and deletion for this version key.
            registKey = Registry.LocalMachine.OpenSubKey("Software\\Sybelix\\MDrafLT\\2019\\General", true);
            if (registKey != null)
            {
                registKey.SetValue("EID", "", RegistryValueKind.String);
                registKey.SetValue("AID", "", RegistryValueKind.String);
                registKey.SetValue("Location", "", RegistryValueKind.String);

                getkeyStr = "ExecPath";
                getExecPath = (string)registKey.GetValue(getkeyStr);
                registKey.Close();

                filePath = getExecPath + "\\lservrc";
                File.Delete(filePath);
                filePath = getExecPath + "\\licenseReg";
                File.Delete(filePath);
            }
            // Same clearing and deletion for the last version key.
            registKey = Registry.LocalMachine.OpenSubKey("Software\\Sybelix\\MDrafLT\\2020\\General", true);
            if (registKey != null)
            {
                registKey.SetValue("EID", "", RegistryValueKind.String);
                registKey.SetValue("AID", "", RegistryValueKind.String);
                registKey.SetValue("Location", "", RegistryValueKind.String);

                getkeyStr = "ExecPath";
                getExecPath = (string)registKey.GetValue(getkeyStr);
                registKey.Close();

                filePath = getExecPath + "\\lservrc";
                File.Delete(filePath);
                filePath = getExecPath + "\\licenseReg";
                File.Delete(filePath);
            }
            Close();
        }

        /// <summary>
        /// Runs on every edit and on each assignment made by the scan. Only a value of exactly 36
        /// characters triggers a login and entitlement fetch; any other length clears the customer
        /// ID and disables both buttons.
        /// </summary>
        private void textEID_TextChanged(object sender, EventArgs e)
        {
            if (textEID.Text.Length == 36)
            {
                string eid = textEID.Text;
                string entId = "";




                EMSConnectConfig emsConConf = new EMSConnectConfig();
                emsConConf.emsURL = textURL.Text;
                emsConConf.emsPort = textPort.Text;
                emsConConf.emsWSVersion = WS_VERSION;

                EMSConnect connect = new EMSConnect();

                Dictionary<string, string> loginParams = new Dictionary<string, string>();
                loginParams.Add("eid", eid);

                try
                {
                    // A connection failure closes the form, even when the text change came from
                    // typing.
                    connect.Post(emsConConf, "", "/loginByEID.xml", loginParams);
                }
                catch (Exception)
                {
                    MessageBox.Show("EMSサーバーに接続できません。ネットワーク環境をご確認ください。" + "\n" + "本プログラムを終了します。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Close();
                    return;
                }

                string loginParamStr = string.Join(" & ", loginParams.Select(m => m.Key + " = " + m.Value));
                updateTextMessage("Login", "Params: " + loginParamStr, connect);

                XmlDocument retDoc = new XmlDocument();
                retDoc.LoadXml(connect.emsResponse.serverMessage);
                // Login and fetch failures return silently, leaving the buttons as they were.
                if (retDoc.SelectNodes("EMSResponse/stat")[0].InnerText != "ok")
                {
                    return;
                }

                sessionId = retDoc.SelectNodes("EMSResponse/sessionId")[0].InnerText;
                entId = retDoc.SelectNodes("EMSResponse/entId")[0].InnerText;

                connect.EMSSessionId = this.sessionId;
                Dictionary<string, string> getParams = new Dictionary<string, string>();
                connect.Get(emsConConf, "", "/ws/entitlement/" + entId + ".ws", getParams);
                updateTextMessage("Get Entitlement", "EntId: " + entId, connect);
                if (connect.emsResponse.serverCode != "OK")
                {
                    return;
                }

                retDoc.LoadXml(connect.emsResponse.serverMessage);
                // Only the customer ID is read from the entitlement; the license type is not
                // checked here.
                textCustomerID.Text = retDoc.SelectNodes("entitlement/customerIdentifier/custIdentifier")[0].InnerText;

                // Enables Activate only; Revoke keeps whatever state the scan gave it.
                btnActivate.Enabled = true;
            }
            else
            {
                // For example, deleting one character from a 36-character ID clears the customer
                // ID and turns off both buttons until a full ID is entered again.
                textCustomerID.Text = "";
                btnActivate.Enabled = false;
                btnRevoke.Enabled = false;
            }
        }

        /// <summary>
        /// Closes the form without any server call or file change.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
