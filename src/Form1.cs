/*
 * Checks the registry, through RegeditHelper, for three runtimes: 32-bit VC++ 2013, 64-bit VC++
 * 2013 and .NET 4.5.2. If all three are present the form closes. Otherwise a background thread
 * runs the missing installers silently, one after another. Meanwhile timer1 moves the progress bar
 * on the UI thread. Once the thread sets installFinish, the tick handler calls ReadLogFile. It
 * reads the installer logs to decide between a restart prompt, a failure message or just closing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.IO;

namespace MideTix
{
    public partial class Form1 : Form
    {
        private static string CmdPath = @"C:\Windows\System32\cmd.exe";

        public string sPgmArgs;
        /// <summary>
        /// Written by the install thread after its last installer exits and polled by timer1_Tick,
        /// which only then reads the logs.
        /// </summary>
        private bool installFinish = false;
        private string installName;
        // Logs of the installers started by this run; ReadLogFile skips any left by an earlier run.
        private List<string> installLogs = new List<string>();

        public Form1()
        {
            InitializeComponent();

        }

        private void Form1_Load(object sender, EventArgs e)
        {

            if (RegeditHelper.ExistVC2013() && RegeditHelper.ExistNet452() && RegeditHelper.ExistVC201364())
            {
                Close();
                return;
            }

            // Each missing package adds 33, so Maximum is 33, 66 or 99; zero cannot reach this
            // point because of the early return above.
            pbInstallBar.Maximum =0;

            if (!RegeditHelper.ExistVC2013())
             pbInstallBar.Maximum += 33;


            if (!RegeditHelper.ExistVC201364())
                pbInstallBar.Maximum += 33;


            if (!RegeditHelper.ExistNet452())
                pbInstallBar.Maximum += 33;

            // Installers run off the UI thread because ProStartExe blocks in WaitForExit until
            // each one exits.
            Thread st = new Thread(InstallSoftware);
            st.Name = "installSoftWare";
            st.Start();

            timer1.Start();
          
        }
        private void ProStartExe(string fileName,string logName)
        {
            ProcessStartInfo processInfo = new ProcessStartInfo();
            processInfo.FileName =fileName;
            processInfo.WorkingDirectory = Application.StartupPath;
            // Logs go to EnvLog in the parent of the startup folder; with startup folder
            // C:\App\bin, NetLog is written to C:\App\EnvLog\NetLog.txt.
            processInfo.Arguments = string.Format("/Q /norestart /log \"{0}\\{1}.txt\"", Path.GetDirectoryName(Application.StartupPath)+"\\EnvLog",logName);
            // The name is recorded before the process starts, so the log is looked for even if the
            // installer exits early.
            installLogs.Add(logName);
            Process process= Process.Start(processInfo);
            process.WaitForExit();
            process.Dispose();
        }
        /// <summary>
        /// Rechecks the registry before each installer and runs them in this order: x86, x64, .NET.
        /// </summary>
        private void InstallSoftware()
        {
            string exePath;

            if (!RegeditHelper.ExistVC2013())
            {
                exePath =Application.StartupPath + "\\VC_2013.86.exe";
                this.installName = "VC++ 2013";
                ProStartExe(exePath,"VC201386Log");               
            }

            if (!RegeditHelper.ExistVC201364())
            {
                exePath = Application.StartupPath +"\\VC_2013.64.exe";
                this.installName = "VC++ 201364";
                ProStartExe(exePath, "VC201364Log");
                
            }

            if (!RegeditHelper.ExistNet452())
            {
                exePath =Application.StartupPath+ "\\NDP452.exe";
                this.installName = ".net framework 4.5.2";
                ProStartExe(exePath, "NetLog");
            }
            installFinish = true;
        }

        /// <summary>
        /// Each 5-second tick adds 2 but stops at Maximum-1, so the bar reaches full only when
        /// installFinish is set; with Maximum 66 it climbs 0, 2 … 64, then holds at 65.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (installFinish)
            {
                pbInstallBar.Value = pbInstallBar.Maximum;
                labDoingName.Text ="系统安装完成";
                timer1.Stop();
                ReadLogFile();
                return;
            }
            int v = pbInstallBar.Value;
            v = v + 2;
            if (v >= pbInstallBar.Maximum)
                v = pbInstallBar.Maximum-1;
            this.pbInstallBar.Value = v;
        }
        /// <summary>
        /// For each log this run produced, sets needRestart on a reboot-pending result; a VC exit
        /// code 0x17 shows the unsupported message and closes at once, skipping the restart prompt.
        /// </summary>
        private void ReadLogFile()
        {
            bool needRestart = false;
            string fileName = Path.GetDirectoryName(Application.StartupPath) + "\\EnvLog\\NetLog.txt";

            if (installLogs.Contains("NetLog") && File.Exists(fileName))
            {
                string[] stringArr = File.ReadAllLines(fileName);             
                // Only the final two lines are examined, joined with no separator between them.
                string txt = stringArr[stringArr.Length-2]+stringArr[stringArr.Length-1];
                if (txt.Contains("successfully with success code"))
                {
                    if (txt.Contains("0x80070BC2") || txt.Contains("请求的操作成功。直到重新启动系统前更改将不会生效"))
                    {
                        needRestart = true;
                  
                    }
                }
               
            }

             fileName = Path.GetDirectoryName(Application.StartupPath) + "\\EnvLog\\VC201386Log.txt";

            if (installLogs.Contains("VC201386Log") && File.Exists(fileName))
            {
                string[] stringArr = File.ReadAllLines(fileName);
                string txt = stringArr[stringArr.Length - 2] + stringArr[stringArr.Length - 1];
                // An exit code of 0x0, or a pending restart, counts as success; any other result
                // is checked only for 0x17.
                if (txt.Contains("Exit code: 0x0,")||txt.Contains("restarting: Yes"))
                {
                    if (txt.Contains("restarting: Yes"))
                    {
                        needRestart = true;
                    }
                    
                }
                else
                {
                    if (txt.Contains("Exit code: 0x17,"))
                    {
                        MessageBox.Show("系统不支持VC++2013！");
                        Close();
                        return;
                    }
                }

            }

             fileName = Path.GetDirectoryName(Application.StartupPath) + "\\EnvLog\\VC201364Log.txt";

            if (installLogs.Contains("VC201364Log") && File.Exists(fileName))
            {
                string[] stringArr = File.ReadAllLines(fileName);
                string txt = stringArr[stringArr.Length - 2] + stringArr[stringArr.Length - 1];
                if (txt.Contains("Exit code: 0x0,")||txt.Contains("restarting: Yes"))
                {
                    if (txt.Contains("restarting: Yes"))
                    {
                        needRestart = true;
                    }
                }
                else
                {
                    if (txt.Contains("Exit code: 0x17,"))
                    {
                        MessageBox.Show("系统不支持VC++2013！");
                        Close();
                        return;
                    }
                }

            }
          
            if (needRestart)
            {

                // Answering Yes schedules a reboot in 5 seconds through shutdown /r /t 5.
                DialogResult dr = MessageBox.Show("环境安装完成，直到重新启动系统前更改将不会生效，是否在5秒后重启", "系统重启", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (dr == DialogResult.Yes)
                {
                    Process.Start("shutdown", "/r /t 5");
                }

            }
            else
            {
               
                // With no restart pending, the registry is checked again, and if any runtime is
                // still missing a message asks the user to run the packages manually.
                if (!( RegeditHelper.ExistVC2013() && RegeditHelper.ExistNet452() && RegeditHelper.ExistVC201364()))
                {
                    MessageBox.Show("环境安装失败，请手动运行安装包");
                }

            }
            Close();
        }

        

    }
}
