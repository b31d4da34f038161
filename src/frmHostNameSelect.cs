/*
 * Asks for a host name and fills HostResult only when OK is pressed and the name resolves through
 * DNS, or when the box is left empty. Cancel closes through its DialogResult and leaves HostResult
 * unchanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;

namespace ProcessViewWinApp
{
	/// <summary>
	/// 対象ホスト文字列接続先入力用フォーム
	/// </summary>
	public class frmHostNameSelect : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ComboBox cboHostName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button cbOK;
		private System.Windows.Forms.Button cbCancel;
		private System.Windows.Forms.Label label2;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// 返却文字列
		/// </summary>
		public string HostResult = "";
		/// <summary>
		/// シンプルなコンストラクタ
		/// </summary>
		public frmHostNameSelect()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.cboHostName = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cbOK = new System.Windows.Forms.Button();
			this.cbCancel = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// cboHostName
			// 
			this.cboHostName.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.cboHostName.Location = new System.Drawing.Point(16, 24);
			this.cboHostName.Name = "cboHostName";
			this.cboHostName.Size = new System.Drawing.Size(264, 20);
			this.cboHostName.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(264, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "ホスト名を入力(ローカルホストの場合は空に)";
			// 
			// cbOK
			// 
			this.cbOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbOK.Location = new System.Drawing.Point(96, 128);
			this.cbOK.Name = "cbOK";
			this.cbOK.Size = new System.Drawing.Size(80, 24);
			this.cbOK.TabIndex = 7;
			this.cbOK.Text = "OK";
			this.cbOK.Click += new System.EventHandler(this.cbOK_Click);
			// 
			// cbCancel
			// 
			this.cbCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cbCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbCancel.Location = new System.Drawing.Point(192, 128);
			this.cbCancel.Name = "cbCancel";
			this.cbCancel.Size = new System.Drawing.Size(80, 24);
			this.cbCancel.TabIndex = 8;
			this.cbCancel.Text = "Cancel";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 64);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(264, 48);
			this.label2.TabIndex = 9;
			this.label2.Text = "エラーになる場合は、エクスプローラで対象のホストを検索・ログインしてみてください。";
			// 
			// frmHostNameSelect
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(292, 159);
			this.ControlBox = false;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cbCancel);
			this.Controls.Add(this.cbOK);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cboHostName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmHostNameSelect";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Change Host";
			this.ResumeLayout(false);
		}
		/// <summary>
		/// OKイベント時に、画面データをチェックして、OKならデータを返却して、
		/// 正常の場合はフォームを閉じる
		/// </summary>
		private void cbOK_Click(object sender, System.EventArgs e)
		{
			string st = this.cboHostName.Text;
			if (st != ""){
				IPHostEntry iphs = null;
				try{
					iphs = Dns.GetHostByName(cboHostName.Text);
				}catch (Exception ex){
					Console.WriteLine("{0}", ex);
				}
				// A lookup that throws is logged and leaves iphs null, so every failure shows the
				// same message and keeps the dialog open.
				if (iphs == null){
					MessageBox.Show(
						this,
						"No such host or cannot avaliable ",
						"", 
						MessageBoxButtons.OK, 
						MessageBoxIcon.Error);
					return;
				}
			}
			// The text as typed is returned, not the resolved address or canonical name.
			this.HostResult = this.cboHostName.Text;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
