using System;
using System.Collections.Generic;
using System.Linq;

namespace SpriteGame
{
    // This class processes dialog boxes.
    public static class DialogManager
    {
        /// <summary>
        /// Window and portrait sizes in pixels; a portrait narrows the text area to 220.
        /// </summary>
        const Int32 window_width = 270;
        const Int32 window_height = 55;
        const Int32 portrait_width = 50;
        /// <summary>
        /// Frames per revealed character: one character every 4 updates.
        /// </summary>
        const Int32 display_inc_interval = 4;

        // Dialog lines, including those waiting display, are stored here.
        static List<SavedLine> m_lines = new List<SavedLine>();

        // This is the current asset we are loading in (dialog aids in NPCs/anchors).
        static SpriteEngine.AssetGameplayReference<DialogAsset> m_dialog_asset;

        // This is the text index in the current line.
        static int m_cur_display_pos;
        /// <summary>
        /// Frame counter toward the next revealed character.
        /// </summary>
        static int m_cur_display_pos_inc;

        // This adds a new line of dialog for processing.
        public static void AddDialog(SpriteEngine.Platform platform, string name, string portrait_file, string text)
        {
            Int32 font_height;
            // text_widths[j] is read as the cumulative width up to character j, so offset_x
            // subtracts the current line's start.
            Int32[] text_widths = platform.GetTextDimensions(text, SpriteEngine.FontType.Dialog, out font_height);

            // Typing progress is reset only when the queue was empty, so appending never disturbs
            // a box being shown.
            if (m_lines.Count == 0) // reset state if it's empty
            {
                m_cur_display_pos = 0;
                m_cur_display_pos_inc = 0;
            }

            // Break text into lines that fit within the window.
            List<string> text_lines = new List<string>();
            int offset_x = 0;
            Int32 cur_line_start = 0;
            Int32 last_mark = -1;
            Int32 line_width = portrait_file.Length > 0 ? window_width - portrait_width : window_width; 

            for (int j = 0; j < text.Length; j++)
            {
                char cur_char = text[j];
                // A space or '/' is a possible break point; '/' also forces a break.
                if ( cur_char == ' ' || cur_char == '/' )
                    last_mark = j;

                if ((text_widths[j] - offset_x > line_width) || cur_char == '/' )
                {
                    // With no break point in an overlong run, the line is cut before the current
                    // character, which starts the next line.
                    Int32 next_line_start = last_mark + 1;
                    if (last_mark == -1)
                        last_mark = next_line_start = j;

                    string line = text.Substring(cur_line_start, last_mark - cur_line_start);
                    text_lines.Add(line);
                    // A break character itself is dropped from both lines.
                    cur_line_start = next_line_start;
                    offset_x = cur_line_start < text.Length ? text_widths[cur_line_start] : 0;
                    last_mark = -1;
                }
            }

            if (cur_line_start < text.Length)
            {
                string line = text.Substring(cur_line_start, text.Length - cur_line_start);
                text_lines.Add(line);
            }

            // Calculate the line height and whether the name should appear.
            int visible_line_count = window_height / font_height;
            Int32 cur_line_pos = 0;
            if (name != null && name.Length > 0)
                visible_line_count--;

            // Save a copy of each line.
            while (cur_line_pos < text_lines.Count)
            {
                // Text longer than one box is split into several queued boxes sharing name and
                // portrait.
                Int32 count = Math.Min(visible_line_count, text_lines.Count - cur_line_pos);

                SavedLine saved = new SavedLine();
                if( portrait_file.Length > 0 )
                    saved.Portrait.CreateReference(platform, portrait_file);
                saved.Lines = new String[count];
                saved.LineHeight = font_height;
                saved.Name = name;
                saved.Length = 0;
                for (int j = 0; j < count; j++)
                {
                    saved.Lines[j] = text_lines[cur_line_pos + j];
                    // Length counts only shown characters, matching the typing position.
                    saved.Length += text_lines[cur_line_pos + j].Length;
                }
                cur_line_pos += count;
                m_lines.Add(saved);

            }
        }


        // Adds a whole dialog file to our line array.
        public static void AddFile(SpriteEngine.Platform platform, DialogFile file)
        {
            // A file replaces any queued dialog rather than appending.
            Clear();

            foreach (DialogFileElement e in file.Elements)
            {
                switch (e.Type)
                {
                    case DialogDataType.BasicLine:
                        try
                        {
                            DialogBasicLine line = LitJson.JsonMapper.ToObject<DialogBasicLine>(e.Data);
                            if (line.Line != null && line.Line.Length > 0)
                            {
                                AddDialog(platform, line.Name, line.Portrait, line.Line);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        break;
                }
            }
        }

        public static void AddFile(SpriteEngine.Platform platform, String asset_path)
        {
            // Loading is asynchronous; Update queues the file once the asset arrives.
            m_dialog_asset.CreateReference(platform, asset_path);
        }

        public static bool HasDialog()
        {
            return (m_lines.Count > 0);
        }



        // This returns the current display data and how many characters are showing.
        public static bool GetCurrentDisplay(ref DialogDisplay line)
        {
            if (m_lines.Count == 0)
                return false; // no lines to display

            line.Lines = m_lines[0].Lines;
            line.Portrait = m_lines[0].Portrait.GetAsset();
            line.DisplayPos = m_cur_display_pos;
            line.Name = m_lines[0].Name;
            line.LineHeight = m_lines[0].LineHeight;

            return true;
        }

        // This processes selection of a new dialog line.
        public static void NextLine()
        {
            if (m_lines.Count > 0)
            {
                // The first press shows the whole box; the next press advances.
                if( m_cur_display_pos < m_lines[0].Length ) // is the line still being loaded in?
                    m_cur_display_pos = m_lines[0].Length; // stop loading it in
                else
                { // get a new line
                    m_cur_display_pos = 0;
                    m_cur_display_pos_inc = 0;
                    // Each box holds its own portrait reference, released when the box is
                    // discarded.
                    m_lines[0].Portrait.DestroyReference(); // destroy unneeded portrait reference
                    m_lines.RemoveAt(0);
                }
            }
        }

        public static void Clear()
        {
            // Also cancels a pending file load so it cannot queue after clearing.
            m_dialog_asset.DestroyReference();
			for (int j = 0; j < m_lines.Count; j++)
				m_lines[j].Portrait.DestroyReference();
            m_lines.Clear();
        }

        // This processes the time-based animation of the dialog loader.
        public static void Update(SpriteEngine.Platform platform)
        {
            // Input is handled before the reveal so a skip is not followed by an extra step.
            if (Input.PickupPressed)
                NextLine();

            if (m_lines.Count > 0)
            {// cycle the next letter display incrementer
                m_cur_display_pos_inc++;
                if (m_cur_display_pos_inc >= display_inc_interval)
                {
                    // Clamped so the position never passes the box length, which NextLine relies
                    // on.
                    m_cur_display_pos = Math.Min(m_cur_display_pos + 1, m_lines[0].Length);
                    m_cur_display_pos_inc = 0;
                }
            }

            DialogAsset dialog_asset = m_dialog_asset.GetAsset();
            if (dialog_asset != null && dialog_asset.SuccessfullyLoaded)
            {
                AddFile(platform, dialog_asset.DialogFile);
                // Released after queueing so the file is added only once.
                m_dialog_asset.DestroyReference();
            }
        }

        // This is the base dialog data.
        private struct SavedLine
        {
            public SpriteEngine.AssetGameplayReference<SpriteEngine.TextureAsset> Portrait;
            public String[] Lines;
            public String Name;
            public Int32 LineHeight;
            public int Length;
        }
    }
}
