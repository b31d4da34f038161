/*
 * Lets the user reorder columns and toggle their visibility through three arrays that the caller
 * fills before showing the form. ColumnName and ColumnVisible are indexed by original column
 * number, while ColumnOrder[i] gives the column shown at row i. Load builds one checkable row per
 * column in display order. Up and Down swap the contents of two adjacent rows and their
 * ColumnOrder entries but leave the ListViewItem objects in place, so row i and ColumnOrder[i]
 * stay matched. OK copies the check boxes back into ColumnVisible.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ProcessViewWinApp
{
	/// <summary>
	/// カラム設定用の列挙制御フォーム
	/// </summary>
	public class frmColumnSetting : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button cbOK;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListView lvwProcessColumn;
		private System.Windows.Forms.Button cbUp;
		private System.Windows.Forms.Button cbDown;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// All three arrays must be set before the form loads, and ColumnOrder and ColumnVisible
		/// need at least as many entries as ColumnName.
		/// </summary>
		public string[] ColumnName = null;
		public bool[]  ColumnVisible = null;
		/// <summary>
		/// Rewritten in place by every move, whether or not OK is pressed later; ColumnVisible
		/// changes only in cbOK_Click.
		/// </summary>
		public int[] ColumnOrder = null;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public frmColumnSetting()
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
			this.cbOK = new System.Windows.Forms.Button();
			this.lvwProcessColumn = new System.Windows.Forms.ListView();
			this.label1 = new System.Windows.Forms.Label();
			this.cbUp = new System.Windows.Forms.Button();
			this.cbDown = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// cbOK
			// 
			this.cbOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbOK.Location = new System.Drawing.Point(216, 224);
			this.cbOK.Name = "cbOK";
			this.cbOK.Size = new System.Drawing.Size(72, 24);
			this.cbOK.TabIndex = 0;
			this.cbOK.Text = "OK";
			this.cbOK.Click += new System.EventHandler(this.cbOK_Click);
			// 
			// lvwProcessColumn
			// 
			this.lvwProcessColumn.CheckBoxes = true;
			this.lvwProcessColumn.FullRowSelect = true;
			this.lvwProcessColumn.GridLines = true;
			this.lvwProcessColumn.HideSelection = false;
			this.lvwProcessColumn.Location = new System.Drawing.Point(8, 24);
			this.lvwProcessColumn.MultiSelect = false;
			this.lvwProcessColumn.Name = "lvwProcessColumn";
			this.lvwProcessColumn.Size = new System.Drawing.Size(248, 184);
			this.lvwProcessColumn.TabIndex = 1;
			this.lvwProcessColumn.View = System.Windows.Forms.View.Details;
			this.lvwProcessColumn.SelectedIndexChanged += new System.EventHandler(this.lvwProcessColumn_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(280, 16);
			this.label1.TabIndex = 2;
			this.label1.Text = "Process Column";
			// 
			// cbUp
			// 
			this.cbUp.Enabled = false;
			this.cbUp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbUp.Location = new System.Drawing.Point(264, 72);
			this.cbUp.Name = "cbUp";
			this.cbUp.Size = new System.Drawing.Size(24, 29);
			this.cbUp.TabIndex = 3;
			this.cbUp.Text = "↑";
			this.cbUp.Click += new System.EventHandler(this.cbUp_Click);
			// 
			// cbDown
			// 
			this.cbDown.Enabled = false;
			this.cbDown.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbDown.Location = new System.Drawing.Point(264, 136);
			this.cbDown.Name = "cbDown";
			this.cbDown.Size = new System.Drawing.Size(24, 29);
			this.cbDown.TabIndex = 4;
			this.cbDown.Text = "↓";
			this.cbDown.Click += new System.EventHandler(this.cbDown_Click);
			// 
			// frmColumnSetting
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(296, 255);
			this.Controls.Add(this.cbDown);
			this.Controls.Add(this.cbUp);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lvwProcessColumn);
			this.Controls.Add(this.cbOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmColumnSetting";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Column Setting";
			this.Load += new System.EventHandler(this.frmColumnSetting_Load);
			this.ResumeLayout(false);

		}
		/// <summary>
		/// フォームオープン時に呼ばれる
		/// </summary>
		private void frmColumnSetting_Load(
			object sender, System.EventArgs e)
		{
			this.lvwProcessColumn.Columns.Add("No", 48, HorizontalAlignment.Left);
			this.lvwProcessColumn.Columns.Add("Name", 128, HorizontalAlignment.Left);
			int total1 = this.ColumnName.Length;
			for(int i = 0; i < total1; i++){
				int nPos = this.ColumnOrder[i];
				ListViewItem wkItmTmp = null;
				// The No column shows the original column index in two digits, e.g. column 3 shows
				// "03", and it moves with its row.
				wkItmTmp = new ListViewItem(nPos.ToString("00"));
				wkItmTmp.SubItems.Add(ColumnName[nPos]);
				wkItmTmp.Checked = ColumnVisible[nPos];
				this.lvwProcessColumn.Items.Add(wkItmTmp);
			}
		}
		/// <summary>
		/// OKボタンクリックイベント
		/// </summary>
		private void cbOK_Click(object sender, System.EventArgs e)
		{
			int total1 = this.ColumnName.Length;
			for(int i = 0; i < total1; i++){
				ListViewItem wkItmTmp = this.lvwProcessColumn.Items[i];
				// Row i holds column ColumnOrder[i], so its check box maps back through that
				// index.
				ColumnVisible[ColumnOrder[i]] = wkItmTmp.Checked;
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
		/// <summary>
		/// 項目選択時にそれに合わせて、上下ボタンを制御する
		/// </summary>
		private void lvwProcessColumn_SelectedIndexChanged(
			object sender, System.EventArgs e)
		{
			// When nothing is selected, both buttons are off; a single row moves neither way.
			int nSelNum = getSelectedIndex();
			// Checked before nSelNum is used, because getSelectedIndex returns 0 when nothing is
			// selected.
			if (this.lvwProcessColumn.SelectedItems.Count == 0){
				this.cbUp.Enabled = false;
				this.cbDown.Enabled = false;
			} else if (nSelNum == 0){
				this.cbUp.Enabled = false;
				this.cbDown.Enabled = (this.lvwProcessColumn.Items.Count > 1);
			} else if (nSelNum == (this.lvwProcessColumn.Items.Count - 1)) {
				this.cbUp.Enabled = true;
				this.cbDown.Enabled = false;
			} else {
				this.cbUp.Enabled = true;
				this.cbDown.Enabled = true;
			}
		}
		/// <summary>
		/// ひとつあげるボタンクリック
		/// </summary>
		private void cbUp_Click(object sender, System.EventArgs e)
		{
			int nSelNum = getSelectedIndex();
			// The button states keep the first row from being moved up, so nTgtNum is at least 0.
			int nTgtNum = nSelNum - 1;
			ListViewItem wkLviSrc = this.lvwProcessColumn.Items[nSelNum];
			ListViewItem wkLviDst = this.lvwProcessColumn.Items[nTgtNum];
			swapLvi(wkLviSrc, wkLviDst);
			wkLviSrc.Selected = false;
			// Moving the selection raises SelectedIndexChanged, which resets both buttons for the
			// new position.
			wkLviDst.Selected = true;
		}
		/// <summary>
		/// ひとつさげるボタンクリック
		/// </summary>
		private void cbDown_Click(object sender, System.EventArgs e)
		{
			int nSelNum = getSelectedIndex();
			int nTgtNum = nSelNum + 1;
			ListViewItem wkLviSrc = this.lvwProcessColumn.Items[nSelNum];
			ListViewItem wkLviDst = this.lvwProcessColumn.Items[nTgtNum];
			swapLvi(wkLviSrc, wkLviDst);
			wkLviSrc.Selected = false;
			wkLviDst.Selected = true;
		}
		/// <summary>
		/// リストビューコントロールから選択したインデックスを返却する
		/// </summary>
		private int getSelectedIndex(){

			int nSelNum = 0;
			for (int i = 0; i < this.lvwProcessColumn.Items.Count; i++)
			{
				if (this.lvwProcessColumn.Items[i].Selected)
				{
					nSelNum = i;
					break;
				}
			}
			return nSelNum;
		}
		/// <summary>
		/// リストビューアイテムの入れ替えを実行する（下準備）
		/// </summary>
		private void swapLvi(ListViewItem lvi1, ListViewItem lvi2){
			/* ・データエリアInt値の入れ替え */
			int nTmp1 = 0;
			/* ・データエリア編集用 */
			string stTmp1 = "";
			/* ・データエリア編集用 */
			bool bTmp1 = false;
			/* 列順序入れ替え */
			nTmp1 = this.ColumnOrder[lvi1.Index];
			// Indexes are read before any text changes. With ColumnOrder {0,1,2}, moving row 2 up
			// gives {0,2,1}, and the rows show 00, 02, 01.
			this.ColumnOrder[lvi1.Index] = this.ColumnOrder[lvi2.Index];
			this.ColumnOrder[lvi2.Index] = nTmp1;
			/* No列 */
			bTmp1 = lvi1.Checked;
			lvi1.Checked = lvi2.Checked;
			lvi2.Checked = bTmp1;
			/* No列 */
			int total1 = lvi1.SubItems.Count;
			// Swaps every sub-item, including the No text at index 0, which relies on both rows
			// having the two sub-items Load gives them.
			for (int i = 0; i < total1; i++){
				stTmp1 = lvi1.SubItems[i].Text;
				lvi1.SubItems[i].Text = lvi2.SubItems[i].Text;
				lvi2.SubItems[i].Text = stTmp1;
			}
		}
	}
}
