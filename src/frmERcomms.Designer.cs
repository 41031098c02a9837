using System.Drawing;
using System.Windows.Forms;

namespace ERcomms
{
    partial class frmERcomms
    {
        private System.ComponentModel.IContainer components = null;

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
            this.rdoSerial = new RadioButton();
            this.rdoEthernet = new RadioButton();
            this.btnOpen = new Button();
            this.btnClose = new Button();
            this.lblAddress = new Label();
            this.txtAddress = new TextBox();
            this.lblPort = new Label();
            this.txtPort = new TextBox();
            this.txtData = new TextBox();
            this.btnSend = new Button();
            this.txtLog = new TextBox();
            this.SuspendLayout();

            this.rdoSerial.Location = new Point(12, 12);
            this.rdoSerial.Name = "rdoSerial";
            this.rdoSerial.Size = new Size(65, 24);
            this.rdoSerial.TabIndex = 0;
            this.rdoSerial.Text = "Serial";

            this.rdoEthernet.Checked = true;
            this.rdoEthernet.Location = new Point(80, 12);
            this.rdoEthernet.Name = "rdoEthernet";
            this.rdoEthernet.Size = new Size(80, 24);
            this.rdoEthernet.TabIndex = 1;
            this.rdoEthernet.TabStop = true;
            this.rdoEthernet.Text = "Ethernet";

            this.btnOpen.Location = new Point(304, 10);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new Size(75, 25);
            this.btnOpen.TabIndex = 6;
            this.btnOpen.Text = "Open";
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);

            this.btnClose.Location = new Point(385, 10);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 25);
            this.btnClose.TabIndex = 7;
            this.btnClose.Text = "Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);

            this.lblAddress.AutoSize = true;
            this.lblAddress.Location = new Point(12, 47);
            this.lblAddress.Name = "lblAddress";
            this.lblAddress.TabIndex = 2;
            this.lblAddress.Text = "Port name or IP address";

            this.txtAddress.Location = new Point(160, 44);
            this.txtAddress.Name = "txtAddress";
            this.txtAddress.Size = new Size(120, 20);
            this.txtAddress.TabIndex = 3;

            this.lblPort.AutoSize = true;
            this.lblPort.Location = new Point(290, 47);
            this.lblPort.Name = "lblPort";
            this.lblPort.TabIndex = 4;
            this.lblPort.Text = "Baud or TCP port";

            this.txtPort.Location = new Point(400, 44);
            this.txtPort.Name = "txtPort";
            this.txtPort.Size = new Size(60, 20);
            this.txtPort.TabIndex = 5;
            this.txtPort.Text = Constants.NR_IP_PORT.ToString();

            this.txtData.Location = new Point(12, 78);
            this.txtData.Name = "txtData";
            this.txtData.Size = new Size(367, 20);
            this.txtData.TabIndex = 8;

            this.btnSend.Location = new Point(385, 76);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new Size(75, 25);
            this.btnSend.TabIndex = 9;
            this.btnSend.Text = "Send";
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);

            this.txtLog.Location = new Point(12, 110);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = ScrollBars.Vertical;
            this.txtLog.Size = new Size(448, 240);
            this.txtLog.TabIndex = 10;

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(472, 362);
            this.Controls.Add(this.rdoSerial);
            this.Controls.Add(this.rdoEthernet);
            this.Controls.Add(this.lblAddress);
            this.Controls.Add(this.txtAddress);
            this.Controls.Add(this.lblPort);
            this.Controls.Add(this.txtPort);
            this.Controls.Add(this.btnOpen);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.txtData);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.txtLog);
            this.Name = "frmERcomms";
            this.Text = "ERcomms";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private RadioButton rdoSerial;
        private RadioButton rdoEthernet;
        private Button btnOpen;
        private Button btnClose;
        private Label lblAddress;
        private TextBox txtAddress;
        private Label lblPort;
        private TextBox txtPort;
        private TextBox txtData;
        private Button btnSend;
        public TextBox txtLog;
    }
}
