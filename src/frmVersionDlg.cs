/*
 * Shows an about dialog: the constructor builds a fixed-size dialog of labels, a read-only
 * multiline text box and OK/Cancel buttons whose DialogResult values close it when shown modally,
 * and the Load handler then replaces the text box's placeholder with a usage notice.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ProcessViewWinApp
{
	/// <summary>
	/// Version情報表示用ダイアログ
	/// </summary>
	public class frmVersionDlg : Form
	{
		#region プロパティ

		/// <summary>
		///		Label
		/// </summary>
		private Label label1;

		/// <summary>
		///		Label
		/// </summary>
		private Label label2;

		/// <summary>
		///		Label
		/// </summary>
		private Label label3;

		/// <summary>
		///		Label
		/// </summary>
		private Label label4;

		/// <summary>
		///		OKボタン
		/// </summary>
		public Button cbOK;

		/// <summary>
		///		TextBox
		/// </summary>
		private TextBox textBox1;

		/// <summary>
		///		Label
		/// </summary>
		private Label label5;

		/// <summary>
		///		キャンセルボタン
		/// </summary>
		public Button cbCancel;

		/// <summary>
		///		Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region コンストラクタ
		/// <summary>
		///	コンストラクタ
		/// </summary>
		public frmVersionDlg()
		{
			// Creates and lays out every control, which must happen before Load writes into
			// textBox1.
			InitializeComponent();
		}
		#endregion

		#region メソッド

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Components are released only when disposing is true, not on a finalizer call.
			if( disposing )
			{
				// components stays null unless something assigns it, so it is checked first.
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new Label();
			this.label2 = new Label();
			this.label3 = new Label();
			this.label4 = new Label();
			this.cbOK = new Button();
			this.textBox1 = new TextBox();
			this.cbCancel = new Button();
			this.label5 = new Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.FlatStyle = FlatStyle.Popup;
			this.label1.Font = new Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Bold, GraphicsUnit.Point, ( (Byte)( 128 ) ) );
			this.label1.Location = new Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new Size(312, 24);
			this.label1.TabIndex = 0;
			this.label1.Text = "Process Info Viewer";
			this.label1.TextAlign = ContentAlignment.BottomCenter;
			// 
			// label2
			// 
			this.label2.FlatStyle = FlatStyle.Popup;
			this.label2.Location = new Point(8, 48);
			this.label2.Name = "label2";
			this.label2.Size = new Size(312, 16);
			this.label2.TabIndex = 1;
			this.label2.Text = "Version 1.3.0.0";
			this.label2.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// label3
			// 
			this.label3.FlatStyle = FlatStyle.Popup;
			this.label3.Location = new Point(9, 72);
			this.label3.Name = "label3";
			this.label3.Size = new Size(312, 16);
			this.label3.TabIndex = 2;
			this.label3.Text = "Copyright (C) 2007  Sample Author";
			this.label3.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// label4
			// 
			this.label4.FlatStyle = FlatStyle.Popup;
			this.label4.Font = new Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ( (Byte)( 128 ) ) );
			this.label4.Location = new Point(9, 96);
			this.label4.Name = "label4";
			this.label4.Size = new Size(312, 16);
			this.label4.TabIndex = 3;
			this.label4.Text = "このアプリケーションは、.NET 1.1 Runtimeが必要です。";
			this.label4.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// cbOK
			// 
			this.cbOK.DialogResult = DialogResult.OK;
			this.cbOK.FlatStyle = FlatStyle.Popup;
			this.cbOK.Location = new Point(136, 216);
			this.cbOK.Name = "cbOK";
			this.cbOK.Size = new Size(88, 24);
			this.cbOK.TabIndex = 5;
			this.cbOK.Text = "OK";
			// 
			// textBox1
			// 
			this.textBox1.Location = new Point(8, 152);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.ScrollBars = ScrollBars.Vertical;
			this.textBox1.Size = new Size(312, 56);
			this.textBox1.TabIndex = 6;
			this.textBox1.Text = "textBox1";
			// 
			// cbCancel
			// 
			this.cbCancel.DialogResult = DialogResult.Cancel;
			this.cbCancel.FlatStyle = FlatStyle.Popup;
			this.cbCancel.Location = new Point(232, 216);
			this.cbCancel.Name = "cbCancel";
			this.cbCancel.Size = new Size(88, 24);
			this.cbCancel.TabIndex = 7;
			this.cbCancel.Text = "Cancel";
			// 
			// label5
			// 
			this.label5.FlatStyle = FlatStyle.Popup;
			this.label5.Font = new Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ( (Byte)( 128 ) ) );
			this.label5.Location = new Point(9, 136);
			this.label5.Name = "label5";
			this.label5.Size = new Size(312, 16);
			this.label5.TabIndex = 8;
			this.label5.Text = "必ずお読みください。";
			this.label5.TextAlign = ContentAlignment.BottomCenter;
			// 
			// frmVersionDlg
			// 
			this.AutoScaleBaseSize = new Size(5, 12);
			this.ClientSize = new Size(330, 247);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.cbCancel);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.cbOK);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmVersionDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "About Version";
			this.Load += new System.EventHandler(this.frmVersionDlg_Load);
			this.ResumeLayout(false);
		}

		/// <summary>
		///		ダイアログロード時
		/// </summary>
		/// <param name="sender">送信側</param>
		/// <param name="e">受け取ったパラメータ</param>
		private void frmVersionDlg_Load(object sender, EventArgs e)
		{
			// Plain assignment discards the designer placeholder "textBox1", then each += appends;
			// the "\r\n" pairs make the line breaks.
			this.textBox1.Text = "このアプリケーションはフリーウェアです。";
			this.textBox1.Text += "\r\n";
			this.textBox1.Text += "動作は確認していますが、動作結果は一切の責任・負債を負いません。使用される方の責任においてご使用ください。なにか不具合等が発生した場合は速やかに使用を中止されることをお勧めします。";
			this.textBox1.Text += "\r\n";
			this.textBox1.Text += "転載・複写は自由に行えます。転載の際、作者宛にメールにてご連絡頂きますようお願いします。";
			this.textBox1.Text += "\r\n";
			this.textBox1.Text += "使用方法等に関する質問は可能な限りご返答しますが、返答は期待しないようお願いします。";
		}
		#endregion
	}
}
