/*
 * Lists the files of one extension in a folder as bare names, sorted without regard to case. Each
 * change of the list selection is reported through the optional delegates, so a caller can preview
 * the file. OK, Enter or a double click store the folder and the name joined by a backslash, and
 * Cancel or Escape clear the choice. Closing with OK while nothing is selected, or through the
 * close box, leaves SelectedFile as it was, which is null for a new dialog.
 */
namespace SpriteToolsShared
{
    using System;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// Lists the files with one extension in a folder under the working folder and lets the user
    /// pick one. SelectedFile is the pick relative to the working folder in stored form
    /// ("Images\x.png"), or null when the dialog was cancelled.
    /// </summary>
    public class FileDialog : Form
    {
        private string m_folder;
        private string m_selected_file;
        private FileSelectedDelegate m_file_selected;
        private FileNotSelectedDelegate m_file_not_selected;

        private ListBox fileList;
        private Button ok;
        private Button cancel;

        public string SelectedFile { get { return m_selected_file; } }

        //-----------------------------------------------------------------------------
        //  FileDialog()
        //    Either delegate may be null. They are called as the list selection changes.
        //-----------------------------------------------------------------------------
        public FileDialog(string title, string folder, string extension, FileSelectedDelegate file_selected, FileNotSelectedDelegate file_not_selected)
        {
            InitializeComponent();
            Text = title;
            m_folder = folder;
            m_file_selected = file_selected;
            m_file_not_selected = file_not_selected;

            // A folder that does not exist makes GetFiles throw here, in the constructor; only the
            // file name of each match is listed, and StoredName rebuilds the path from m_folder.
            string[] files = Directory.GetFiles(folder, "*." + extension);
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                fileList.Items.Add(Path.GetFileName(file));
            }
        }

        private string StoredName()
        {
            // Always joined with a backslash, whatever the system's separator, e.g. Images and
            // x.png give Images\x.png; ImageSelector.LoadBitmap turns the backslashes back into
            // the system's separator.
            return m_folder + "\\" + (string)fileList.SelectedItem;
        }

        private void fileList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A cleared selection (index -1) calls the not-selected delegate, so a caller can drop
            // its preview.
            if (fileList.SelectedIndex >= 0)
            {
                if (m_file_selected != null)
                {
                    m_file_selected(StoredName());
                }
            }
            else if (m_file_not_selected != null)
            {
                m_file_not_selected();
            }
        }

        private void ok_Click(object sender, EventArgs e)
        {
            if (fileList.SelectedIndex >= 0)
            {
                m_selected_file = StoredName();
            }
            Close();
        }

        private void cancel_Click(object sender, EventArgs e)
        {
            m_selected_file = null;
            Close();
        }

        private void InitializeComponent()
        {
            this.fileList = new System.Windows.Forms.ListBox();
            this.ok = new System.Windows.Forms.Button();
            this.cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // fileList
            // 
            this.fileList.Location = new System.Drawing.Point(12, 12);
            this.fileList.Name = "fileList";
            this.fileList.Size = new System.Drawing.Size(260, 238);
            this.fileList.TabIndex = 0;
            this.fileList.SelectedIndexChanged += new System.EventHandler(this.fileList_SelectedIndexChanged);
            this.fileList.DoubleClick += new System.EventHandler(this.ok_Click);
            // 
            // ok
            // 
            this.ok.Location = new System.Drawing.Point(116, 258);
            this.ok.Name = "ok";
            this.ok.Size = new System.Drawing.Size(75, 23);
            this.ok.TabIndex = 1;
            this.ok.Text = "OK";
            this.ok.Click += new System.EventHandler(this.ok_Click);
            // 
            // cancel
            // 
            this.cancel.Location = new System.Drawing.Point(197, 258);
            this.cancel.Name = "cancel";
            this.cancel.Size = new System.Drawing.Size(75, 23);
            this.cancel.TabIndex = 2;
            this.cancel.Text = "Cancel";
            this.cancel.Click += new System.EventHandler(this.cancel_Click);
            // 
            // FileDialog
            // 
            this.AcceptButton = this.ok;
            this.CancelButton = this.cancel;
            this.ClientSize = new System.Drawing.Size(284, 293);
            this.Controls.Add(this.fileList);
            this.Controls.Add(this.ok);
            this.Controls.Add(this.cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "FileDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
