/*
 * Activates or revokes a machine-locked standalone license against a REST entitlement server, and
 * records the result in the registry and in license files. The constructor first runs a helper
 * program and checks a local file and a registry value, and it ends the process if any of them
 * rules out standalone use. The Load handler then scans the per-version registry keys to prefill
 * the entitlement ID and enable the buttons. Activation fetches the entitlement and posts a bulk
 * activation carrying this machine's lock code. It writes lservrc and licenseReg and copies both
 * into each installed version's ExecPath. Revocation turns a server permission ticket into a
 * revocation ticket through revoke() and submits it, and only after the server accepts it does it
 * clear the registry values and delete those files.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Deserializers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using com.sntl.licensing;
using RestSharp.Serializers;
using Newtonsoft.Json.Serialization;

namespace ConnectEMS
{
    public class Form1 : System.Windows.Forms.Form
    {
        //プロセス生成用の構造体を定義
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct STARTUPINFO
        {
            /// <summary>
            /// Windows requires cb to hold the byte size of this struct, so the constructor sets it
            /// from Marshal.SizeOf before calling CreateProcess.
            /// </summary>
            public uint cb;
            [MarshalAs(UnmanagedType.LPTStr)] public string lpReserved;
            [MarshalAs(UnmanagedType.LPTStr)] public string lpDesktop;
            [MarshalAs(UnmanagedType.LPTStr)] public string lpTitle;
            public uint dwX;
            public uint dwY;
            public uint dwXSize;
            public uint dwYSize;
            public uint dwXCountChars;
            public uint dwYCountChars;
            public uint dwFillAttribute;
            public uint dwFlags;
            public ushort wShowWindow;
            public ushort cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        /// <summary>
        /// Receives the new process's handles and IDs from CreateProcess. The caller owns hProcess
        /// and hThread and closes both with CloseHandle once the exit code has been read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public uint dwProcessId;
            public uint dwThreadId;
        }
        /// <summary>
        /// Declared with SetLastError so that a failed call's error code can be read with
        /// Marshal.GetLastWin32Error, as the constructor does when the helper cannot be started.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool CreateProcess(
        string lpApplicationName,
        string lpCommandLine,
        IntPtr lpProcessAttributes,
        IntPtr lpThreadAttributes,
        bool bInheritHandles,
        uint dwCreationFlags,
        IntPtr lpEnvironment,
        string lpCurrentDirectory,
        [In] ref STARTUPINFO lpStartupInfo,
        out PROCESS_INFORMATION lpProcessInformation);

        /// <summary>
        /// Reads the exit code through the process handle. The handle is still open at that point
        /// because CloseHandle is only called afterwards.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool GetExitCodeProcess(
       IntPtr hProcess,
       out uint lpExitCode);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Setting STARTF_USESHOWWINDOW in dwFlags makes Windows honour wShowWindow, so SW_HIDE
        /// starts the helper's window hidden.
        /// </summary>
        const uint STARTF_USESHOWWINDOW = 0x00000001;
        const uint SW_HIDE = 0;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button btnRevoke;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textEID;
        private System.Windows.Forms.TextBox textCustomerID;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textURL;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textPort;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.Button btnActivate;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox textAID;
        private System.Windows.Forms.TextBox textLockCode;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;

        protected string sessionId = string.Empty;

        /// <summary>
        /// Location gathered during the version scan. The registry branch fills it only while it is
        /// still empty, while the licenseREG branch overwrites it.
        /// </summary>
        string LocationNum = "";
        Int32 licenseCntNum = 10;
        /// <summary>
        /// Counts scanned versions that have a non-empty AID and are not network licenses. It is
        /// reset to 0 at the start of every chkVersionLicense run.
        /// </summary>
        int numOfLic = 0;

        /// <summary>
        /// Runs three startup gates in order before the form is shown: the helper program's exit
        /// code, the contact-server file and the CEID registry value. Each gate can end the process
        /// with Environment.Exit(0), so nothing after a failed gate runs.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            // When the environment variable is set, it replaces the designer's default server base
            // URL. Every REST call appends its path directly to this text, so the value has to end
            // with a slash.
            textURL.Text = Environment.GetEnvironmentVariable("EMS_URL") ?? textURL.Text;

            //サポートされていない古いバージョンのライセンス取扱ユーティリティ（lmtnetpie.exeなど）が導入されているかチェック
            STARTUPINFO si = new STARTUPINFO();
            PROCESS_INFORMATION pi = new PROCESS_INFORMATION();
            // CreateProcess reads cb to learn the struct's size, so it must be set before the
            // call.
            si.cb = (uint)Marshal.SizeOf(si);
            si.dwFlags = STARTF_USESHOWWINDOW; //ウィンドウの表示状態を指定するdwFlagsメンバにSTARTF_USESHOWWINDOWを指定する
            si.wShowWindow = (ushort)SW_HIDE; //ウィンドウを隠す

            // The path is quoted so that a base directory containing spaces stays one token, and
            // the argument 0 follows it.
            string appparam = "\"" + AppDomain.CurrentDomain.BaseDirectory + "findOldVersion.exe\" 0";

            // With a null application name, Windows takes the program from the first token of the
            // command line, which is why that token is the quoted path.
            if (!CreateProcess(
                null,  //プログラムのパス名
                appparam, // コマンドライン引数
                IntPtr.Zero,
                IntPtr.Zero,
                false,
                0x00000000,
                IntPtr.Zero,
                null,
                ref si,
                out pi))
            {
                //失敗
                Console.WriteLine("子プロセスの作成に失敗しました。エラーコード: " + Marshal.GetLastWin32Error());
            }
            else
            {
                //子プロセスの終了を待つ（既に終了していれば待たない）
                try
                {
                    // If the helper has already exited, GetProcessById throws ArgumentException.
                    // That exception is swallowed, so the exit code is still read below from the
                    // handle kept in pi.
                    Process childProcess = Process.GetProcessById((int)pi.dwProcessId);
                    childProcess.WaitForExit();
                }
                catch (ArgumentException)
                {
                }

                // 子プロセスの終了コードを取得
                uint exitCode;
                bool bRes = GetExitCodeProcess(pi.hProcess, out exitCode);
                // Exit code 1 from the helper aborts the tool. Any other code, or a failed
                // GetExitCodeProcess, lets startup continue.
                if (bRes && exitCode == 1)
                {
                    //一つでもサポートされていない古いバージョンのライセンス取扱ユーティリティが導入されていた場合は処理を実施しない
                    MessageBox.Show("サポートされていないバージョンがインストールされているため\nスタンドアロンライセンス管理ツールを実行できません。\n非サポートバージョンのM-Drafをアンインストールしてから\nスタンドアロンライセンス管理ツールを実行してください。", "スタンドアロンライセンス管理ツール", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    // Environment.Exit ends the process at once, skipping the rest of the
                    // constructor and the form.
                    System.Environment.Exit(0);
                }

                // ハンドルをクローズ
                CloseHandle(pi.hProcess);
                // Both handles are closed only here, after the exit code has been read, because
                // reading it needs hProcess open.
                CloseHandle(pi.hThread);
            }

            //CONTACT_SERVER.INIファイルが存在していた場合は、削除を促すメッセージ出力
            String licenseserverfile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Mutoh\Spirit\CONTACT_SERVER.INI";

            // A contact-server file in the common application data folder blocks standalone
            // registration. Choosing OK deletes it and startup continues, while Cancel ends the
            // process.
            if (File.Exists(licenseserverfile))
            {
                if (MessageBox.Show("このPCにはライセンスサーバの情報が登録されています。\nスタンドアロン版またはクラウド版ライセンスの登録を行う前に\nライセンスサーバ情報を削除しますがよろしいですか？\n削除しない場合、スタンドアロン版およびクラウド版ライセンス\nの登録は行えません。", "スタンドアロンライセンス管理ツール", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
                {
                    File.Delete(licenseserverfile);
                }
                else
                {
                    // 処理を継続しない 
                    System.Environment.Exit(0);
                }

            }
            //一つでもクラウドライセンスが登録されている場合は処理を実施しない
            String eid_crowd = "";
            String licensesubKey = @"Software\Sybelix\Spirit\2025\General";
            // The cloud-license ID is looked up under one fixed version key. A missing key counts
            // as no cloud registration, while a non-empty CEID value ends the process after a
            // warning.
            RegistryKey regkeys = Registry.LocalMachine.OpenSubKey(licensesubKey);
            if (regkeys != null)
            {
                eid_crowd = (String)regkeys.GetValue("CEID");
                if (eid_crowd != null && eid_crowd.Length > 0)
                {
                    MessageBox.Show("クラウドライセンスで既に登録が行われています。\n\nクラウドライセンス管理ツールでライセンス解除を行った後、\nスタンドアロンライセンスの登録を行ってください。", "スタンドアロンライセンス管理ツール", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    System.Environment.Exit(0);
                }
            }
        }

        // Display a message in the text box.
        private void updateTextMessage(string testname, string message)
        {
            // Appends a framed block (blank lines, a header with the test name, the message and a
            // footer) to the end of the multiline log box, keeping earlier text.
            textBox1.AppendText(Environment.NewLine);
            textBox1.AppendText(Environment.NewLine);
            textBox1.AppendText("********~~Test: " + testname + "~~********");
            textBox1.AppendText(Environment.NewLine);
            textBox1.AppendText((message));
            textBox1.AppendText(Environment.NewLine);
            textBox1.AppendText("************************************************");
            textBox1.AppendText(Environment.NewLine);
        }

        /// <summary>
        /// Turns the permissionTkt file in the current working directory into a revocation ticket
        /// through the licensing library. It leaves revocation_tkt (raw bytes) and revocationTkt
        /// (text from SMUtils.ByteToIntString) behind. btnDelete_Click writes the input file just
        /// before calling this method and reads revocationTkt right after it. The method returns
        /// false after showing the error for a licensing or any other exception, and true
        /// otherwise.
        /// </summary>
        public bool revoke()
        {
            try
            {

                // apply seed - network license info. 
                string seed = "no-net";
                // The whole file is read into one buffer sized by the file length cast to int,
                // then Base64-encoded for install.
                FileStream fileStream = new FileStream("permissionTkt", FileMode.Open, FileAccess.Read);
                Int64 dataSize = 0;
                dataSize = fileStream.Length;
                byte[] fileContent = new byte[(int)dataSize];
                fileStream.Read(fileContent, 0, (int)dataSize);
                fileStream.Close();
                string perTkt = System.Convert.ToBase64String(fileContent);

                // The context gets the contact-server seed "no-net" and the remote-session setting
                // before install runs. The Base64 string that install returns is decoded below,
                // and a non-Base64 result lands in the general catch.
                com.sntl.licensing.Attribute attr = new com.sntl.licensing.Attribute();
                // setting app seed
                attr.set("appcontext_contact_server", seed);
                attr.set("appcontext_control_remote_session", "allow-terminal-allow-rdp");
                // attempt to generate the revocationTkt.
                string acppliedtkt = new com.sntl.licensing.ApplicationContext(attr).install(perTkt, (com.sntl.licensing.Attribute)null);

                byte[] response = System.Convert.FromBase64String(acppliedtkt);
                FileStream fileStream2 = new FileStream("revocation_tkt", FileMode.Create);
                fileStream2.Write(response, 0, response.Length);
                fileStream2.Close();

                FileStream fileStream3 = new FileStream("revocation_tkt", FileMode.Open, FileAccess.Read);
                dataSize = fileStream3.Length;
                byte[] fileContent2 = new byte[(int)dataSize];
                fileStream3.Read(fileContent2, 0, (int)dataSize);
                fileStream3.Close();
                // Converts the bytes just written (the same bytes as response) with
                // SMUtils.ByteToIntString into the text that btnDelete_Click later submits as the
                // revocation proof.
                string revocationTkt = SMUtils.ByteToIntString(fileContent2);
                File.WriteAllText("revocationTkt", revocationTkt);
            }
            catch (LicensingException e)
            {
                // A licensing failure shows two boxes, one with the message and one with the
                // library's status code, before cleanup and returning false.
                MessageBox.Show("API call fail with message:" + e.Message + "", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                MessageBox.Show("API call fail with error-code:" + e.getStatusCode() + "", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                LicensingAPI.cleanup();
                return false;
            }
            catch (Exception cgExce)
            {
                MessageBox.Show("API call fail with message:" + cgExce.Message + "", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                LicensingAPI.cleanup();
                return false;
            }
            finally
            {
                // Runs on every exit from the try block, successful or not, so the library is
                // cleaned up after each attempt.
                LicensingAPI.cleanup();
            }
            return true;
        }
        /// <summary>
        /// Reads EID, AID and Location from the licenseREG file in the version key's ExecPath
        /// folder, where activation copies it. Returns false when the file is missing or when the
        /// first line holds nothing beyond its first four characters. The three values are taken by
        /// position from lines one to three, and each keeps what follows the length of its expected
        /// prefix. The prefix text itself is not compared.
        /// </summary>
        private bool getEIDfromlisenceReg(ref string eid, ref string aid, ref string location, RegistryKey regkey)
        {
            string path = (string)regkey.GetValue("ExecPath") + "\\" + @"licenseREG";

            if (!File.Exists(path))
            {
                //ファイル無し
                return false;
            }

            // Read as Shift_JIS, the same encoding btnRegist_Click uses to write licenseReg.
            System.IO.StreamReader sr = new System.IO.StreamReader(path, System.Text.Encoding.GetEncoding("Shift_JIS"));
            string line = string.Empty;

            line = sr.ReadLine();       //EIDの行
            // Example: "EID=" alone is 4 characters, which is not longer than the prefix, so the
            // method returns false; "EID=abc" yields eid "abc".
            if(line.Length <= ("EID=").Length)
            {
                //EIDなし
                sr.Close();
                return false;
            }

            //EIDの取得
            eid = line.Substring(("EID=").Length, line.Length - ("EID=").Length);

            line = sr.ReadLine();       //AIDの行
            //AIDの取得
            aid = line.Substring(("AID=").Length, line.Length - ("AID=").Length);
            // Drops the nine characters of "Location=", so "Location=X" gives "X".
            line = sr.ReadLine();       //Locationの行
            //Locationの取得
            location = line.Substring(("Location=").Length, line.Length - ("Location=").Length);

            sr.Close();

            return true;
        }

        /// <summary>
        /// Loads one version's license into the form, but only when CheckNetworkLicense says the
        /// entitlement is not a network license. The EID registry value is tried first. Only when
        /// it is missing or empty does the licenseREG file in ExecPath supply EID, AID and
        /// Location. A version whose key does not exist is skipped.
        /// </summary>
        private void chkOneVersionLicense(string version)
        {
            String eid = "";
            String aid = "";
            String location = "";

            // The version string is spliced into the path, giving one General subkey per version
            // under HKLM.
            String licensesubKey = @"Software\Sybelix\Spirit\" + version + @"\General";
            RegistryKey regkeys = Registry.LocalMachine.OpenSubKey(licensesubKey);
            if (regkeys != null)
            {
                //EIDの取得
                eid = (string)regkeys.GetValue("EID");
                // Registry branch: the EID and AID boxes and LocationNum are filled only while
                // they are still empty, so across the scan the first version that supplies a value
                // keeps it.
                if (eid != null && eid.Length > 0)
                {
                    //ネットワークライセンスを所持しているかチェックする
                    if (this.CheckNetworkLicense(eid) == false)
                    {
                        //ネットワークライセンスを所持していない場合はEIDを取得する
                        if (textEID.Text.Length == 0)
                        {
                            // Assigning the text raises textEID_TextChanged. At 36 characters that
                            // handler queries the server and updates the customer name and
                            // buttons.
                            textEID.Text = eid;
                        }
                        aid = (string)regkeys.GetValue("AID");
                        if ((aid != null && aid.Length > 0 && textAID.Text.Length == 0))
                        {
                            textAID.Text = aid;
                        }
                        if (LocationNum == null || LocationNum.Length == 0)
                        {
                            LocationNum = (string)regkeys.GetValue("Location");
                        }
                        // The count rises only for versions with a non-empty AID.
                        if ((aid != null && aid.Length > 0))
                        {
                            numOfLic = numOfLic + 1;
                        }
                    }
                }
                else
                {
                    //licenseREGファイルがあれば、EIDとAIDを取得する
                    if (getEIDfromlisenceReg(ref eid, ref aid, ref location, regkeys) == true)
                    {
                        // File branch: the values overwrite whatever earlier versions set, so a
                        // later version's licenseREG replaces them.
                        if (this.CheckNetworkLicense(eid) == false)
                        {
                            textEID.Text = eid;
                            if ((aid != null && aid.Length > 0))
                            {
                                textAID.Text = aid;
                            }
                            LocationNum = location;
                            if ((aid != null && aid.Length > 0))
                            {
                                numOfLic = numOfLic + 1;
                            }
                        }
                    }
                }
                // The key was opened read-only and is closed once all values have been read.
                regkeys.Close();
            }
        }

        /// <summary>
        /// Rebuilds the prefilled state. Both buttons are disabled and the count is reset, then
        /// every version key is scanned in the listed order. Activate is enabled when an EID was
        /// found and Revoke when an AID was found. These checks come last, so they can turn back on
        /// a button that textEID_TextChanged switched off during the scan.
        /// </summary>
        private void chkVersionLicense()
        {
            btnActivate.Enabled = false;
            btnRevoke.Enabled = false;

            numOfLic = 0;

            // Order matters: in the registry branch the earliest version with a value wins, while
            // licenseREG values from later versions overwrite earlier ones.
            this.chkOneVersionLicense("2016");
            this.chkOneVersionLicense("2017");
            this.chkOneVersionLicense("2018");
            this.chkOneVersionLicense("2019");
            this.chkOneVersionLicense("2020");
            this.chkOneVersionLicense("2021");
            this.chkOneVersionLicense("2022");
            this.chkOneVersionLicense("2023");
            this.chkOneVersionLicense("2024");
            this.chkOneVersionLicense("2025");

            if (textEID.Text.Length > 0)
            {
                btnActivate.Enabled = true;
            }

            if (textAID.Text.Length > 0)
            {
                btnRevoke.Enabled = true;
            }
        }

        /// <summary>
        /// Chooses the mode from the startup folder. No file matching the configuration pattern
        /// gives 1 and the on-premise label, and one or more matches give 0 and the cloud label.
        /// Only the top folder is searched, the status label is hidden by the designer, and
        /// Form1_Load ignores the return value.
        /// </summary>
        private int CheckStatus()
        {
            int status = 0;
            DirectoryInfo di = new DirectoryInfo(System.Windows.Forms.Application.StartupPath);
            var files = di.GetFiles("sntlcloudp_configuration_*.xml", SearchOption.TopDirectoryOnly);

            if(files.Length == 0)
            {
                status = 1;
                toolStripStatusLabel1.Text = "On-Premise Mode";
            }
            else
            {
                status = 0;
                toolStripStatusLabel1.Text = "Cloud Serverd - Leased Mode";
            }

            return status;

        }

        /// <summary>
        /// Fetches the entitlement for the given EID, using the fixed user "eId" and the EID itself
        /// as the password. It walks product keys, then features, then license-model attributes in
        /// order. The first LICENSE_TYPE attribute with value "1" or "0" decides the result: "1"
        /// returns false and "0" returns true, while other values are passed over. Any exception,
        /// such as a failed request, unparsable content or a missing JSON member, is printed to the
        /// console and yields false, the same as finding no deciding attribute.
        /// </summary>
        private bool CheckNetworkLicense(String eid)
        {
            //ログイン処理
            string user = "eId";
            string password = eid;
            var client = new RestClient(textURL.Text + "entitlements/eId=" + eid);
            client.Authenticator = new HttpBasicAuthenticator(user, password);
            var request = new RestRequest("", Method.GET);
            request.AddHeader("Content-type", "application/json");
            request.AddHeader("Accept", "application/json");
            try
            {

                //Entitlement情報を取得する
                dynamic jsonResponse = JObject.Parse(client.Execute(request).Content);

                //Entitlement情報の中からITEMを抽出
                foreach (var productKey in jsonResponse.entitlement.productKeys.productKey)
                {
                    foreach (var productFeature in productKey.item.itemProduct.itemProductFeatures.itemProductFeature)
                    {
                        foreach (var attributes in productFeature.itemFeatureLicenseModel.attributes.attribute)
                        {
                            if (attributes.name == "LICENSE_TYPE")
                            {
                                if (attributes.value == "1")
                                {
                                    //Concurrrentライセンスの場合はネットワークラインセンスと判定しない
                                    return false;
                                }

                                if (attributes.value == "0")
                                {
                                    //Concurrrentライセンスではない（ネットワークラインセンスでかつ使用権または保守権の場合はネットワークライセンスと判定）
                                    return true;       //ネットワークライセンスの場合
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} ", ex.Message);
            }

            return false;

        }


        //このイベントハンドラを削除したら再度設定する
        private void Form1_Load(object sender, EventArgs e)
        {
            //Spirit起動チェック
            if (existSpirit()) return;

            //サーバーステイタスチェック
            CheckStatus();

            // Runs after the constructor's gates and the running-window check above. It fills EID,
            // AID and LocationNum from the installed versions and sets the buttons.
            this.chkVersionLicense();
   
            //Lockcode作成 
            MachineLockCode cMachinLockCode = new MachineLockCode();
            // Shows this machine's lock code, the same value btnRegist_Click computes again and
            // sends as CLIENT_1_INFO.
            textLockCode.Text = cMachinLockCode.getLockCode();

            // Focus goes to the ID box when the scan found nothing, and to the Activate button
            // otherwise.
            if (textEID.Text.Length == 0)
            {
                this.textEID.Select();        //textEIDにカーソルをセットしフォーカスする
            }
            else
            {
                this.btnActivate.Select();        //登録ボタンにカーソルをセットしフォーカスする
            }
        }

        /// <summary>
        /// Overwrites lservrc in the startup folder in Shift_JIS, writing the first licenseCnt keys
        /// one per line and then a line of "#AID=" followed by aid. For example, two keys and aid
        /// "A1" give three lines ending with "#AID=A1". licenseCnt must not exceed the array
        /// length.
        /// </summary>
        private void createLicenseFile(string[] licensestring, int licenseCnt, string aid)
        {
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
            System.IO.StreamWriter sw = new System.IO.StreamWriter(Application.StartupPath + "\\" + @"lservrc", false, enc);
            for (int i = 0; i < licenseCnt; i++)
            {
                sw.WriteLine(licensestring[i]);
            }
            sw.Write("#AID=");
            sw.WriteLine(aid);
            sw.Close();
        }


        /// <summary>
        /// Returns the text after the first "AID=" found in any line of licenseReg in the startup
        /// folder, or an empty string when no line contains it. For the line "AID=12345" the index
        /// is 0, position is 4 and the result is "12345". btnDelete_Click falls back to this method
        /// when the server lists no activated AID.
        /// </summary>
        private string getAidfromLicense()
        {
            String ret = "";
            String line;
            System.IO.StreamReader sr = new System.IO.StreamReader(Application.StartupPath + "\\" + @"licenseReg");
            while ((line = sr.ReadLine()) != null)
            {
                //licenseRegからAIDを取得する
                int index = line.IndexOf("AID=");
                if (index >= 0)
                {
                    int position = index + 4;
                    ret = line.Substring(position);
                    break;
                }
            }
            sr.Close();

            return ret;
        }

        /// <summary>
        /// Writes EID, AID, Location and the customer name into one version's HKLM key, opened
        /// writable, then copies lservrc and licenseREG from the startup folder into that version's
        /// ExecPath. Each copy is skipped when source and target are the same path ignoring case,
        /// so a file is never copied onto itself. Existing targets are overwritten, and versions
        /// without a key are skipped.
        /// </summary>
        private void registOneVersionLicense(String version, String EID, String AID, String location)
        {
            String path;
            String exeFolderPath;
            String exeFilterFile;

            String infosubKey = @"Software\Sybelix\Spirit\" + version + @"\General";
            RegistryKey regkeys = Registry.LocalMachine.OpenSubKey(infosubKey, true);
            if (regkeys != null)
            {
                //Registryへの値をセットする
                regkeys.SetValue("EID", EID, RegistryValueKind.String);           //EID=
                regkeys.SetValue("AID", AID, RegistryValueKind.String);
                regkeys.SetValue("Location", location, RegistryValueKind.String);        //license server location
                regkeys.SetValue("Customer", textCustomerID.Text, RegistryValueKind.String);
                // ExecPath is read before the key is closed; it names the folder that receives the
                // copies.
                exeFolderPath = (String)regkeys.GetValue("ExecPath");
                regkeys.Close();

                path = Application.StartupPath + "\\" + @"lservrc";
                exeFilterFile = exeFolderPath + "\\" + @"lservrc";
                // ToUpper on both sides makes the comparison case-insensitive, so C:\App and
                // c:\app count as the same folder.
                if (path.ToUpper() != exeFilterFile.ToUpper())
                {
                    //ディレクトリの場所が異なる場合はlservrcを置き換える
                    File.Copy(path, exeFilterFile, true);
                }

                path = Application.StartupPath + "\\" + @"licenseREG";
                exeFilterFile = exeFolderPath + "\\" + @"licenseREG";
                if (path.ToUpper() != exeFilterFile.ToUpper())
                {
                    //ディレクトリの場所が異なる場合はlicenseREGを置き換える
                    File.Copy(path, exeFilterFile, true);
                }
            }
        }

        /// <summary>
        /// Activates this machine in three stages. First it reads the entitlement to pick the
        /// product key and the lock criteria. Then it posts a bulk activation with the machine lock
        /// code and writes lservrc from the returned keys. Finally it writes licenseReg and
        /// registers the result in every version key and folder. A failure in the first two stages
        /// shows an error and returns before licenseReg or the registry is written, while a network
        /// license closes the form instead.
        /// </summary>
        private void btnRegist_Click(object sender, EventArgs e)
        {
            //Spirit起動チェック
            if (existSpirit()) return;

            //Local
            string user;
            string eid;
            string customerID;
            String aid ="";
            String productKeyId = "";
            String lockCriteria = "";
            String location = "";

            // The fixed user "eId" with the entitlement ID as password authenticates both this GET
            // and the activation POST.
            user = "eId";
            eid = textEID.Text;
            customerID = textCustomerID.Text;

            //ログイン処理
            string password = textEID.Text;

            var client = new RestClient(textURL.Text + "entitlements/eId=" + eid);
            client.Authenticator = new HttpBasicAuthenticator(user, password);
            var request = new RestRequest("", Method.GET);
            request.AddHeader("Content-type", "application/json");
            request.AddHeader("Accept", "application/json");
            try
            {

                //Entitlement情報を取得する
                dynamic jsonResponse = JObject.Parse(client.Execute(request).Content);

                //Entitlement情報の中からITEMを抽出
                bool isConcurrent = false;
                // After this loop, aid and productKeyId hold the pkId and id of the product key
                // where a concurrent feature (LICENSE_TYPE "1") was found, or of the last product
                // key when none was found.
                foreach (var productKey in jsonResponse.entitlement.productKeys.productKey)
                {
                    aid = (String)productKey.pkId;
                    productKeyId = (String)productKey.id;
                    foreach (var productFeature in productKey.item.itemProduct.itemProductFeatures.itemProductFeature)
                    {
                        foreach (var attributes in productFeature.itemFeatureLicenseModel.attributes.attribute)
                        {
                            if (attributes.name == "LICENSE_TYPE")
                            {
                                // LICENSE_TYPE "0" marks a network license, so the form is closed
                                // and nothing is activated.
                                if (attributes.value == "0")
                                {
                                    //ネットワークライセンスの場合はここで終了する
                                    MessageBox.Show("御購入されたライセンスはネットワーク用です。\n本プログラムはスタンドアロンライセンス用（LMTStd.exe）です。\nネットワークライセンス用のプログラム（LMTNet.exe）をお使いください。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    Close();
                                    return;

                                }
                                if (attributes.value == "1")
                                {
                                    //Concurrrentライセンスの場合はここで抽出を終了する
                                    isConcurrent = true;
                                    // This break only leaves the attribute loop; the two
                                    // isConcurrent checks below carry it out of the feature and
                                    // product-key loops.
                                    break;
                                }
                            }
                        }
                        if (isConcurrent)
                        {
                            break;
                        }
                    }
                    if (isConcurrent)
                    {
                        break;
                    }
                }

                //ロック条件を取得する
                foreach (var productKey in jsonResponse.entitlement.productKeys.productKey)
                {
                    // The inner break stops at a product key's first CLIENT_1_CRITERIA, but the
                    // outer loop continues, so the last product key carrying that attribute sets
                    // lockCriteria. With no such attribute, lockCriteria stays empty.
                    foreach (var activationAttribute in productKey.activationAttributes.activationAttribute)
                    {
                        if (activationAttribute.name == "CLIENT_1_CRITERIA")
                        {
                            lockCriteria = (String)activationAttribute.value;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} ", ex.Message);
                MessageBox.Show("登録IDの作成に失敗しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }



            //Lockcode作成 
            string lockcode;
            // The lock code is computed again here and sent as the value of CLIENT_1_INFO in the
            // activation body.
            MachineLockCode machinLockCode = new MachineLockCode();
            lockcode = machinLockCode.getLockCode();

            // Activate Machine - Attribute SET
            client = new RestClient(textURL.Text + "activations/bulkActivate");
            client.Authenticator = new HttpBasicAuthenticator(user, password);
            request = new RestRequest("", Method.POST);
            request.AddHeader("Content-type", "application/json");
            request.AddHeader("Accept", "application/json");

            // RestSharp serializes this anonymous object into the nested JSON body. It asks for
            // one activation of the chosen product key, with the entitlement's locking criteria
            // and this machine's lock code as client info. Every flag and the quantity are sent as
            // strings.
            request.AddJsonBody(new
            {
                activation = new
                {
                    options = new
                    {
                        skipActivatingIfActivated = "false"
                    },
                    activationProductKeys = new
                    {
                        activationProductKey = new
                        {
                            activationQty = "1",
                            pkId = aid,
                            id = productKeyId
                        }
                    },
                    activationAttributes = new
                    {
                        activationAttribute = new
                        {
                            groupName = "LOCKING",
                            name = "CLIENT_1_CRITERIA",
                            value = lockCriteria,
                            readOnly = "true",
                            mandatory = "false",
                            clientInfo = new
                            {
                                name = "CLIENT_1_INFO",
                                value = lockcode,
                                readOnly = "false",
                                mandatory = "true"
                            }
                        }
                    }
                }
            });

            // Declared outside the try so that the licenseReg writer and the registry updates
            // below can use the last activation's AID.
            int numOfLicense = 0;
            String activationAid = "";
            System.Text.Encoding enc;
            String[] licensestring;
            try
            {
                //アクティベーション情報を取得する
                dynamic jsonResponse = JObject.Parse(client.Execute(request).Content);

                // For each returned activation the keys are counted, copied into an array of that
                // size and passed to createLicenseFile. Because that file is overwritten each
                // time, lservrc and activationAid end up reflecting the last activation.
                foreach (var activation in jsonResponse.activations.activation)
                {
                    activationAid = (String)activation.aId;
                    // Reset for each activation so that the array size matches that activation's
                    // key count.
                    numOfLicense = 0;
                    foreach (var licenseKey in activation.licenseKeys.licenseKey)
                    {
                        //認証コード情報
                        numOfLicense++;
                    }

                    // Sized from the counting pass so that the second pass can fill it by index.
                    licensestring = new String[numOfLicense];


                    int i = 0;
                    foreach (var licenseKey in activation.licenseKeys.licenseKey)
                    {
                        licensestring[i++] = (String)(licenseKey.key);

                    }
                    createLicenseFile(licensestring, numOfLicense, activationAid);

                }

            }
            catch (Exception ex)
            {

                // Failures are logged under the local application data folder, in a file named by
                // the failure time down to the second. Entries within the same second go to the
                // same file because AppendAllText appends.
                DateTime dt = System.DateTime.Now;
                string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Mutoh\Spirit_License_Log";

                //ログを記録するディレクトリが存在しなかった場合は作成する
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                //共通のログの名前
                String commonLogFileName = @"\License_Error_Std_" + dt.ToString("yyyyMMddHHmmss") + ".log";

                //ファイルに出力するログのパス
                String logPath = folderPath + commonLogFileName;

                File.AppendAllText(logPath, dt.ToString("yyyy/MM/dd HH:mm:ss") + " EID：" + textEID.Text + Environment.NewLine);
                File.AppendAllText(logPath, dt.ToString("yyyy/MM/dd HH:mm:ss") + " ErrorMessage：" + ex.Message + Environment.NewLine);

                Console.WriteLine("{0} ", ex.Message);

                MessageBox.Show("登録IDの作成に失敗しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            enc = System.Text.Encoding.GetEncoding("Shift_JIS");
            // licenseReg holds the lines EID, AID, Location and LockCode in that order, and
            // getEIDfromlisenceReg later reads the first three by position.
            System.IO.StreamWriter sw = new System.IO.StreamWriter(Application.StartupPath + "\\" + @"licenseReg", false, enc);
            sw.Write("EID=");
            sw.WriteLine(textEID.Text);
            sw.Write("AID=");
            sw.WriteLine(activationAid);
            sw.Write("Location=");
            sw.WriteLine(location);
            sw.Write("LockCode=");
            sw.WriteLine(lockcode);
            sw.Close();

            // Every existing version key gets the same EID, AID and location, and its ExecPath
            // receives the files just written. Versions that are not installed are skipped inside
            // the call.
            this.registOneVersionLicense("2016", textEID.Text, activationAid, location);
            this.registOneVersionLicense("2017", textEID.Text, activationAid, location);
            this.registOneVersionLicense("2018", textEID.Text, activationAid, location);
            this.registOneVersionLicense("2019", textEID.Text, activationAid, location);
            this.registOneVersionLicense("2020", textEID.Text, activationAid, location);
            this.registOneVersionLicense("2021", textEID.Text, activationAid, location);
            this.registOneVersionLicense("2022", textEID.Text, activationAid, location);
            this.registOneVersionLicense("2023", textEID.Text, activationAid, location);
            this.registOneVersionLicense("2024", textEID.Text, activationAid, location);
            this.registOneVersionLicense("2025", textEID.Text, activationAid, location);

            updateTextMessage("Regist Fingerprint", "Complete Activation!");

            MessageBox.Show("スタンドアロンライセンスの登録を終了しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            Close();

        }

        /// <summary>
        /// Undoes registOneVersionLicense for one version. EID, AID, Location and Customer are set
        /// to empty strings rather than deleted, and lservrc and licenseReg are deleted from
        /// ExecPath. Versions without a key are skipped.
        /// </summary>
        private void unregistOneVersionLicense(String version)
        {
            String exeFolderPath;
            String infosubKey = @"Software\Sybelix\Spirit\" + version + @"\General";
            RegistryKey regkeys = Registry.LocalMachine.OpenSubKey(infosubKey, true);
            if (regkeys != null)
            {
                //Registryへの値をセットする
                regkeys.SetValue("EID", "", RegistryValueKind.String);
                regkeys.SetValue("AID", "", RegistryValueKind.String);
                regkeys.SetValue("Location", "", RegistryValueKind.String);
                regkeys.SetValue("Customer", "", RegistryValueKind.String);
                exeFolderPath = (string)regkeys.GetValue("ExecPath");
                regkeys.Close();

                //LMTフォルダのファイルを削除
                File.Delete(exeFolderPath + "\\" + @"lservrc");
                File.Delete(exeFolderPath + "\\" + @"licenseReg");
            }
        }

        /// <summary>
        /// Revokes the activation in four steps: find the activated AID, request a permission
        /// ticket for it, turn that ticket into a revocation ticket with revoke(), and submit the
        /// proof. Each failing step after the first logs, shows an error and returns. Registry
        /// values and files are therefore cleared only after the server answers the submission with
        /// status OK.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            //Spirit起動チェック
            if (existSpirit()) return;

            //MDrafSprの実行中は処理を実施しない
            if (Process.GetProcessesByName("MDrafSpr64").Length != 0 || Process.GetProcessesByName("MDrafSpr").Length != 0)
            {
                MessageBox.Show("M-Draf Spirit が起動中のため、ライセンス解除ができません。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            //一時ディレクトリのファイル削除
            File.Delete(Application.StartupPath + "\\" + @"permissionTkt");
            // Leftover ticket files from an earlier run are removed first; File.Delete does
            // nothing for files that are not there.
            File.Delete(Application.StartupPath + "\\" + @"revocationTkt");
            File.Delete(Application.StartupPath + "\\" + @"revocation_tkt");

            //Local
            string user, password, eid, aid = "";
            string permissionTkt;

            // Request Revocation - Right to Revoke
            eid = textEID.Text;
            user = "eId";
            // This GET uses the same credentials as the other calls and lists the activations
            // visible to them.
            password = eid;

            //ログイン処理
            var client = new RestClient(textURL.Text + "activations");
            client.Authenticator = new HttpBasicAuthenticator(user, password);
            var request = new RestRequest("", Method.GET);
            request.AddHeader("Content-type", "application/json");
            request.AddHeader("Accept", "application/json");

            try
            {
                //アクティベーション情報を取得する
                dynamic jsonResponse = JObject.Parse(client.Execute(request).Content);

                // The first activation in state ACTIVATED supplies the AID. Errors here are only
                // printed to the console, so the file fallback below still runs.
                foreach (var activation in jsonResponse.activations.activation)
                {
                    if ((String)(activation.state) == "ACTIVATED")
                    {
                        aid = (String)(activation.aId);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} ", ex.Message);
            }

            //アクティベーションIDが取得できなかった場合ライセンスファイルから取得する
            if (aid == "")
            {
                // Falls back to the AID saved in licenseReg when activation last ran.
                aid = getAidfromLicense();
            }


            //Generate a relinquishing proof ticket to obtain revocation ticket.
            client = new RestClient(textURL.Text + "activations/aId=" + aid + "/generatePermissionTickets");
            client.Authenticator = new HttpBasicAuthenticator(user, password);

            request = new RestRequest("", Method.POST);

            request.AddHeader("Content-type", "application/json");
            request.AddHeader("content-type", "undefined");
            request.AddHeader("Accept", "application/json");

            permissionTkt = "";
            try
            {
                dynamic jsonResponse = JObject.Parse(client.Execute(request).Content);

                Console.WriteLine(" ");

                // The loop keeps the value of the last ticket listed. An empty result is turned
                // into an exception so that it is logged like any other failure.
                foreach (var permissionTicket in jsonResponse.revocation.permissionTickets)
                {
                    permissionTkt = (String)(permissionTicket.Value);
                }
                if (permissionTkt == "")
                {
                    throw new Exception("permissionTickets is empty");
                }
            }
            catch (Exception ex)
            {
                // Records EID, AID and the message in the per-second log file that activation also
                // uses.
                DateTime dt = System.DateTime.Now;
                string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Mutoh\Spirit_License_Log";

                //ログを記録するディレクトリが存在しなかった場合は作成する
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                //共通のログの名前
                String commonLogFileName = @"\License_Error_Std_" + dt.ToString("yyyyMMddHHmmss") + ".log";

                //ファイルに出力するログのパス
                String logPath = folderPath + commonLogFileName;

                File.AppendAllText(logPath, dt.ToString("yyyy/MM/dd HH:mm:ss") + " EID：" + textEID.Text + Environment.NewLine);
                File.AppendAllText(logPath, dt.ToString("yyyy/MM/dd HH:mm:ss") + " AID：" + aid + Environment.NewLine);
                File.AppendAllText(logPath, dt.ToString("yyyy/MM/dd HH:mm:ss") + " ErrorMessage：" + ex.Message + Environment.NewLine);

                Console.WriteLine("{0} ", ex.Message);

                MessageBox.Show("permissionTicetの取得に失敗しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Drops the first and last characters before conversion, so a ticket string of length
            // 10 keeps characters 1 through 8. The bytes go to permissionTkt in the working
            // directory, where revoke() reads them.
            byte[] bytes = SMUtils.IntStringToByte(permissionTkt.Substring(1, permissionTkt.Length - 2));
            System.IO.File.WriteAllBytes("permissionTkt", bytes);
            //if there is any exception occours when making revocationTkt, nothing will be happened(and this is non-revoked condition).
            if (!revoke())
            {
                // The log gets a fixed content line here, since revoke() reports its own details
                // only in message boxes.
                DateTime dt = System.DateTime.Now;
                string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Mutoh\Spirit_License_Log";

                //ログを記録するディレクトリが存在しなかった場合は作成する
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                //共通のログの名前
                String commonLogFileName = @"\License_Error_Std_" + dt.ToString("yyyyMMddHHmmss") + ".log";

                //ファイルに出力するログのパス
                String logPath = folderPath + commonLogFileName;

                File.AppendAllText(logPath, dt.ToString("yyyy/MM/dd HH:mm:ss") + " EID：" + textEID.Text + Environment.NewLine);
                File.AppendAllText(logPath, dt.ToString("yyyy/MM/dd HH:mm:ss") + " AID：" + aid + Environment.NewLine);
                File.AppendAllText(logPath, dt.ToString("yyyy/MM/dd HH:mm:ss") + " Content：" + "210143:Failure in accessing the license or persistence store." + Environment.NewLine);

                MessageBox.Show("ライセンスの解除に失敗しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            //validation of the generated revocation ticket (検証コードの確認）
            string revoTkt = System.IO.File.ReadAllText("revocationTkt");
            // Submits the text of revocationTkt, as written by revoke(), as the revoke proof for
            // the same AID.
            client = new RestClient(textURL.Text + "activations/aId=" + aid + "/submitRevokeProofs");
            client.Authenticator = new HttpBasicAuthenticator(user, password);
            request = new RestRequest("", Method.POST);
            request.AddHeader("Content-type", "application/json");
            request.AddHeader("Accept", "application/json");


            request.AddJsonBody(new
            {
                revokeProofs = new
                {
                    revokeProof = new
                    {
                        revocation = revoTkt
                    }
                }
            });


            IRestResponse response;
            try
            {
                response = client.Execute(request);
                // Success means the status description is exactly "OK". Anything else logs the
                // response body and stops before local state is cleared.
                if (response.StatusDescription != "OK")
                {
                    //ライセンス取得エラー時はERRORログを取得してライセンス解除処理を中止
                    DateTime dt = System.DateTime.Now;
                    string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Mutoh\Spirit_License_Log";

                    //ログを記録するディレクトリが存在しなかった場合は作成する
                    if (!Directory.Exists(folderPath))
                    {
                        Directory.CreateDirectory(folderPath);
                    }

                    //共通のログの名前
                    String commonLogFileName = @"\License_Error_Std_" + dt.ToString("yyyyMMddHHmmss") + ".log";

                    //ファイルに出力するログのパス
                    String logPath = folderPath + commonLogFileName;

                    File.AppendAllText(logPath, dt.ToString("yyyy/MM/dd HH:mm:ss") + " EID：" + textEID.Text + Environment.NewLine);
                    File.AppendAllText(logPath, dt.ToString("yyyy/MM/dd HH:mm:ss") + " AID：" + aid + Environment.NewLine);
                    File.AppendAllText(logPath, dt.ToString("yyyy/MM/dd HH:mm:ss") + " Content：" + response.Content + Environment.NewLine);

                    MessageBox.Show("ライセンスの解除に失敗しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return;
                }
                Console.WriteLine(" ");
            }
            catch (Exception ex)
            {
                // Exceptions from the request itself are logged with their message instead of a
                // response body.
                DateTime dt = System.DateTime.Now;
                string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Mutoh\Spirit_License_Log";

                //ログを記録するディレクトリが存在しなかった場合は作成する
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                //共通のログの名前
                String commonLogFileName = @"\License_Error_Std_" + dt.ToString("yyyyMMddHHmmss") + ".log";

                //ファイルに出力するログのパス
                String logPath = folderPath + commonLogFileName;

                File.AppendAllText(logPath, dt.ToString("yyyy/MM/dd HH:mm:ss") + " EID：" + textEID.Text + Environment.NewLine);
                File.AppendAllText(logPath, dt.ToString("yyyy/MM/dd HH:mm:ss") + " AID：" + aid + Environment.NewLine);
                File.AppendAllText(logPath, dt.ToString("yyyy/MM/dd HH:mm:ss") + " ErrorMessage：" + ex.Message + Environment.NewLine);

                Console.WriteLine("{0} ", ex.Message);

                MessageBox.Show("ライセンスの解除に失敗しました。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Runs only after a successful submission. Every installed version's key is emptied
            // and its license files are deleted.
            this.unregistOneVersionLicense("2016");   //今までのライセンスを削除する
            this.unregistOneVersionLicense("2017");   //今までのライセンスを削除する
            this.unregistOneVersionLicense("2018");   //今までのライセンスを削除する
            this.unregistOneVersionLicense("2019");   //今までのライセンスを削除する
            this.unregistOneVersionLicense("2020");   //今までのライセンスを削除する
            this.unregistOneVersionLicense("2021");   //今までのライセンスを削除する
            this.unregistOneVersionLicense("2022");   //今までのライセンスを削除する
            this.unregistOneVersionLicense("2023");   //今までのライセンスを削除する
            this.unregistOneVersionLicense("2024");   //今までのライセンスを削除する
            this.unregistOneVersionLicense("2025");   //今までのライセンスを削除する

            //Revocation成功
            MessageBox.Show("ライセンスの解除を終了しました。本プログラムを終了します。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            Close();
        }

        /// <summary>
        /// Fires on every edit and on programmatic assignment. At exactly 36 characters it fetches
        /// the entitlement using the ID as credentials, shows the customer name and enables
        /// Activate. A failure shows an error and returns, leaving the buttons as they were. Any
        /// other length clears the customer name and disables both buttons, and only
        /// chkVersionLicense turns Revoke back on.
        /// </summary>
        private void textEID_TextChanged(object sender, EventArgs e)
        {
            if (textEID.Text.Length == 36)
            {
                //ログイン処理
                string user = "eId";
                string password = textEID.Text;
                var client = new RestClient(textURL.Text + "entitlements/eId=" + textEID.Text);
                client.Authenticator = new HttpBasicAuthenticator(user, password);
                var request = new RestRequest("", Method.GET);
                request.AddHeader("Content-type", "application/json");
                request.AddHeader("Accept", "application/json");

                try
                {
                    // get entitlement abstract
                    dynamic jsonResponse = JObject.Parse(client.Execute(request).Content);
                    textCustomerID.Text = (string)jsonResponse.entitlement.customer.name;
                }
                catch (Exception)
                {
                    MessageBox.Show("EMSサーバーに接続できません。ネットワーク環境をご確認ください。\n本プログラムを終了します。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                btnActivate.Enabled = true;
            }
            else
            {
                textCustomerID.Text = "";
                btnActivate.Enabled = false;
                btnRevoke.Enabled = false;
            }
        }

        /// <summary>
        /// Closes the form without changing any license state.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Returns true and asks the application to exit when a top-level window with the class
        /// name given to FindWindow exists. Callers return at once on true, since Application.Exit
        /// does not stop the method that called it.
        /// </summary>
        private bool existSpirit()
        {
            IntPtr spiritWindow = FindWindow("MDSpt04MainClass", null);
            if (spiritWindow != IntPtr.Zero)
            {
                MessageBox.Show("M-Draf Spirit が起動しているため、ライセンス操作を中止しました。\nM-Draf Spirit を終了し、再度ライセンス操作を行って下さい。", "ライセンスメンテナンスツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                System.Windows.Forms.Application.Exit();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Passing null as the window name matches on class name alone; the call returns
        /// IntPtr.Zero when no window matches.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Creates and lays out the controls and wires the events: btnRevoke runs btnDelete_Click,
        /// btnActivate runs btnRegist_Click, and Load runs Form1_Load. The server URL, port, AID
        /// box and status label are hidden. The URL box's default text is replaced in the
        /// constructor when the environment variable is set, and both license buttons start
        /// disabled.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.btnRevoke = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textEID = new System.Windows.Forms.TextBox();
            this.textCustomerID = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textURL = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textPort = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.btnActivate = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.textAID = new System.Windows.Forms.TextBox();
            this.textLockCode = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.BackColor = System.Drawing.SystemColors.MenuText;
            this.textBox1.ForeColor = System.Drawing.Color.Lime;
            this.textBox1.Location = new System.Drawing.Point(374, 9);
            this.textBox1.Margin = new System.Windows.Forms.Padding(2);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox1.Size = new System.Drawing.Size(472, 328);
            this.textBox1.TabIndex = 2;
            // 
            // btnRevoke
            // 
            this.btnRevoke.Enabled = false;
            this.btnRevoke.Location = new System.Drawing.Point(20, 134);
            this.btnRevoke.Margin = new System.Windows.Forms.Padding(2);
            this.btnRevoke.Name = "btnRevoke";
            this.btnRevoke.Size = new System.Drawing.Size(82, 49);
            this.btnRevoke.TabIndex = 3;
            this.btnRevoke.Text = "解除";
            this.btnRevoke.UseVisualStyleBackColor = true;
            this.btnRevoke.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(18, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(84, 12);
            this.label1.TabIndex = 4;
            this.label1.Text = "Entitlement ID :";
            // 
            // textEID
            // 
            this.textEID.Location = new System.Drawing.Point(108, 17);
            this.textEID.MaxLength = 40;
            this.textEID.Name = "textEID";
            this.textEID.Size = new System.Drawing.Size(234, 19);
            this.textEID.TabIndex = 1;
            this.textEID.TextChanged += new System.EventHandler(this.textEID_TextChanged);
            // 
            // textCustomerID
            // 
            this.textCustomerID.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.textCustomerID.Location = new System.Drawing.Point(108, 55);
            this.textCustomerID.MaxLength = 40;
            this.textCustomerID.Name = "textCustomerID";
            this.textCustomerID.Size = new System.Drawing.Size(234, 19);
            this.textCustomerID.TabIndex = 2;
            this.textCustomerID.TabStop = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(18, 58);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(75, 12);
            this.label2.TabIndex = 6;
            this.label2.Text = "Customer ID :";
            // 
            // textURL
            // 
            this.textURL.Location = new System.Drawing.Point(457, 368);
            this.textURL.MaxLength = 80;
            this.textURL.Name = "textURL";
            this.textURL.Size = new System.Drawing.Size(381, 19);
            this.textURL.TabIndex = 9;
            this.textURL.Text = "https://ems-tenant.example:443/ems/api/v5/";
            this.textURL.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(372, 375);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(79, 12);
            this.label3.TabIndex = 8;
            this.label3.Text = "Sentinel EMS :";
            this.label3.Visible = false;
            // 
            // textPort
            // 
            this.textPort.Location = new System.Drawing.Point(416, 342);
            this.textPort.MaxLength = 40;
            this.textPort.Name = "textPort";
            this.textPort.Size = new System.Drawing.Size(35, 19);
            this.textPort.TabIndex = 11;
            this.textPort.Text = "443";
            this.textPort.Visible = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(378, 345);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(32, 12);
            this.label4.TabIndex = 10;
            this.label4.Text = "Port :";
            this.label4.Visible = false;
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);
            this.toolStripStatusLabel1.Visible = false;
            // 
            // statusStrip1
            // 
            this.statusStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 189);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(359, 22);
            this.statusStrip1.TabIndex = 12;
            // 
            // btnActivate
            // 
            this.btnActivate.Enabled = false;
            this.btnActivate.Location = new System.Drawing.Point(140, 134);
            this.btnActivate.Margin = new System.Windows.Forms.Padding(2);
            this.btnActivate.Name = "btnActivate";
            this.btnActivate.Size = new System.Drawing.Size(95, 49);
            this.btnActivate.TabIndex = 0;
            this.btnActivate.Text = "登録";
            this.btnActivate.UseVisualStyleBackColor = true;
            this.btnActivate.Click += new System.EventHandler(this.btnRegist_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(260, 134);
            this.button1.Margin = new System.Windows.Forms.Padding(2);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(82, 49);
            this.button1.TabIndex = 5;
            this.button1.Text = "終了";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // textAID
            // 
            this.textAID.Location = new System.Drawing.Point(108, 228);
            this.textAID.Name = "textAID";
            this.textAID.Size = new System.Drawing.Size(234, 19);
            this.textAID.TabIndex = 15;
            this.textAID.Visible = false;
            // 
            // textLockCode
            // 
            this.textLockCode.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.textLockCode.Location = new System.Drawing.Point(108, 93);
            this.textLockCode.MaxLength = 40;
            this.textLockCode.Name = "textLockCode";
            this.textLockCode.Size = new System.Drawing.Size(234, 19);
            this.textLockCode.TabIndex = 16;
            this.textLockCode.TabStop = false;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(18, 96);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(61, 12);
            this.label5.TabIndex = 17;
            this.label5.Text = "LockCode :";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label6.Location = new System.Drawing.Point(15, 195);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(139, 12);
            this.label6.TabIndex = 18;
            this.label6.Text = "Spirit 2025 LMT";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(359, 211);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.textLockCode);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.textAID);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.btnActivate);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.textPort);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.textURL);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textCustomerID);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textEID);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnRevoke);
            this.Controls.Add(this.textBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.Text = "セキュリティメンテナンスツール（スタンドアロン用）";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Disposes the components container only when disposing and when it exists, then lets the
        /// base form release its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }

}
