/*
 * Shows one text box: OK, or Enter through AcceptButton, copies its text into m_filename and sets
 * m_filename_valid before closing, while Cancel, Escape or the close box close the form and leave
 * both fields as they were.
 */
using System;
using System.Windows.Forms;

namespace Sprite
{
    /// <summary>
    /// Asks for a name (a new file's name without folder or extension, or a new anchor's name).
    /// m_filename_valid is true only when the dialog was closed with OK.
    /// </summary>
    public class NewFile : Form
    {
        public string m_filename = "";
        public bool m_filename_valid = false;

        private TextBox fileName;
        private Button ok;
        private Button cancel;

        public NewFile()
        {
            InitializeComponent();
        }

        private void ok_Click(object sender, EventArgs e)
        {
            m_filename = fileName.Text;
            m_filename_valid = true;
            Close();
        }

        private void cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            this.fileName = new System.Windows.Forms.TextBox();
            this.ok = new System.Windows.Forms.Button();
            this.cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // fileName
            // 
            this.fileName.Location = new System.Drawing.Point(12, 12);
            this.fileName.Name = "fileName";
            this.fileName.Size = new System.Drawing.Size(260, 20);
            this.fileName.TabIndex = 0;
            // 
            // ok
            // 
            this.ok.Location = new System.Drawing.Point(116, 42);
            this.ok.Name = "ok";
            this.ok.Size = new System.Drawing.Size(75, 23);
            this.ok.TabIndex = 1;
            this.ok.Text = "OK";
            this.ok.Click += new System.EventHandler(this.ok_Click);
            // 
            // cancel
            // 
            this.cancel.Location = new System.Drawing.Point(197, 42);
            this.cancel.Name = "cancel";
            this.cancel.Size = new System.Drawing.Size(75, 23);
            this.cancel.TabIndex = 2;
            this.cancel.Text = "Cancel";
            this.cancel.Click += new System.EventHandler(this.cancel_Click);
            // 
            // NewFile
            // 
            this.AcceptButton = this.ok;
            this.CancelButton = this.cancel;
            this.ClientSize = new System.Drawing.Size(284, 77);
            this.Controls.Add(this.fileName);
            this.Controls.Add(this.ok);
            this.Controls.Add(this.cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "NewFile";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "New File";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
