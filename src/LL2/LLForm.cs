/*
 * The main window. It holds the text screen the scrio_ forwarders of Module1 write into: a grid of
 * characters with a colour attribute each (low nibble foreground, high nibble background, on the
 * 16 colours of a PC text screen), a cursor that gotorc places (row first, 1-based) and a colour
 * stack that pop_colors unwinds. Rows and columns follow the size of the window. The menus reach
 * every job through the LLData and Module1 entries, the mouse selects instructions and rungs, and
 * the keys move the cursor. The port settings and search options are kept in LL2.ini beside the
 * program, a plain text file of name=value lines.
 */
namespace LL2
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class LLForm : Form
    {
        /// <summary>
        /// The one window the rest of the program reaches through; DlgCCErrors makes it its owner
        /// when it is set, and it stays null until the first line of the constructor runs.
        /// </summary>
        public static LLForm pLLForm;
        public HelpProvider llHelpProvider;

        /// <summary>
        /// Each value is an attribute byte with the background nibble first: NORMAL_COLORS 0xF0 is
        /// palette 0 (black) on palette 15 (white), and CURINST_COLORS 0x1F is white on palette 1
        /// (dark blue).
        /// </summary>
        private const int NORMAL_COLORS = 0xF0, CURINST_COLORS = 0x1F, SELECTED_COLORS = 0xB0, ENTRY_COLORS = 0xF1,
            HIGHLIGHT_COLORS = 0xE0, WARNING_COLORS = 0x4F, FOOT_COLORS = 0x70, LOCK_TRUE_COLORS = 0x2F, LOCK_FALSE_COLORS = 0x6F;
        /// <summary>
        /// Indexed by one nibble, 0 to 15, of an attribute, so every attribute byte maps to two
        /// entries here.
        /// </summary>
        private static readonly Color[] palette = {
            Color.FromArgb(0, 0, 0), Color.FromArgb(0, 0, 170), Color.FromArgb(0, 170, 0), Color.FromArgb(0, 170, 170),
            Color.FromArgb(170, 0, 0), Color.FromArgb(170, 0, 170), Color.FromArgb(170, 85, 0), Color.FromArgb(170, 170, 170),
            Color.FromArgb(85, 85, 85), Color.FromArgb(85, 85, 255), Color.FromArgb(85, 255, 85), Color.FromArgb(85, 255, 255),
            Color.FromArgb(255, 85, 85), Color.FromArgb(255, 85, 255), Color.FromArgb(255, 255, 85), Color.FromArgb(255, 255, 255) };

        /* the text screen */
        private char[,] screenChars;
        /// <summary>
        /// Both arrays are one larger than the maxima in each direction, so rows and columns index
        /// from 1 directly; row 0 and column 0 are written only by clrscr.
        /// </summary>
        private byte[,] screenAttrs;
        /// <summary>
        /// The top entry is the attribute PutChar uses; the bottom entry pushed in
        /// InitializeComponent is never popped, so Peek always has something to return.
        /// </summary>
        private Stack<int> colorStack = new Stack<int>();
        /// <summary>
        /// The cursor, 1-based; PutChar moves it one column right on each call and never wraps it
        /// to the next row.
        /// </summary>
        private int curRow = 1, curCol = 1;
        private int numDisplayRows, numDisplayColumns;
        private Font screenFont;
        /// <summary>
        /// The size in pixels of one character cell, measured once from screenFont; every
        /// conversion between pixels and cells divides or multiplies by these.
        /// </summary>
        private float cellWidth, cellHeight;

        /* mode flags */
        private bool bMonitoring, bEditMode, bTunedSinceSave, bAnyLocked, bChangedSinceMonRev, bChangedSinceSave, bUndelete;
        private int iRunTries;
        private bool bStarted;

        /* stored settings */
        private string szRmtAddr = "127.0.0.1";
        /// <summary>
        /// Defaults used until LoadSettings finds a matching line in LL2.ini; every setter of the
        /// stored settings writes the whole file again.
        /// </summary>
        private uint uNetPort = 5000;
        private int iTimeOut = 5, iRequestRetries = 2;
        private string szDateStamp = "";
        private bool bCheckComments, bMatchWholeString, bPageBreaks;

        /// <summary>
        /// The ladder file being edited; Save, Save As and Open set it.
        /// </summary>
        public string szFileName;

        /* where the last click fell, for the branch command */
        private bool bCurInstSelectedExactly;
        /// <summary>
        /// Column of the last plain click, 1-based; the Branch command passes it to
        /// colLeftOfFirstInst.
        /// </summary>
        private int iLastClickCol;

        /* the value page shown instead of the ladder: 0 none, 1 ll values, 2 ll timers and
           counters, 3 motion read values, 4 motion write values */
        private int iValuePage;
        /// <summary>
        /// The letter chosen with the page: 'b', 'i' or 'r' for pages 1, 3 and 4, and 't' or 'c'
        /// for page 2.
        /// </summary>
        private sbyte cValueType;
        /// <summary>
        /// iPageFirst is the index of the first entry shown; ShowValuePage fills iPageLast and
        /// iPageTotal from the monitor call, and LadderKey pages with all three.
        /// </summary>
        private int iPageFirst, iPageLast, iPageTotal;

        private PictureBox screenBox;
        private VScrollBar vScrollBar;
        private MenuStrip menuStrip;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel lblMessage, lblMode;
        private ToolStripMenuItem miEditMode, miMonitorMode, miUndelete, miPageBreaks, miAppendInst, miInsertInst;
        /// <summary>
        /// EnableEditMonitorModeConfiguration drives these lists: editItems are enabled only in
        /// edit mode outside monitoring, monitorItems only while monitoring, and notMonitorItems
        /// only outside monitoring.
        /// </summary>
        private List<ToolStripItem> editItems = new List<ToolStripItem>();
        private List<ToolStripItem> monitorItems = new List<ToolStripItem>();
        private List<ToolStripItem> notMonitorItems = new List<ToolStripItem>();

        /// <summary>
        /// pLLForm is set first, because the LLData constructor already calls back into the
        /// window (the undelete menu command); the ladder is then started as a new one.
        /// </summary>
        public LLForm()
        {
            pLLForm = this;
            // Settings must load before the menus are built, since the Page Breaks item takes its
            // check mark from bPageBreaks.
            this.LoadSettings();
            this.InitializeComponent();
            LLHelp.InstallF1();
            // Sets the display rows and columns from the first layout before anything draws;
            // bStarted is still false, so no redraw is attempted yet.
            this.screenBox_Resize(this, EventArgs.Empty);
            // The instance is not kept in a local; the lines below reach it through
            // LLData.pLLData.
            new LLData();
            // Each delegate reads LLData.pLLData when its menu item is clicked, not at this point.
            this.FillInstTypeMenu(this.miAppendInst, delegate (int t) { return LLData.pLLData.append_inst(t, true); });
            this.FillInstTypeMenu(this.miInsertInst, delegate (int t) { return LLData.pLLData.insert_inst(t, true); });
            LLData.pLLData.LLInitBeginningApp();
            Module1.EnterEditMode();
            LLData.pLLData.LLInitScreenAndDisplay();
            // Only from here on do resize events redraw the ladder.
            this.bStarted = true;
        }

        /// <summary>
        /// Measures a cell as one fortieth of the width of a 40-'M' string in GenericTypographic
        /// format, which drops padding, and as the font height plus one pixel; sizes both screen
        /// arrays one past the maxima; pushes NORMAL_COLORS as the floor of the colour stack; files
        /// the menu items into the three mode lists; sizes the client area to 80 by 30 cells plus
        /// the scroll bar and 50 pixels; and sets MinimumSize from the margins around the screen
        /// area plus the minimum columns and lines.
        /// </summary>
        private void InitializeComponent()
        {
            this.llHelpProvider = new HelpProvider();
            this.llHelpProvider.HelpNamespace = Path.Combine(Path.GetDirectoryName(typeof(LLForm).Assembly.Location), "LL2Help.html");
            this.screenFont = new Font("DejaVu Sans Mono", 10f);
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                SizeF cell = g.MeasureString(new string('M', 40), this.screenFont, PointF.Empty, StringFormat.GenericTypographic);
                this.cellWidth = cell.Width / 40f;
                this.cellHeight = this.screenFont.GetHeight(g) + 1f;
            }
            this.screenChars = new char[Module1.getSCRIO_MAX_ROWS() + 1, Module1.getSCRIO_MAX_COLS() + 1];
            this.screenAttrs = new byte[Module1.getSCRIO_MAX_ROWS() + 1, Module1.getSCRIO_MAX_COLS() + 1];
            this.colorStack.Push(NORMAL_COLORS);
            this.clrscr();

            this.screenBox = new PictureBox();
            this.vScrollBar = new VScrollBar();
            this.menuStrip = new MenuStrip();
            this.statusStrip = new StatusStrip();
            this.lblMessage = new ToolStripStatusLabel();
            this.lblMode = new ToolStripStatusLabel();
            base.SuspendLayout();

            this.screenBox.Dock = DockStyle.Fill;
            this.screenBox.BackColor = palette[NORMAL_COLORS >> 4];
            this.screenBox.Paint += new PaintEventHandler(this.screenBox_Paint);
            this.screenBox.MouseDown += new MouseEventHandler(this.screenBox_MouseDown);
            this.screenBox.MouseDoubleClick += new MouseEventHandler(this.screenBox_MouseDown);
            this.screenBox.Resize += new EventHandler(this.screenBox_Resize);
            this.vScrollBar.Dock = DockStyle.Right;
            this.vScrollBar.TabStop = false;
            this.vScrollBar.Minimum = 1;
            this.vScrollBar.Maximum = 1;
            this.vScrollBar.LargeChange = 1;
            this.vScrollBar.Scroll += new ScrollEventHandler(this.vScrollBar_Scroll);
            this.lblMessage.Spring = true;
            this.lblMessage.TextAlign = ContentAlignment.MiddleLeft;
            this.statusStrip.Items.AddRange(new ToolStripItem[] { this.lblMessage, this.lblMode });

            ToolStripMenuItem file = this.AddMenu(this.menuStrip.Items, "&File");
            this.notMonitorItems.Add(this.AddItem(file, "&New", Keys.Control | Keys.N, this.miNew_Click));
            this.notMonitorItems.Add(this.AddItem(file, "&Open...", Keys.Control | Keys.O, this.miOpen_Click));
            this.AddItem(file, "&Save", Keys.Control | Keys.S, this.miSave_Click);
            this.AddItem(file, "Save &As...", Keys.None, this.miSaveAs_Click);
            this.editItems.Add(this.AddItem(file, "&Import Rungs...", Keys.None, this.miImport_Click));
            file.DropDownItems.Add(new ToolStripSeparator());
            this.AddItem(file, "&Print to File...", Keys.Control | Keys.P, this.miPrint_Click);
            this.miPageBreaks = this.AddItem(file, "Page &Breaks in Print File", Keys.None, this.miPageBreaks_Click);
            this.miPageBreaks.Checked = this.bPageBreaks;
            file.DropDownItems.Add(new ToolStripSeparator());
            this.AddItem(file, "E&xit", Keys.None, delegate (object sender, EventArgs e) { this.Close(); });

            ToolStripMenuItem edit = this.AddMenu(this.menuStrip.Items, "&Edit");
            this.miEditMode = this.AddItem(edit, "Edit &Mode", Keys.F2, this.miEditMode_Click);
            this.notMonitorItems.Add(this.miEditMode);
            edit.DropDownItems.Add(new ToolStripSeparator());
            this.AddItem(edit, "&Edit Instruction", Keys.None, delegate (object sender, EventArgs e) { this.EditCmd(delegate { return LLData.pLLData.EditCurInst(); }); });
            this.miAppendInst = this.AddMenu(edit.DropDownItems, "&Append Instruction");
            this.miInsertInst = this.AddMenu(edit.DropDownItems, "&Insert Instruction");
            this.editItems.Add(this.miAppendInst);
            this.editItems.Add(this.miInsertInst);
            this.editItems.Add(this.AddItem(edit, "&Branch", Keys.Control | Keys.B, delegate (object sender, EventArgs e) {
                this.EditCmd(delegate { LLData.pLLData.process_branch_case(this.bCurInstSelectedExactly, LLData.pLLData.colLeftOfFirstInst(this.iLastClickCol)); return true; }); }));
            this.editItems.Add(this.AddItem(edit, "&Start Branch Down", Keys.None, delegate (object sender, EventArgs e) { this.EditCmd(delegate { LLData.pLLData.branch_dn((int)LLData.inst.startbranch); return true; }); }));
            this.editItems.Add(this.AddItem(edit, "E&nd Branch Down", Keys.None, delegate (object sender, EventArgs e) { this.EditCmd(delegate { LLData.pLLData.branch_dn((int)LLData.inst.endbranch); return true; }); }));
            this.editItems.Add(this.AddItem(edit, "&Delete Instruction", Keys.Delete, delegate (object sender, EventArgs e) { this.EditCmd(delegate { LLData.pLLData.delete_cur_inst(); return true; }); }));
            edit.DropDownItems.Add(new ToolStripSeparator());
            this.editItems.Add(this.AddItem(edit, "Append &Rung", Keys.Control | Keys.R, delegate (object sender, EventArgs e) { this.EditCmd(delegate { return LLData.pLLData.append_rung(false) != null; }); }));
            this.editItems.Add(this.AddItem(edit, "Inser&t Rung", Keys.None, delegate (object sender, EventArgs e) { this.EditCmd(delegate { return LLData.pLLData.insert_rung(false) != null; }); }));
            this.editItems.Add(this.AddItem(edit, "Append &Comment Rung", Keys.None, delegate (object sender, EventArgs e) { this.EditCmd(delegate { LLData.pLLData.edit_comment(LLData.pLLData.append_rung(true)); return true; }); }));
            this.editItems.Add(this.AddItem(edit, "Insert Comment Run&g", Keys.None, delegate (object sender, EventArgs e) { this.EditCmd(delegate { LLData.pLLData.edit_comment(LLData.pLLData.insert_rung(true)); return true; }); }));
            this.editItems.Add(this.AddItem(edit, "Edit C&omment", Keys.None, delegate (object sender, EventArgs e) {
                this.EditCmd(delegate { return LLData.pLLData.theScreen.getCur_rung().isCommentRung() && LLData.pLLData.edit_comment(LLData.pLLData.theScreen.getCur_rung()); }); }));
            this.editItems.Add(this.AddItem(edit, "De&lete Rung", Keys.Control | Keys.Delete, this.miDeleteRung_Click));
            this.miUndelete = this.AddItem(edit, "&Undelete Rung", Keys.Control | Keys.Z, delegate (object sender, EventArgs e) { this.EditCmd(delegate { return LLData.pLLData.theUndeleteRec.restore_UndeleteRung(); }); });

            ToolStripMenuItem search = this.AddMenu(this.menuStrip.Items, "&Search");
            this.AddItem(search, "&Find...", Keys.Control | Keys.F, delegate (object sender, EventArgs e) { Module1.do_search_string(true); });
            this.AddItem(search, "Find &Next", Keys.F3, delegate (object sender, EventArgs e) { Module1.do_search_string(false); });
            this.AddItem(search, "&Completeness Check", Keys.F9, this.miCheck_Click);

            ToolStripMenuItem control = this.AddMenu(this.menuStrip.Items, "&Controller");
            this.AddItem(control, "&Port Configuration...", Keys.None, delegate (object sender, EventArgs e) { Module1.GetPortInfo(); });
            this.AddItem(control, "&Load / Run / Stop Programs...", Keys.None, delegate (object sender, EventArgs e) { Module1.DoLoadRunStopDlg(); });

            ToolStripMenuItem monitor = this.AddMenu(this.menuStrip.Items, "&Monitor");
            this.miMonitorMode = this.AddItem(monitor, "&Monitor Mode", Keys.F5, this.miMonitorMode_Click);
            monitor.DropDownItems.Add(new ToolStripSeparator());
            ToolStripMenuItem pages = this.AddMenu(monitor.DropDownItems, "&Value Pages");
            this.monitorItems.Add(pages);
            this.AddPageItem(pages, "Ladder &Booleans", 1, 'b');
            this.AddPageItem(pages, "Ladder &Integers", 1, 'i');
            this.AddPageItem(pages, "Ladder &Reals", 1, 'r');
            this.AddPageItem(pages, "Ladder &Timers", 2, 't');
            this.AddPageItem(pages, "Ladder &Counters", 2, 'c');
            this.AddPageItem(pages, "Motion Read B&ooleans", 3, 'b');
            this.AddPageItem(pages, "Motion Read I&ntegers", 3, 'i');
            this.AddPageItem(pages, "Motion Read R&eals", 3, 'r');
            this.AddPageItem(pages, "Motion &Write Booleans", 4, 'b');
            this.AddPageItem(pages, "Motion Write Inte&gers", 4, 'i');
            this.AddPageItem(pages, "Motion Write Re&als", 4, 'r');
            this.AddItem(pages, "Back to the &Ladder (Esc)", Keys.None, delegate (object sender, EventArgs e) { this.iValuePage = 0; LLData.pLLData.RedrawScreen(); });
            this.monitorItems.Add(this.AddItem(monitor, "Tune &Constants", Keys.F6, this.miTune_Click));
            this.monitorItems.Add(this.AddItem(monitor, "Lock &True", Keys.None, delegate (object sender, EventArgs e) { LLData.pLLData.do_bool_lock_menu((sbyte)'T'); }));
            this.monitorItems.Add(this.AddItem(monitor, "Lock &False", Keys.None, delegate (object sender, EventArgs e) { LLData.pLLData.do_bool_lock_menu((sbyte)'F'); }));
            this.monitorItems.Add(this.AddItem(monitor, "&Unlock", Keys.None, delegate (object sender, EventArgs e) { LLData.pLLData.do_bool_lock_menu((sbyte)'U'); }));
            this.monitorItems.Add(this.AddItem(monitor, "Unlock &All", Keys.None, delegate (object sender, EventArgs e) { Module1.axw(); }));

            ToolStripMenuItem help = this.AddMenu(this.menuStrip.Items, "&Help");
            this.AddItem(help, "&Help Topics", Keys.F1, delegate (object sender, EventArgs e) { Help.ShowHelp(this, this.llHelpProvider.HelpNamespace); });

            this.ClientSize = new Size((int)(this.cellWidth * 80) + this.vScrollBar.Width + 2, (int)(this.cellHeight * 30) + 50);
            this.Controls.Add(this.screenBox);
            this.Controls.Add(this.vScrollBar);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.KeyPreview = true;
            this.Name = "LLForm";
            this.Text = "LL2 Ladder Logic";
            this.FormClosing += new FormClosingEventHandler(this.LLForm_FormClosing);
            base.ResumeLayout(false);
            base.PerformLayout();
            this.MinimumSize = new Size(this.Width - this.screenBox.Width + (int)(this.cellWidth * Module1.getMIN_FORM_COLUMNS()) + 1, this.Height - this.screenBox.Height + (int)(this.cellHeight * Module1.getMIN_FORM_LINES()) + 1);
        }

        private ToolStripMenuItem AddMenu(ToolStripItemCollection items, string text)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text);
            items.Add(item);
            return item;
        }

        /// <summary>
        /// Keys.None leaves an item without a shortcut; the click handler is attached through the
        /// ToolStripMenuItem constructor.
        /// </summary>
        private ToolStripMenuItem AddItem(ToolStripMenuItem menu, string text, Keys keys, EventHandler handler)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text, null, handler);
            item.ShortcutKeys = keys;
            menu.DropDownItems.Add(item);
            return item;
        }

        /// <summary>
        /// page and type are captured per item, so each of the eleven page entries keeps its own
        /// kind.
        /// </summary>
        private void AddPageItem(ToolStripMenuItem menu, string text, int page, char type)
        {
            this.AddItem(menu, text, Keys.None, delegate (object sender, EventArgs e) {
                this.iValuePage = page;
                this.cValueType = (sbyte)type;
                // A newly chosen kind always starts at its first entry.
                this.iPageFirst = 0;
                if (!this.ShowValuePage(true))
                {
                    // With nothing to show, the page is cleared before the message appears and the
                    // ladder is redrawn after it, so no empty page stays selected.
                    this.iValuePage = 0;
                    this.TellUser("There are no values of this kind to show.", text);
                    LLData.pLLData.RedrawScreen();
                }
            });
        }

        /// <summary>
        /// The instruction types 3 to 41 by family, one item each, named as the instruction names
        /// itself.
        /// </summary>
        private static readonly string[] instGroups = { "&Contacts and Outputs", "&Timers and Counters", "&Math", "&Bitwise", "C&ompare", "Mo&ve and Shift" };
        /// <summary>
        /// Each inner array belongs to the group name at the same index of instGroups, and its
        /// order is the order of the items in that submenu.
        /// </summary>
        private static readonly int[][] instGroupTypes = {
            new int[] { 3, 4, 5, 6, 7, 8 }, new int[] { InstrTyp.TRUE_TIMER, InstrTyp.FALSE_TIMER, InstrTyp.ACCUM_TIMER, InstrTyp.COUNT_UP, InstrTyp.COUNT_DOWN, InstrTyp.RESET }, new int[] { InstrTyp.ADD, InstrTyp.SUBTRACT, InstrTyp.MULTIPLY, InstrTyp.DIVIDE, InstrTyp.NEGATE, InstrTyp.SQUARE_ROOT, InstrTyp.CLEAR },
            new int[] { 22, 23, 24, 25 }, new int[] { 26, 27, 28, 29, 30, 31, 32, 35, 40, 41 }, new int[] { 33, 34, 36, 37, 38, 39 } };

        private void FillInstTypeMenu(ToolStripMenuItem menu, Func<int, bool> command)
        {
            for (int group = 0; group < instGroups.Length; group++)
            {
                ToolStripMenuItem groupMenu = this.AddMenu(menu.DropDownItems, instGroups[group]);
                foreach (int type in instGroupTypes[group])
                {
                    // t is a new variable for each item, so every delegate captures its own type.
                    int t = type;
                    // The item text comes from a fresh instruction built by InstructionFactory
                    // just to read its name.
                    this.AddItem(groupMenu, clsInstruction.InstructionFactory(t).getInstrName(), Keys.None,
                        delegate (object sender, EventArgs e) { this.EditCmd(delegate { return command(t); }); });
                }
            }
        }

        /// <summary>
        /// Runs an editing command, marks the ladder changed when the command reports a change,
        /// and redraws it with the current rung on screen.
        /// </summary>
        private void EditCmd(Func<bool> command)
        {
            // A command that returns false, such as Edit Comment on a rung that is no comment
            // rung, leaves the changed flag alone but still gets the redraw below.
            if (command())
            {
                LLData.pLLData.SetAppChanged();
            }
            Module1.MakeInstShow(LLData.pLLData.theScreen.getCur_inst(), LLData.pLLData.theScreen.getCur_rung());
        }

        /* ---- the text screen ---- */

        private void PutChar(char c)
        {
            // Writes only inside rows 1 to SCRIO_MAX_ROWS - 1 and columns 1 to SCRIO_MAX_COLS - 1;
            // outside that the character is dropped but the column still advances, so text running
            // past the right edge is clipped rather than wrapped.
            if (this.curRow >= 1 && this.curRow < Module1.getSCRIO_MAX_ROWS() && this.curCol >= 1 && this.curCol < Module1.getSCRIO_MAX_COLS())
            {
                this.screenChars[this.curRow, this.curCol] = c;
                // The cell keeps the attribute that was on top of the stack when it was written; a
                // later colour change does not recolour it.
                this.screenAttrs[this.curRow, this.curCol] = (byte)this.colorStack.Peek();
            }
            this.curCol++;
        }

        private void PutChars(char c, int n)
        {
            for (int i = 0; i < n; i++)
            {
                this.PutChar(c);
            }
            // One invalidate after the whole run repaints once instead of once per character.
            this.screenBox?.Invalidate();
        }

        /// <summary>
        /// The text of a screen row from column 1 to the last display column.
        /// </summary>
        internal string ScreenLine(int row)
        {
            // Only the displayed width is copied, so cells beyond numDisplayColumns never appear
            // in the line.
            char[] line = new char[this.numDisplayColumns];
            for (int col = 1; col <= this.numDisplayColumns; col++)
            {
                line[col - 1] = this.screenChars[row, col];
            }
            return new string(line);
        }

        internal byte ScreenAttr(int row, int col) { return this.screenAttrs[row, col]; }

        public void gotorc(int row, int col)
        {
            // No clamping here; an off-screen position only makes PutChar drop whatever is written
            // there.
            this.curRow = row;
            this.curCol = col;
        }

        public void clrscr()
        {
            // Clears every cell, row 0 and column 0 included, and resets each attribute to
            // NORMAL_COLORS, but leaves the colour stack as it is.
            for (int row = 0; row <= Module1.getSCRIO_MAX_ROWS(); row++)
            {
                for (int col = 0; col <= Module1.getSCRIO_MAX_COLS(); col++)
                {
                    this.screenChars[row, col] = ' ';
                    this.screenAttrs[row, col] = NORMAL_COLORS;
                }
            }
            this.gotorc(1, 1);
            // screenBox is still null on the first call, which InitializeComponent makes before it
            // creates the picture box.
            this.screenBox?.Invalidate();
        }

        /// <summary>
        /// Blanks the line from the cursor to its end; the cursor stays.
        /// </summary>
        public void clrline()
        {
            // The count reaches the last writable column: with curCol = 10 it writes
            // SCRIO_MAX_COLS - 10 blanks, covering columns 10 to SCRIO_MAX_COLS - 1.
            int col = this.curCol;
            this.PutChars(' ', Module1.getSCRIO_MAX_COLS() - col);
            // PutChar has moved the cursor to the end of the line, so it is put back.
            this.curCol = col;
        }

        public void putStringn(string s, int n)
        {
            for (int i = 0; i < n; i++)
            {
                // The field is always n cells wide: s = "AB" with n = 4 writes "AB" and two
                // blanks, and a longer s is cut off at n.
                this.PutChar((i < s.Length) ? s[i] : ' ');
            }
            this.screenBox?.Invalidate();
        }

        public unsafe void putstrn(sbyte* s, int n)
        {
            // Exactly n bytes are read, zero bytes included, so the buffer must hold at least n.
            this.putStringn(new string(s, 0, n), n);
        }

        public unsafe void putsn(char* s, int n)
        {
            this.putStringn(new string(s, 0, n), n);
        }

        public void putch(char c) { this.PutChars(c, 1); }
        public void putchfill(char c, int n) { this.PutChars(c, n); }

        /* rails are double lines, rungs single ones */
        public void put_RAIL_BEGIN_LEFT() { this.PutChars('╓', 1); }
        /// <summary>
        /// Every character these helpers write is listed in lineChars, so screenBox_Paint draws it
        /// as strokes rather than as a font glyph.
        /// </summary>
        public void put_RAIL_BEGIN_RIGHT() { this.PutChars('╖', 1); }
        public void put_RAIL_END_LEFT() { this.PutChars('╙', 1); }
        public void put_RAIL_END_RIGHT() { this.PutChars('╜', 1); }
        public void put_RAIL_NEW_LEFT() { this.PutChars('╟', 1); }
        public void put_RAIL_NEW_RIGHT() { this.PutChars('╢', 1); }
        public void put_RAIL_ONLY_LEFT() { this.PutChars('║', 1); }
        public void put_RAIL_ONLY_RIGHT() { this.PutChars('║', 1); }
        public void put_RUNG(int n) { this.PutChars('─', n); }
        public void put_RUNG_RAIL_BORDER(int n) { this.PutChars('─', n); }
        public void put_DIV_205(int n) { this.PutChars('═', n); }
        public void put_RUNG_TDOWN() { this.PutChars('┬', 1); }
        public void put_RUNG_DOWNONLY() { this.PutChars('│', 1); }
        public void put_RUNG_HLEFT() { this.PutChars('├', 1); }
        public void put_RUNG_HRIGHT() { this.PutChars('┤', 1); }
        public void put_RUNG_LLEFT() { this.PutChars('└', 1); }
        public void put_RUNG_LRIGHT() { this.PutChars('┘', 1); }
        public void put_RUNG_LUPSIDEDOWNBACKWARDS() { this.PutChars('┐', 1); }

        /* the colour stack: every call but normal_colors and pop_colors pushes one entry */
        public void set_colors(int a) { this.colorStack.Push(a & 0xFF); }
        /// <summary>
        /// The bottom entry is kept, so a surplus pop_colors is ignored rather than emptying the
        /// stack.
        /// </summary>
        public void pop_colors() { if (this.colorStack.Count > 1) this.colorStack.Pop(); }
        /// <summary>
        /// Drops every entry still pushed, which resets the stack however unbalanced the earlier
        /// set and pop calls were.
        /// </summary>
        public void normal_colors() { this.colorStack.Clear(); this.colorStack.Push(NORMAL_COLORS); }
        /// <summary>
        /// Pushes a copy of the top, so the colour stays the same while a matching pop_colors is
        /// still needed.
        /// </summary>
        public void same_colors() { this.set_colors(this.colorStack.Peek()); }
        public void selected_colors() { this.set_colors(SELECTED_COLORS); }
        public void curinst_colors() { this.set_colors(CURINST_COLORS); }
        /// <summary>
        /// Swaps the two nibbles: on 0xF0 it pushes 0x0F, white text on black.
        /// </summary>
        public void reverse_video() { int a = this.colorStack.Peek(); this.set_colors(((a & 15) << 4) | (a >> 4)); }
        public void entry_colors() { this.set_colors(ENTRY_COLORS); }
        public void monitor_highlight_colors() { this.set_colors(HIGHLIGHT_COLORS); }
        public void MonitorWarningColors() { this.set_colors(WARNING_COLORS); }
        public void foot_colors() { this.set_colors(FOOT_COLORS); }
        /// <summary>
        /// Both lock colours use white text: 0x2F is on palette 2 (green) and 0x6F on palette 6
        /// (brown).
        /// </summary>
        public void LockColor(bool bLockedTrue) { this.set_colors(bLockedTrue ? LOCK_TRUE_COLORS : LOCK_FALSE_COLORS); }

        public int getNumDisplayRows() { return this.numDisplayRows; }
        public int getNumDisplayColumns() { return this.numDisplayColumns; }
        public void setNumDisplayRows(int nrows) { this.numDisplayRows = nrows; }
        public void setNumDisplayColumns(int ncols) { this.numDisplayColumns = ncols; }

        /// <summary>
        /// The line characters are drawn as lines so that rails and rungs join up; each has two
        /// bits per side (left, right, up, down) for none, a single or a double line.
        /// </summary>
        private const string lineChars = "─│┬├┤└┘┐┌┴┼═║╓╖╙╜╟╢";
        /// <summary>
        /// Parallel to lineChars by index; bits 0-1 are the left side, 2-3 the right, 4-5 up and
        /// 6-7 down. '─' is 0x05, single left and right; '╓' is 0x84, single right and double down.
        /// </summary>
        private static readonly int[] lineSides = { 0x05, 0x50, 0x45, 0x54, 0x51, 0x14, 0x11, 0x41, 0x44, 0x15, 0x55, 0x0A, 0xA0, 0x84, 0x81, 0x24, 0x21, 0xA4, 0xA1 };

        private void DrawLineChar(Graphics g, Pen pen, int sides, float x, float y)
        {
            // Every stroke runs between the cell's centre and one of its edges, so neighbouring
            // cells meet at their shared edge.
            float cx = x + this.cellWidth / 2f;
            float cy = y + this.cellHeight / 2f;
            for (int side = 0; side < 4; side++)
            {
                int kind = (sides >> (side * 2)) & 3;
                for (int k = 0; k < kind; k++)
                {
                    // A double side is two strokes 1.5 pixels either side of the centre line; a
                    // single side is one stroke on it.
                    float off = (kind == 2) ? ((k == 0) ? -1.5f : 1.5f) : 0f;
                    switch (side)
                    {
                        // Sides 0 and 1 are the left and right halves at mid-height, and sides 2
                        // and 3 the upper and lower halves at mid-width.
                        case 0: g.DrawLine(pen, x, cy + off, cx, cy + off); break;
                        case 1: g.DrawLine(pen, cx, cy + off, x + this.cellWidth, cy + off); break;
                        case 2: g.DrawLine(pen, cx + off, y, cx + off, cy); break;
                        case 3: g.DrawLine(pen, cx + off, cy, cx + off, y + this.cellHeight); break;
                    }
                }
            }
        }

        /// <summary>
        /// Each row is drawn in runs of one colour attribute at the cell positions.
        /// </summary>
        private void screenBox_Paint(object sender, PaintEventArgs e)
        {
            // Only the displayed rows and columns are painted, even though the arrays reach to the
            // screen maxima.
            for (int row = 1; row <= this.numDisplayRows; row++)
            {
                int col = 1;
                while (col <= this.numDisplayColumns)
                {
                    int start = col;
                    byte attr = this.screenAttrs[row, col];
                    // Groups neighbouring cells of one attribute, so a row in one colour costs one
                    // rectangle and one set of brushes.
                    while (col <= this.numDisplayColumns && this.screenAttrs[row, col] == attr)
                    {
                        col++;
                    }
                    float y = (row - 1) * this.cellHeight;
                    using (SolidBrush back = new SolidBrush(palette[attr >> 4]))
                    using (SolidBrush fore = new SolidBrush(palette[attr & 15]))
                    using (Pen pen = new Pen(palette[attr & 15]))
                    {
                        // The extra pixel of width covers gaps that fractional cell widths would
                        // otherwise leave between runs.
                        e.Graphics.FillRectangle(back, (start - 1) * this.cellWidth, y, (col - start) * this.cellWidth + 1, this.cellHeight);
                        for (int c = start; c < col; c++)
                        {
                            char ch = this.screenChars[row, c];
                            int line = lineChars.IndexOf(ch);
                            if (line >= 0)
                            {
                                this.DrawLineChar(e.Graphics, pen, lineSides[line], (c - 1) * this.cellWidth, y);
                            }
                            else if (ch != ' ')
                            {
                                // Blanks are skipped, because the run's background is already
                                // filled.
                                e.Graphics.DrawString(ch.ToString(), this.screenFont, fore, (c - 1) * this.cellWidth, y + 1, StringFormat.GenericTypographic);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rows and columns follow the size of the screen area, within the minimum form size and
        /// the screen maximum.
        /// </summary>
        private void screenBox_Resize(object sender, EventArgs e)
        {
            int rows = (int)(this.screenBox.ClientSize.Height / this.cellHeight);
            int cols = (int)(this.screenBox.ClientSize.Width / this.cellWidth);
            // The count lies between the minimum form size and SCRIO_MAX_ROWS - 1, the last row
            // PutChar writes; the columns below follow the same rule.
            this.setNumDisplayRows(Math.Max(Module1.getMIN_FORM_LINES(), Math.Min(rows, Module1.getSCRIO_MAX_ROWS() - 1)));
            this.setNumDisplayColumns(Math.Max(Module1.getMIN_FORM_COLUMNS(), Math.Min(cols, Module1.getSCRIO_MAX_COLS() - 1)));
            // No redraw happens before the constructor ends or while the window is minimised.
            if (this.bStarted && !this.FormIsMinimized())
            {
                this.RedrawLadderOrPage();
            }
        }

        private void RedrawLadderOrPage()
        {
            // A value page on screen is rebuilt at the new size instead of the ladder.
            if (this.iValuePage != 0)
            {
                this.ShowValuePage(true);
            }
            else
            {
                LLData.pLLData.RedrawScreen();
            }
        }

        /* ---- scroll bar, mouse and keys ---- */

        public void setFormVScrollRange(int min, int max)
        {
            // Minimum is at least 1 and Maximum never below Minimum, so the positions are rung
            // numbers from 1 and setFormVScrollPos always has a valid range.
            this.vScrollBar.Minimum = Math.Max(1, min);
            this.vScrollBar.Maximum = Math.Max(this.vScrollBar.Minimum, max);
        }

        public void setFormVScrollPos(int vPos)
        {
            // Clamped because ScrollBar.Value throws when it is set outside Minimum to Maximum.
            this.vScrollBar.Value = Math.Max(this.vScrollBar.Minimum, Math.Min(vPos, this.vScrollBar.Maximum));
        }

        private void vScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            // The bar moves the ladder only, never a value page, and the EndScroll event that
            // closes a scroll is not acted on.
            if (this.iValuePage == 0 && e.Type != ScrollEventType.EndScroll)
            {
                // NewValue is taken as a rung number, counting from 1 like the scroll range.
                LLData.pLLData.ScrollGotoNthRung(e.NewValue);
            }
        }

        // A double click opens the instruction from MouseDoubleClick, once the button is up: a
        // dialog opened at the press would take the button-up, and Mono would keep counting 2.
        private void screenBox_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Pixels become 1-based cells: with a cell 8 pixels wide, x = 0 to 7 is column 1
                // and x = 8 is column 2.
                this.LadderClick((int)(e.X / this.cellWidth) + 1, (int)(e.Y / this.cellHeight) + 1,
                    (Control.ModifierKeys & Keys.Shift) != 0, e.Clicks == 2 && Control.MouseButtons == MouseButtons.None);
            }
        }

        /// <summary>
        /// A click makes the instruction under it current (a double click opens it), or else the
        /// nearest instruction on that row, or else the rung. With Shift it extends the selected
        /// range of rungs from the current rung; a plain click clears that range.
        /// </summary>
        internal unsafe void LadderClick(int col, int row, bool bShift, bool bDblClk)
        {
            bool exact = false;
            if (this.iValuePage != 0)
            {
                // Clicks do nothing while a value page is shown.
                return;
            }
            if (bShift)
            {
                // Shift starts a selection only when none is running, so further Shift-clicks
                // extend it instead of starting over.
                if (!Module1.IsSelecting())
                {
                    Module1.StartSelect();
                }
                LLData.pLLData.SelectRungAtRow((uint)row);
                Module1.UpdateSelRange(LLData.pLLData.theScreen.getCur_rung());
            }
            else
            {
                Module1.StopSelect();
                Module1.UnselectAll();
                // Only a plain click records its column for the Branch command.
                this.iLastClickCol = col;
                // A hit from SelectInstAtColRow counts as exact; otherwise SelectInstNearColRow
                // reports through exact whether it landed on the instruction itself.
                if (LLData.pLLData.SelectInstAtColRow((uint)col, (uint)row, bDblClk))
                {
                    exact = true;
                }
                else if (!LLData.pLLData.SelectInstNearColRow((uint)col, (uint)row, &exact))
                {
                    // When neither call finds an instruction, the whole rung at that row becomes
                    // current.
                    LLData.pLLData.SelectRungAtRow((uint)row);
                }
                // The Branch command passes this flag and the clicked column to
                // process_branch_case.
                this.bCurInstSelectedExactly = exact;
            }
            LLData.pLLData.RedrawScreen();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // LadderKey sees each key before the menu shortcuts do, so a key it returns true for
            // never reaches a menu item; Delete and the Ctrl combinations pass through to base.
            if (this.LadderKey(keyData))
            {
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// The cursor keys: Left and Right move along the instructions of a row, Up and Down
        /// follow a branch or go to the rung above or below (with Shift extending the selected
        /// rungs), Page Up and Down move a screen of rungs, Home and End go to the first and last
        /// rung, and Enter opens the current instruction. On a value page the page keys page.
        /// </summary>
        private bool LadderKey(Keys keyData)
        {
            screen_rec screen = LLData.pLLData.theScreen;
            rung_rec rung = screen.getCur_rung();
            clsInstruction inst = screen.getCur_inst();
            Keys key = keyData & Keys.KeyCode;
            if (this.iValuePage != 0)
            {
                if (key == Keys.Next && this.iPageLast + 1 < this.iPageTotal)
                {
                    // Page Down starts the next page right after the last entry shown, and does
                    // nothing on the final page.
                    this.iPageFirst = this.iPageLast + 1;
                }
                else if (key == Keys.Prior && this.iPageFirst > 0)
                {
                    // Page Up steps back by the size of the page just shown: with entries 20 to 39
                    // on screen it goes back 20, to entry 0, and never below 0.
                    this.iPageFirst = Math.Max(0, this.iPageFirst - (this.iPageLast + 1 - this.iPageFirst));
                }
                else if (key == Keys.Escape)
                {
                    this.iValuePage = 0;
                    LLData.pLLData.RedrawScreen();
                    return true;
                }
                else
                {
                    // Any other key goes on to the menus, so shortcuts still work on a value page.
                    return false;
                }
                this.ShowValuePage(true);
                return true;
            }
            // Ctrl and Alt combinations are left to the menu shortcuts.
            if ((keyData & (Keys.Control | Keys.Alt)) != 0)
            {
                return false;
            }
            // Shift with Up or Down starts a selection; any other movement key, with Shift or
            // without, ends it and clears the selected rungs.
            if ((keyData & Keys.Shift) != 0 && (key == Keys.Up || key == Keys.Down))
            {
                if (!Module1.IsSelecting())
                {
                    Module1.StartSelect();
                }
            }
            else if (key == Keys.Up || key == Keys.Down || key == Keys.Left || key == Keys.Right || key == Keys.Prior || key == Keys.Next || key == Keys.Home || key == Keys.End)
            {
                Module1.StopSelect();
                Module1.UnselectAll();
            }
            switch (key)
            {
                case Keys.Left:
                case Keys.Right:
                    // With no current instruction, Left and Right pick the rung's first one; at
                    // the end of a row they stay where they are.
                    if (inst == null)
                    {
                        inst = rung.getRung_firstinst();
                    }
                    else if (((key == Keys.Left) ? inst.getInst_left() : inst.getInst_right()) != null)
                    {
                        inst = (key == Keys.Left) ? inst.getInst_left() : inst.getInst_right();
                    }
                    if (inst != null)
                    {
                        Module1.MakeInstShow(inst, rung);
                    }
                    return true;
                case Keys.Up:
                    // Up follows a branch upward unless Shift is held; otherwise it moves to the
                    // previous rung, stopping before begin_Rung.
                    if (inst != null && inst.getInst_up() != null && (keyData & Keys.Shift) == 0)
                    {
                        Module1.MakeInstShow(inst.getInst_up(), rung);
                    }
                    else if (rung.getPrev_rung() != null && rung.getPrev_rung() != LLData.pLLData.begin_Rung)
                    {
                        Module1.MakeRungShow(rung.getPrev_rung());
                    }
                    return true;
                case Keys.Down:
                    // Down mirrors Up and stops before end_Rung.
                    if (inst != null && inst.getInst_down() != null && (keyData & Keys.Shift) == 0)
                    {
                        Module1.MakeInstShow(inst.getInst_down(), rung);
                    }
                    else if (rung.getNext_rung() != null && rung.getNext_rung() != LLData.pLLData.end_Rung)
                    {
                        Module1.MakeRungShow(rung.getNext_rung());
                    }
                    return true;
                case Keys.Prior:
                case Keys.Next:
                case Keys.Home:
                case Keys.End:
                    // One step is a third of the display rows, at least 1: with 30 rows, Page Down
                    // moves the scroll position 10 rungs on.
                    int page = Math.Max(1, this.numDisplayRows / 3);
                    int pos = (key == Keys.Prior) ? this.vScrollBar.Value - page : (key == Keys.Next) ? this.vScrollBar.Value + page : (key == Keys.Home) ? 1 : LLData.pLLData.CountRungs();
                    // Every target is clamped to 1 through CountRungs; with no rungs, Min gives 0
                    // and Max lifts it back to 1.
                    LLData.pLLData.ScrollGotoNthRung(Math.Max(1, Math.Min(pos, LLData.pLLData.CountRungs())));
                    return true;
                case Keys.Return:
                    if (inst != null)
                    {
                        // Enter opens the current instruction and redraws afterwards; without one,
                        // the key is swallowed anyway.
                        LLData.pLLData.EditCurInst();
                        LLData.pLLData.RedrawScreen();
                    }
                    return true;
            }
            return false;
        }

        /* ---- menu commands ---- */

        /// <summary>
        /// Asks whether to save a changed ladder; false when the user cancels.
        /// </summary>
        private bool OkToDiscard()
        {
            if (!this.AppChangedSinceSave())
            {
                return true;
            }
            DialogResult result = MessageBox.Show(this, "The ladder has changed. Save it first?", this.Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (result == DialogResult.Yes)
            {
                this.miSave_Click(this, EventArgs.Empty);
                // Yes counts as going on only if the save cleared the changed flag; a Save As left
                // with Cancel, or a failed write, keeps the flag set and gives false.
                return !this.AppChangedSinceSave();
            }
            // No discards the changes; Cancel, and closing the box, give false.
            return (result == DialogResult.No);
        }

        private void miNew_Click(object sender, EventArgs e)
        {
            if (this.OkToDiscard())
            {
                // Without a file name, the next Save asks for one.
                this.szFileName = null;
                LLData.pLLData.LLInitBeginningApp();
                Module1.init_new_ll_app();
                LLData.pLLData.LLInitScreenAndDisplay();
            }
        }

        private void miOpen_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "Ladder files (*.ll)|*.ll|All files (*.*)|*.*";
                // The discard question comes first; if it is cancelled, the file dialog never
                // opens.
                if (this.OkToDiscard() && dlg.ShowDialog(this) == DialogResult.OK)
                {
                    this.OpenLL(dlg.FileName);
                    LLData.pLLData.LLInitScreenAndDisplay();
                }
            }
        }

        private void miSave_Click(object sender, EventArgs e)
        {
            if (this.szFileName == null)
            {
                // Save without a name behaves as Save As.
                this.miSaveAs_Click(sender, e);
                return;
            }
            this.SaveLL();
        }

        private void miSaveAs_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "Ladder files (*.ll)|*.ll|All files (*.*)|*.*";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // The name is taken before writing, so it stays set even when SaveLL reports
                    // an error.
                    this.szFileName = dlg.FileName;
                    this.SaveLL();
                }
            }
        }

        private void miImport_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "Ladder files (*.ll)|*.ll|All files (*.*)|*.*";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // Import runs as an edit command whose result is always true, so the ladder is
                    // marked changed and shown at its current rung.
                    this.EditCmd(delegate { this.ImportLL(dlg.FileName); return true; });
                }
            }
        }

        private unsafe void miPrint_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // print_ladder gets an unmanaged ANSI copy of the path, which is freed as soon
                    // as the call returns, so print_ladder must not keep the pointer.
                    sbyte* name = this.StringToASCIIZ(dlg.FileName);
                    LLData.pLLData.print_ladder(name);
                    Marshal.FreeHGlobal(new IntPtr(name));
                }
            }
        }

        private void miPageBreaks_Click(object sender, EventArgs e)
        {
            // The toggle is written to LL2.ini at once.
            this.bPageBreaks = !this.bPageBreaks;
            this.miPageBreaks.Checked = this.bPageBreaks;
            this.SaveSettings();
        }

        private void miEditMode_Click(object sender, EventArgs e)
        {
            if (this.IsEditMode())
            {
                Module1.ExitEditMode();
                this.EnableEditMonitorModeConfiguration();
            }
            else
            {
                Module1.EnterEditMode();
            }
        }

        /// <summary>
        /// The deleted rung is kept for Undelete, to go back after the rung before it.
        /// </summary>
        private void miDeleteRung_Click(object sender, EventArgs e)
        {
            this.EditCmd(delegate {
                rung_rec rung = LLData.pLLData.theScreen.getCur_rung();
                rung_rec prev = LLData.pLLData.delete_rung(rung, true);
                // A null result means nothing was deleted, so no undelete record is made and the
                // ladder is not marked changed.
                if (prev != null)
                {
                    LLData.pLLData.theUndeleteRec.set_UndeleteRung(rung, prev, false);
                }
                return (prev != null);
            });
        }

        private void miCheck_Click(object sender, EventArgs e)
        {
            LLData.CompletionCheckStatus status = LLData.pLLData.completeness_check();
            // There are three outcomes: complete, complete with warnings, or failed; only the
            // first opens a message box here.
            if (status == LLData.CompletionCheckStatus.COMPLETENESS_CHECK_OK)
            {
                this.UpdateStatusBar("");
                this.TellUser("The ladder is complete.", "Completeness Check");
            }
            else if (status == LLData.CompletionCheckStatus.COMPLETENESS_CHECK_HAS_WARNINGS)
            {
                this.UpdateStatusBar("Completeness check: see the warnings.");
            }
            else
            {
                this.UpdateStatusBar("Completeness check failed.");
            }
        }

        private void miMonitorMode_Click(object sender, EventArgs e)
        {
            if (this.IsMonitoring())
            {
                // The value page is dropped before monitor mode is left, so the next redraw shows
                // the ladder.
                this.iValuePage = 0;
                LLData.pLLData.ExitMonitorMode(true);
            }
            else
            {
                LLData.pLLData.EnterMonitorMode();
            }
            // Menus and the mode label are refreshed in both directions.
            this.EnableEditMonitorModeConfiguration();
        }

        private void miTune_Click(object sender, EventArgs e)
        {
            // Tuning needs a current instruction and permission from Module1; the tune-only flag
            // is raised just for this one EditCurInst call.
            if (LLData.pLLData.theScreen.getCur_inst() != null && Module1.TuneConstantPermission())
            {
                Module1.setTuneConstantOnly(true);
                LLData.pLLData.EditCurInst();
                Module1.setTuneConstantOnly(false);
                LLData.pLLData.RedrawScreen();
            }
        }

        /// <summary>
        /// Shows the chosen value page from iPageFirst through the monitor entry of its kind;
        /// false when it has nothing to show.
        /// </summary>
        internal unsafe bool ShowValuePage(bool bNewPage)
        {
            int last = 0, total = 0;
            bool ok = false;
            // The display row count is passed as the page size.
            int numlines = this.numDisplayRows;
            switch (this.iValuePage)
            {
                case 1: ok = LLData.pLLData.monitor_ll_val(this.cValueType, bNewPage, numlines, this.iPageFirst, &last, &total); break;
                case 2: ok = LLData.pLLData.monitor_ll_t_or_c(this.cValueType, bNewPage, numlines, this.iPageFirst, &last, &total); break;
                case 3: ok = LLData.pLLData.monitor_moe_read_val(this.cValueType, bNewPage, numlines, this.iPageFirst, &last, &total); break;
                case 4: ok = LLData.pLLData.monitor_moe_write_val(this.cValueType, bNewPage, numlines, this.iPageFirst, &last, &total); break;
            }
            // Stored for paging; with no page chosen, ok stays false and both values stay 0.
            this.iPageLast = last;
            this.iPageTotal = total;
            return ok;
        }

        internal bool IsShowingValuePage() { return (this.iValuePage != 0); }

        private void LLForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!this.OkToDiscard())
            {
                // Cancelling the save question keeps the window open.
                e.Cancel = true;
            }
            else if (this.IsMonitoring())
            {
                // A closing window leaves monitor mode, passing false where the menu command
                // passes true.
                LLData.pLLData.ExitMonitorMode(false);
            }
        }

        /// <summary>
        /// Save writes the ladder to szFileName.
        /// </summary>
        public void SaveLL()
        {
            if (this.szFileName == null)
            {
                // Save As comes back here with a name set, or leaves everything as it was when
                // cancelled.
                this.miSaveAs_Click(this, EventArgs.Empty);
            }
            else if (Module1.WriteLLFile(this.szFileName))
            {
                // A successful write clears both the changed flag and the tuned-constants flag.
                this.setAppChangedSinceSave(false);
                this.setTunedSomeConstantsSinceSave(false);
            }
            else
            {
                this.Error_Message("Unable to save the ladder to " + this.szFileName);
            }
        }

        public void OpenLL(string fileName)
        {
            if (!Module1.ReadLLFile(fileName, false))
            {
                this.Error_Message(fileName + " is no ladder file.");
                return;
            }
            // The file name is adopted only after a successful read; a failed open keeps the
            // previous name.
            this.szFileName = fileName;
            this.TellNamesNotFound();
        }

        public void ImportLL(string fileName)
        {
            // Import reads with true where Open passes false, and it leaves szFileName untouched.
            if (!Module1.ReadLLFile(fileName, true))
            {
                this.Error_Message(fileName + " is no ladder file.");
                return;
            }
            this.TellNamesNotFound();
        }

        private void TellNamesNotFound()
        {
            if (Module1.MoeNameErrorDuringInstructionLoad())
            {
                this.TellUser("Some names in the file match no value of this ladder; they show as NOT FOUND.", "Names not found");
            }
        }

        /* ---- menus that follow the modes ---- */

        public void EnableEditMonitorModeConfiguration()
        {
            // Editing commands need edit mode and no monitoring; the mode flags are only read
            // here, never changed.
            bool edit = this.IsEditMode() && !this.IsMonitoring();
            foreach (ToolStripItem item in this.editItems)
            {
                item.Enabled = edit;
            }
            foreach (ToolStripItem item in this.monitorItems)
            {
                item.Enabled = this.IsMonitoring();
            }
            foreach (ToolStripItem item in this.notMonitorItems)
            {
                item.Enabled = !this.IsMonitoring();
            }
            // Undelete needs both the editing state and a rung to restore, which
            // EnableUndeleteMenuCmd reports.
            this.miUndelete.Enabled = edit && this.bUndelete;
            this.miEditMode.Checked = this.IsEditMode();
            this.miMonitorMode.Checked = this.IsMonitoring();
            // Monitoring wins over edit mode in the label; with neither, it reads VIEW.
            this.lblMode.Text = this.IsMonitoring() ? "MONITOR" : (this.IsEditMode() ? "EDIT" : "VIEW");
        }

        public void EnableUndeleteMenuCmd(bool bEnable)
        {
            this.bUndelete = bEnable;
            // Applies the same rule as EnableEditMonitorModeConfiguration, so both paths give the
            // same result.
            this.miUndelete.Enabled = bEnable && this.IsEditMode() && !this.IsMonitoring();
        }

        public void UpdateStatusBar(string message) { this.lblMessage.Text = message; }

        public bool FormIsMinimized() { return (base.WindowState == FormWindowState.Minimized); }

        /* ---- messages ---- */

        /// <summary>
        /// Yes gives 1 and No 0.
        /// </summary>
        public int QueryUser(string msg, string title)
        {
            return (MessageBox.Show(this, msg, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) ? 1 : 0;
        }

        /// <summary>
        /// Both strings are read up to their zero byte.
        /// </summary>
        public unsafe int QueryUser(sbyte* szQuery, sbyte* szTitle) { return this.QueryUser(new string(szQuery), new string(szTitle)); }

        public void TellUser(string msg, string title) { MessageBox.Show(this, msg, title, MessageBoxButtons.OK, MessageBoxIcon.Information); }

        public unsafe void TellUser(sbyte* szMsg, sbyte* szTitle) { this.TellUser(new string(szMsg), new string(szTitle)); }

        public void Error_Message(string message) { MessageBox.Show(this, message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation); }

        public void SystemError_Message(string message) { MessageBox.Show(this, message, "System Error", MessageBoxButtons.OK, MessageBoxIcon.Hand); }

        /// <summary>
        /// Copies S as 8-bit characters with a closing zero into buff, which must hold them.
        /// </summary>
        public unsafe sbyte* StringToASCIIZ(string S, sbyte* buff)
        {
            int i;
            for (i = 0; S != null && i < S.Length; i++)
            {
                // Each char is cut to its low 8 bits: 'é' (U+00E9) becomes 0xE9, stored as -23,
                // and a character above U+00FF loses its high byte.
                buff[i] = (sbyte)S[i];
            }
            // A null S writes only the terminator; otherwise buff needs S.Length + 1 bytes.
            buff[i] = 0;
            return buff;
        }

        /// <summary>
        /// A new unmanaged copy of S (Marshal.StringToHGlobalAnsi); the caller owns it.
        /// </summary>
        public unsafe sbyte* StringToASCIIZ(string S) { return (sbyte*)Marshal.StringToHGlobalAnsi(S).ToPointer(); }

        /* ---- mode flags ---- */

        public bool IsMonitoring() { return this.bMonitoring; }
        public void setIsMonitoring(bool b) { this.bMonitoring = b; }
        public bool IsEditMode() { return this.bEditMode; }
        public void setEditMode(bool b) { this.bEditMode = b; }
        public bool TunedSomeConstantsSinceSave() { return this.bTunedSinceSave; }
        public void setTunedSomeConstantsSinceSave(bool b) { this.bTunedSinceSave = b; }
        public bool AnyInstructionLocked() { return this.bAnyLocked; }
        public void setAnyInstructionLocked(bool b) { this.bAnyLocked = b; }
        public bool AppChangedSinceMonRev() { return this.bChangedSinceMonRev; }
        public void setAppChangedSinceMonRev(bool b) { this.bChangedSinceMonRev = b; }
        public bool AppChangedSinceSave() { return this.bChangedSinceSave; }
        public void setAppChangedSinceSave(bool b) { this.bChangedSinceSave = b; }
        public int RunTries() { return this.iRunTries; }
        public void setRunTries(int n) { this.iRunTries = n; }

        /* ---- stored settings ---- */

        public string portconfigRmtAddr { get { return this.szRmtAddr; } set { this.szRmtAddr = value; this.SaveSettings(); } }
        public uint portconfigNetPort { get { return this.uNetPort; } set { this.uNetPort = value; this.SaveSettings(); } }
        public int portconfigTimeOut { get { return this.iTimeOut; } set { this.iTimeOut = value; this.SaveSettings(); } }
        public int portconfigRequestRetries { get { return this.iRequestRetries; } set { this.iRequestRetries = value; this.SaveSettings(); } }
        public string controlApplicationDateStamp { get { return this.szDateStamp; } set { this.szDateStamp = value; this.SaveSettings(); } }
        public bool llformGetCheckComments() { return this.bCheckComments; }
        public void llformSetCheckComments(bool val) { this.bCheckComments = val; this.SaveSettings(); }
        public bool llformGetMatchWholeString() { return this.bMatchWholeString; }
        public void llformSetMatchWholeString(bool val) { this.bMatchWholeString = val; this.SaveSettings(); }
        public bool llformGetPageBreaksInPrintFile() { return this.bPageBreaks; }

        internal static string SettingsFile()
        {
            return Path.Combine(Path.GetDirectoryName(typeof(LLForm).Assembly.Location), "LL2.ini");
        }

        /// <summary>
        /// Reads LL2.ini when it exists; a missing file or line keeps the default.
        /// </summary>
        private void LoadSettings()
        {
            if (!File.Exists(SettingsFile()))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(SettingsFile()))
            {
                int eq = line.IndexOf('=');
                // A line without '=', or starting with it, yields an empty key that no case
                // matches, so it is ignored; keys and values are trimmed, so "NetPort = 5000" is
                // read.
                string value = (eq > 0) ? line.Substring(eq + 1).Trim() : "";
                switch ((eq > 0) ? line.Substring(0, eq).Trim() : "")
                {
                    case "RemoteAddress": this.szRmtAddr = value; break;
                    case "NetPort": uint.TryParse(value, out this.uNetPort); break;
                    case "TimeOut": int.TryParse(value, out this.iTimeOut); break;
                    case "RequestRetries": int.TryParse(value, out this.iRequestRetries); break;
                    case "ControlApplicationDateStamp": this.szDateStamp = value; break;
                    // Only the exact value 1 turns an option on; anything else, "true" included,
                    // turns it off.
                    case "CheckComments": this.bCheckComments = (value == "1"); break;
                    case "MatchWholeString": this.bMatchWholeString = (value == "1"); break;
                    case "PageBreaksInPrintFile": this.bPageBreaks = (value == "1"); break;
                }
            }
        }

        private void SaveSettings()
        {
            // All eight keys are written every time in a fixed order, with booleans as 1 or 0, in
            // the form LoadSettings reads back.
            File.WriteAllLines(SettingsFile(), new string[] {
                "RemoteAddress=" + this.szRmtAddr,
                "NetPort=" + this.uNetPort,
                "TimeOut=" + this.iTimeOut,
                "RequestRetries=" + this.iRequestRetries,
                "ControlApplicationDateStamp=" + this.szDateStamp,
                "CheckComments=" + (this.bCheckComments ? 1 : 0),
                "MatchWholeString=" + (this.bMatchWholeString ? 1 : 0),
                "PageBreaksInPrintFile=" + (this.bPageBreaks ? 1 : 0) });
        }
    }
}
