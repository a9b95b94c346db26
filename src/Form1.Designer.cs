using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace MideTix
{
    partial class Form1
    {
      
        private IContainer components = null;

       
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.pbInstallBar = new System.Windows.Forms.ProgressBar();
            this.labDoingName = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // pbInstallBar
            // 
            this.pbInstallBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pbInstallBar.Location = new System.Drawing.Point(0, 40);
            this.pbInstallBar.Name = "pbInstallBar";
            this.pbInstallBar.Size = new System.Drawing.Size(377, 48);
            this.pbInstallBar.Step = 5;
            this.pbInstallBar.TabIndex = 0;
            // 
            // labDoingName
            // 
            this.labDoingName.AutoSize = true;
            this.labDoingName.Font = new System.Drawing.Font("宋体", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labDoingName.ForeColor = System.Drawing.Color.CornflowerBlue;
            this.labDoingName.Location = new System.Drawing.Point(12, 9);
            this.labDoingName.Name = "labDoingName";
            this.labDoingName.Size = new System.Drawing.Size(130, 15);
            this.labDoingName.TabIndex = 9;
            this.labDoingName.Text = "正在安装环境...";
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 5000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(377, 88);
            this.ControlBox = false;
            this.Controls.Add(this.pbInstallBar);
            this.Controls.Add(this.labDoingName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "安装环境";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private ProgressBar pbInstallBar;
        private Label labDoingName;
        private Timer timer1;
    }
}
