/*
 * A dialog that lets the user choose the tile size for a bitmap before import, with a live preview
 * in an ImportFrameViewControl. The constructor picks a starting size, and Load passes it to the
 * preview and the text boxes. Each edit is parsed again and sent to the preview. The Import button
 * sets ImportValid only when both sizes are positive, then closes the dialog. Callers read
 * TileWidth, TileHeight and ImportValid after it closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Sprite
{
  public class TextureImport : Form
  {
    Bitmap m_bitmap;
    int m_tile_width;
    int m_tile_height;
    bool m_import_valid;

    public int TileWidth { get { return m_tile_width; } }
    public int TileHeight { get { return m_tile_height; } }
    public bool ImportValid { get { return m_import_valid; } }

    public TextureImport(Bitmap bitmap, int tile_width = -1, int tile_height = -1)
    {
      m_bitmap = bitmap;
      m_import_valid = false;

      // Only when both sizes are omitted is a default guessed; if just one is -1, that -1 is kept,
      // and ImportValid then stays false.
      if (tile_width == -1 && tile_height == -1)
      {
        m_tile_width = bitmap.Width;
        m_tile_height = bitmap.Height;

        // By default, assume the image is a horizontal strip of square tiles
        if (m_tile_width % m_tile_height == 0)
        {
          // Example: a 128x32 image gives 32x32 tiles, while 100x30 does not divide evenly and
          // stays one whole-image tile.
          m_tile_width = bitmap.Height;
        }
      }
      else
      {
        m_tile_width = tile_width;
        m_tile_height = tile_height;
      }

      InitializeComponent();
    }

    private void TextureImport_Load(object sender, EventArgs e)
    {
      // Tile sizes are set before the bitmap so the preview lays out with the final sizes; filling
      // the text boxes then fires TextChanged, which parses the same values back.
      importFrameViewControl.TileWidth = m_tile_width;
      importFrameViewControl.TileHeight = m_tile_height;
      importFrameViewControl.Bmp = m_bitmap;
      tileWidth.Text = m_tile_width.ToString();
      tileHeight.Text = m_tile_height.ToString();
    }

    private void TextureImport_SizeChanged(object sender, EventArgs e)
    {
      // The preview fills the rest of the client area to the right of its fixed left edge.
      importFrameViewControl.Width = ClientRectangle.Width - importFrameViewControl.Left;
      importFrameViewControl.Height = ClientRectangle.Height;
    }

    private void import_Click(object sender, EventArgs e)
    {
      if (m_tile_width > 0 && m_tile_height > 0)
      {
        m_import_valid = true;
      }

      Close();
    }

    private void tileWidth_TextChanged(object sender, EventArgs e)
    {
      try
      {
        // Text that cannot be parsed, including an empty box, becomes 1 instead of being rejected;
        // zero or negative numbers pass through, and the preview hides itself at zero.
        m_tile_width = Convert.ToInt32(tileWidth.Text);
      }
      catch (Exception)
      {
        m_tile_width = 1;
      }

      importFrameViewControl.TileWidth = m_tile_width;
    }

    private void tileHeight_TextChanged(object sender, EventArgs e)
    {
      try
      {
        m_tile_height = Convert.ToInt32(tileHeight.Text);
      }
      catch (Exception)
      {
        m_tile_height = 1;
      }

      importFrameViewControl.TileHeight = m_tile_height;
    }

    #region Windows Form Designer generated code

    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.GroupBox groupBox;
    private System.Windows.Forms.TextBox tileHeight;
    private System.Windows.Forms.TextBox tileWidth;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label1;
    private ImportFrameViewControl importFrameViewControl;
    private System.Windows.Forms.Button import;

    protected override void Dispose(bool disposing)
    {
      if(disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      this.groupBox = new System.Windows.Forms.GroupBox();
      this.tileHeight = new System.Windows.Forms.TextBox();
      this.tileWidth = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.importFrameViewControl = new Sprite.ImportFrameViewControl();
      this.import = new System.Windows.Forms.Button();
      this.groupBox.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBox
      // 
      this.groupBox.Controls.Add(this.tileHeight);
      this.groupBox.Controls.Add(this.tileWidth);
      this.groupBox.Controls.Add(this.label2);
      this.groupBox.Controls.Add(this.label1);
      this.groupBox.Location = new System.Drawing.Point(0, 0);
      this.groupBox.Name = "groupBox";
      this.groupBox.Size = new System.Drawing.Size(171, 91);
      this.groupBox.TabIndex = 0;
      this.groupBox.TabStop = false;
      this.groupBox.Text = "Properties";
      // 
      // tileHeight
      // 
      this.tileHeight.Location = new System.Drawing.Point(91, 47);
      this.tileHeight.Name = "tileHeight";
      this.tileHeight.Size = new System.Drawing.Size(55, 20);
      this.tileHeight.TabIndex = 3;
      this.tileHeight.TextChanged += new System.EventHandler(this.tileHeight_TextChanged);
      // 
      // tileWidth
      // 
      this.tileWidth.Location = new System.Drawing.Point(91, 26);
      this.tileWidth.Name = "tileWidth";
      this.tileWidth.Size = new System.Drawing.Size(55, 20);
      this.tileWidth.TabIndex = 2;
      this.tileWidth.TextChanged += new System.EventHandler(this.tileWidth_TextChanged);
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(17, 54);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(58, 13);
      this.label2.TabIndex = 1;
      this.label2.Text = "Tile Height";
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(17, 30);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(55, 13);
      this.label1.TabIndex = 0;
      this.label1.Text = "Tile Width";
      // 
      // importFrameViewControl
      // 
      this.importFrameViewControl.Location = new System.Drawing.Point(191, 11);
      this.importFrameViewControl.Name = "importFrameViewControl";
      this.importFrameViewControl.Size = new System.Drawing.Size(579, 352);
      this.importFrameViewControl.TabIndex = 1;
      // 
      // import
      // 
      this.import.Location = new System.Drawing.Point(7, 113);
      this.import.Name = "import";
      this.import.Size = new System.Drawing.Size(163, 28);
      this.import.TabIndex = 2;
      this.import.Text = "Import";
      this.import.UseVisualStyleBackColor = true;
      this.import.Click += new System.EventHandler(this.import_Click);
      // 
      // TextureImport
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(769, 362);
      this.Controls.Add(this.import);
      this.Controls.Add(this.importFrameViewControl);
      this.Controls.Add(this.groupBox);
      this.Name = "TextureImport";
      this.Text = "TextureImport";
      this.Load += new System.EventHandler(this.TextureImport_Load);
      this.SizeChanged += new System.EventHandler(this.TextureImport_SizeChanged);
      this.groupBox.ResumeLayout(false);
      this.groupBox.PerformLayout();
      this.ResumeLayout(false);
    }

    #endregion
  }
}
