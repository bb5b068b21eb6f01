/*
 * A modal Windows Forms dialog for one instruction. The clsInstruction stored in pInstBeingEdited
 * fills, reads and toggles the controls through index-based accessors: slot 0 is the instruction
 * value combo and slots 1–3 are the parameter combos. Changes to the instruction type or value
 * selection, and the OK click, are passed back to that same instruction, which validates the input
 * and can flag a slot through setErrorProvider. Each text-taking method has an unsafe overload
 * that turns a null-terminated signed-byte buffer into a string and delegates. Combo entries are
 * wrapper objects whose ToString returns their prompt, so display, sorting and string searches all
 * work on the prompt.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LL2
{
    public partial class DlgInstrValues : Form
    {
        /// <summary>
        /// Holds the most recently constructed dialog; it is assigned only after
        /// InitializeComponent succeeds, so a construction that throws leaves the previous value in
        /// place.
        /// </summary>
        public static DlgInstrValues pDlgInstrValues = null;

        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.Button buttonInstrInfo;
        /// <summary>
        /// The instruction being edited. The event handlers call methods on it without a null
        /// check, so it must be set before any selection change, OK click or info click happens.
        /// </summary>
        public clsInstruction pInstBeingEdited;
        private System.Windows.Forms.ComboBox comboInstrType;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Label lblInstruction;
        private System.Windows.Forms.CheckBox checkBoxUseDisplayName;
        private System.Windows.Forms.TextBox tbDisplayName;
        private System.Windows.Forms.Label lblParam1;
        private System.Windows.Forms.Label lblParam2;
        private System.Windows.Forms.Label lblParam3;
        private System.Windows.Forms.ComboBox comboInstrValue;
        private System.Windows.Forms.ComboBox comboParam1;
        private System.Windows.Forms.ComboBox comboParam2;
        private System.Windows.Forms.ComboBox comboParam3;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.ComponentModel.IContainer components;

        public DlgInstrValues(clsInstruction pInst)
        {
            // Stored before the controls are built, so it is already in place once
            // InitializeComponent has wired the handlers that read it.
            pInstBeingEdited = pInst;
            try
            {
                InitializeComponent();
                pDlgInstrValues = this;
            }
            catch
            {
                // Releases the partly built form and rethrows the original exception, leaving
                // pDlgInstrValues unchanged.
                base.Dispose(true);
                throw;
            }
        }

        public clsInstruction getDlgInst()
        {
            return pInstBeingEdited;
        }

        public void setDlgInst(clsInstruction p)
        {
            pInstBeingEdited = p;
        }

        unsafe public void SetTitle(SByte* szTitle)
        {
            // new string(SByte*) reads bytes up to the first zero and decodes them with the
            // system's default ANSI code page; every other SByte* overload below converts the same
            // way.
            this.SetTitle(new string(szTitle));
        }

        public void SetTitle(string sTitle)
        {
            this.Text = sTitle;
        }

        /// <summary>
        /// MarshalAs U1 makes the bool a single byte for native callers; the same attribute is used
        /// on every bool parameter and return value here.
        /// </summary>
        public void EnableOKButton([MarshalAs(UnmanagedType.U1)] Boolean b)
        {
            buttonOK.Enabled = b;
        }

        public void setUseDisplayNameCheckBox([MarshalAs(UnmanagedType.U1)] Boolean b)
        {
            checkBoxUseDisplayName.Checked = b;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean getUseDisplayNameCheckBox()
        {
            return checkBoxUseDisplayName.Checked;
        }

        public void UseDisplayNameEnabled([MarshalAs(UnmanagedType.U1)] Boolean b)
        {
            checkBoxUseDisplayName.Enabled = b;
            tbDisplayName.Enabled = b;
        }

        unsafe public void SetDisplayName(SByte* sz)
        {
            this.SetDisplayName(new string(sz));
        }

        public void SetDisplayName(string s)
        {
            tbDisplayName.Text = s;
        }

        public string GetDisplayName()
        {
            return tbDisplayName.Text;
        }

        /// <summary>
        /// Copies the display name into the caller's buffer through Module1.StringToASCIIZ; the
        /// textbox limits entry to 256 characters.
        /// </summary>
        unsafe public void szGetDisplayName(SByte* sz)
        {
            Module1.StringToASCIIZ(tbDisplayName.Text, sz);
        }

        /// <summary>
        /// n is the number of parameter rows to show, and each row adds 40 pixels to a base of 155;
        /// e.g. n = 2 gives 2*40+155 = 235. Any n outside 0..3 leaves the height unchanged.
        /// </summary>
        public void SetFormSizeShowParams(int n)
        {
            int yincr = 40;
            int ybaseheight = 155;
            if (n >= 0 && n <= 3)
                this.Height = (n * yincr) + ybaseheight;
        }

        public void InstrTypeResetCombo()
        {
            comboInstrType.Items.Clear();
        }

        public void InstrTypeEnabled([MarshalAs(UnmanagedType.U1)] Boolean b)
        {
            comboInstrType.Enabled = b;
        }

        unsafe public int InstrTypeAddComboItem(SByte* prompt, int val)
        {
            return this.InstrTypeAddComboItem(new string(prompt), val);
        }

        /// <summary>
        /// comboInstrType is not sorted, so the returned index is the position of the newly
        /// appended entry.
        /// </summary>
        public int InstrTypeAddComboItem(string prompt, int val)
        {
            return this.comboInstrType.Items.Add(new CBInstrTypeEntry(prompt, val));
        }

        unsafe public int InstrTypeFindString(SByte* str)
        {
            return this.InstrTypeFindString(new string(str));
        }

        /// <summary>
        /// FindString matches the start of each prompt, ignoring case, and returns -1 when nothing
        /// matches.
        /// </summary>
        public int InstrTypeFindString(string s)
        {
            return this.comboInstrType.FindString(s);
        }

        unsafe public int InstrTypeFindStringExact(SByte* str)
        {
            return this.InstrTypeFindStringExact(new string(str));
        }

        // exact
        public int InstrTypeFindStringExact(string s)
        {
            return this.comboInstrType.FindStringExact(s);
        }

        unsafe public void InstrTypeSetSelected(SByte* str)
        {
            this.InstrTypeSetSelected(new string(str));
        }

        public void InstrTypeSetSelected(string s)
        {
            // A prompt that is not found yields -1, which clears the selection. Any change of
            // SelectedIndex raises OnInstrTypeChanged, so the instruction's callback also runs
            // during programmatic setup.
            this.InstrTypeSetSelected(this.InstrTypeFindStringExact(s));
        }

        public void InstrTypeSetSelected(int itemnum)
        {
            comboInstrType.SelectedIndex = itemnum;
        }

        unsafe public int InstrTypeGetSelectedValue()
        {
            // Passing null means only the type code is returned and no prompt is copied.
            return this.InstrTypeGetSelectedValue(null);
        }

        unsafe public int InstrTypeGetSelectedValue(SByte* s)
        {
            CBInstrTypeEntry item = null;
            // A selected item is required: with no selection, item is null and reading its fields
            // throws.
            item = (CBInstrTypeEntry)comboInstrType.SelectedItem;
            if (s != null)
                Module1.StringToASCIIZ(item.prompt, s);
            return item.val;
        }

        public int InstrTypeGetSelectedValue(ref string s)
        {
            CBInstrTypeEntry item = null;
            item = (CBInstrTypeEntry)comboInstrType.SelectedItem;
            // The prompt is written only when s is non-null on entry, so a caller that wants it
            // must pass a non-null string in.
            if (s != null)
                s = item.prompt;
            return item.val;
        }

        unsafe public void InstrParamSetLabel(int n, SByte* szLabel)
        {
            this.InstrParamSetLabel(n, new string(szLabel));
        }

        public void InstrParamSetLabel(int n, string s)
        {
            // Slot numbering shared by all the InstrParam methods: 0 is the instruction value, 1–3
            // are the parameters. Other values of n are ignored here.
            switch (n)
            {
                case 0:
                    lblInstruction.Text = s;
                    break;
                case 1:
                    lblParam1.Text = s;
                    break;
                case 2:
                    lblParam2.Text = s;
                    break;
                case 3:
                    lblParam3.Text = s;
                    break;
            }
        }

        public void InstrParamEnable(int n, [MarshalAs(UnmanagedType.U1)] Boolean b)
        {
            switch (n)
            {
                case 0:
                    comboInstrValue.Enabled = b;
                    break;
                case 1:
                    comboParam1.Enabled = b;
                    break;
                case 2:
                    comboParam2.Enabled = b;
                    break;
                case 3:
                    comboParam3.Enabled = b;
                    break;
            }
        }

        public int InstrParamGetCount(int n)
        {
            int retval;
            switch (n)
            {
                case 0:
                    retval = comboInstrValue.Items.Count;
                    break;
                case 1:
                    retval = comboParam1.Items.Count;
                    break;
                case 2:
                    retval = comboParam2.Items.Count;
                    break;
                case 3:
                    retval = comboParam3.Items.Count;
                    break;
                default:
                    retval = 0;
                    break;
            }
            return retval;
        }

        public void InstrParamShowDropDown(int n)
        {
            // An empty list is never dropped down. A slot outside 0..3 counts as empty, so it also
            // returns here.
            if (this.InstrParamGetCount(n) <= 0)
                return;

            switch (n)
            {
                case 0:
                    comboInstrValue.DroppedDown = true;
                    break;
                case 1:
                    comboParam1.DroppedDown = true;
                    break;
                case 2:
                    comboParam2.DroppedDown = true;
                    break;
                case 3:
                    comboParam3.DroppedDown = true;
                    break;
            }
        }

        public void InstrParamSetFocus(int n)
        {
            switch (n)
            {
                case 0:
                    comboInstrValue.Focus();
                    break;
                case 1:
                    comboParam1.Focus();
                    break;
                case 2:
                    comboParam2.Focus();
                    break;
                case 3:
                    comboParam3.Focus();
                    break;
            }
        }

        public void InstrParamResetCombo(int n)
        {
            switch (n)
            {
                case 0:
                    comboInstrValue.Items.Clear();
                    break;
                case 1:
                    comboParam1.Items.Clear();
                    break;
                case 2:
                    comboParam2.Items.Clear();
                    break;
                case 3:
                    comboParam3.Items.Clear();
                    break;
            }
        }

        unsafe public int InstrParamAddComboItem(int n, SByte* prompt, val_rec val)
        {
            return this.InstrParamAddComboItem(n, new string(prompt), val);
        }

        /// <summary>
        /// Returns -1 without adding anything when n is outside 0..3. The value and parameter
        /// combos are Sorted, so the returned index is the item's sorted position by prompt, not
        /// the end of the list.
        /// </summary>
        public int InstrParamAddComboItem(int n, string prompt, val_rec val)
        {
            int retval = -1;
            CBValRecEntry newItem = null;
            newItem = new CBValRecEntry(prompt, val);
            switch (n)
            {
                case 0:
                    retval = comboInstrValue.Items.Add(newItem);
                    break;
                case 1:
                    retval = comboParam1.Items.Add(newItem);
                    break;
                case 2:
                    retval = comboParam2.Items.Add(newItem);
                    break;
                case 3:
                    retval = comboParam3.Items.Add(newItem);
                    break;
            }
            return retval;
        }

        unsafe public int InstrParamInsertComboItem(int n, int itemnum, SByte* prompt, val_rec val)
        {
            return this.InstrParamInsertComboItem(n, itemnum, new string(prompt), val);
        }

        /* ignores itemnum and adds through InstrParamAddComboItem. */
        public int InstrParamInsertComboItem(int n, int itemnum, string prompt, val_rec val)
        {
            // itemnum is not used; because the target combos are Sorted, the position is decided
            // by the prompt anyway.
            return this.InstrParamAddComboItem(n, prompt, val);
        }

        unsafe public int InstrParamFindString(int n, SByte* str)
        {
            return this.InstrParamFindString(n, new string(str));
        }

        /* returns -1 if not found. */
        public int InstrParamFindString(int n, string s)
        {
            int itemnum;
            switch (n)
            {
                case 0:
                    itemnum = comboInstrValue.FindString(s);
                    break;
                case 1:
                    itemnum = comboParam1.FindString(s);
                    break;
                case 2:
                    itemnum = comboParam2.FindString(s);
                    break;
                case 3:
                    itemnum = comboParam3.FindString(s);
                    break;
                default:
                    itemnum = -1;
                    break;
            }
            return itemnum;
        }

        unsafe public int InstrParamFindStringExact(int n, SByte* str)
        {
            return this.InstrParamFindStringExact(n, new string(str));
        }

        public int InstrParamFindStringExact(int n, string s)
        {
            int itemnum;
            switch (n)
            {
                case 0:
                    itemnum = comboInstrValue.FindStringExact(s);
                    break;
                case 1:
                    itemnum = comboParam1.FindStringExact(s);
                    break;
                case 2:
                    itemnum = comboParam2.FindStringExact(s);
                    break;
                case 3:
                    itemnum = comboParam3.FindStringExact(s);
                    break;
                default:
                    itemnum = -1;
                    break;
            }
            return itemnum;
        }

        unsafe public val_rec InstrParamGetSelected(int n)
        {
            return this.InstrParamGetSelected(n, null);
        }

        unsafe public val_rec InstrParamGetSelected(int n, SByte* s)
        {
            return this.InstrParamGetSelected(n, s, null);
        }

        /// <summary>
        /// Both out strings are cleared first, so a slot outside 0..3 returns null with both
        /// strings null. newString is the combo's current text, which the user can type freely
        /// because these combos are editable. origString is the selected entry's prompt and is set
        /// only when an entry is selected.
        /// </summary>
        public val_rec InstrParamGetSelected(int n, ref string newString, ref string origString)
        {
            CBValRecEntry item = null;
            item = null;
            newString = null;
            origString = null;
            switch (n)
            {
                case 0:
                    newString = comboInstrValue.Text;
                    item = (CBValRecEntry)comboInstrValue.SelectedItem;
                    break;
                case 1:
                    newString = comboParam1.Text;
                    item = (CBValRecEntry)comboParam1.SelectedItem;
                    break;
                case 2:
                    newString = comboParam2.Text;
                    item = (CBValRecEntry)comboParam2.SelectedItem;
                    break;
                case 3:
                    newString = comboParam3.Text;
                    item = (CBValRecEntry)comboParam3.SelectedItem;
                    break;
            }
            val_rec pvalrec;
            if (item != null)
            {
                origString = item.prompt;
                pvalrec = item.val;
            }
            else
            {
                // With no selected entry the result is null, so callers must handle a null
                // val_rec.
                pvalrec = null;
            }
            return pvalrec;
        }

        unsafe public void InstrParamSetSelected(int n, SByte* str)
        {
            this.InstrParamSetSelected(n, new string(str));
        }

        public void InstrParamSetSelected(int n, string s)
        {
            // An unmatched prompt gives -1, which clears the selection. For slot 0 the change
            // raises OnInstrValueSelectedIndexChanged and reaches the instruction.
            this.InstrParamSetSelected(n, this.InstrParamFindStringExact(n, s));
        }

        public void InstrParamSetSelected(int n, int itemnum)
        {
            switch (n)
            {
                case 0:
                    comboInstrValue.SelectedIndex = itemnum;
                    break;
                case 1:
                    comboParam1.SelectedIndex = itemnum;
                    break;
                case 2:
                    comboParam2.SelectedIndex = itemnum;
                    break;
                case 3:
                    comboParam3.SelectedIndex = itemnum;
                    break;
            }
        }

        unsafe public void InstrParamUpdateSelectedItem(int n, SByte* szPrompt, val_rec newval)
        {
            this.InstrParamUpdateSelectedItem(n, new string(szPrompt), newval);
        }

        /// <summary>
        /// The selected entry is changed in place. The combo is not re-sorted, and there must be a
        /// selection for an n in 0..3, or the assignment below dereferences null.
        /// </summary>
        public void InstrParamUpdateSelectedItem(int n, string sPrompt, val_rec newval)
        {
            CBValRecEntry item = null;
            switch (n)
            {
                case 0:
                    item = (CBValRecEntry)comboInstrValue.SelectedItem;
                    break;
                case 1:
                    item = (CBValRecEntry)comboParam1.SelectedItem;
                    break;
                case 2:
                    item = (CBValRecEntry)comboParam2.SelectedItem;
                    break;
                case 3:
                    item = (CBValRecEntry)comboParam3.SelectedItem;
                    break;
                default:
                    // An out-of-range slot is ignored rather than touching a null item.
                    return;
            }

            item.prompt = sPrompt;
            item.val = newval;
        }

        void DisposeComponents()
        {
            // The container owns errorProvider, which was created with it, so disposing the
            // container also releases the provider.
            if (components != null)
            {
                IDisposable disposableComponents = components;
                if (disposableComponents != null)
                    disposableComponents.Dispose();
            }
        }

        /// <summary>
        /// Builds the layout and wires the handlers. comboInstrType is DropDownList, so only listed
        /// types can be chosen, while the value and parameter combos are editable and Sorted. The
        /// checkbox has AutoCheck off, so only the click and text handlers change its state. OK has
        /// no DialogResult, so it closes only after buttonOK_Click validates; Cancel closes
        /// directly and Esc maps to it.
        /// </summary>
        void InitializeComponent()
        {
            ComponentResourceManager resources = null;
            this.components = new System.ComponentModel.Container();
            resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgInstrValues));
            this.comboInstrType = new System.Windows.Forms.ComboBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.lblInstruction = new System.Windows.Forms.Label();
            this.checkBoxUseDisplayName = new System.Windows.Forms.CheckBox();
            this.tbDisplayName = new System.Windows.Forms.TextBox();
            this.lblParam1 = new System.Windows.Forms.Label();
            this.lblParam2 = new System.Windows.Forms.Label();
            this.lblParam3 = new System.Windows.Forms.Label();
            this.comboInstrValue = new System.Windows.Forms.ComboBox();
            this.comboParam1 = new System.Windows.Forms.ComboBox();
            this.comboParam2 = new System.Windows.Forms.ComboBox();
            this.comboParam3 = new System.Windows.Forms.ComboBox();
            this.errorProvider = new ErrorProvider(components);
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonInstrInfo = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // comboInstrType
            // 
            this.comboInstrType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboInstrType.FormattingEnabled = true;
            this.comboInstrType.Location = new System.Drawing.Point(6, 8);
            this.comboInstrType.Name = "comboInstrType";
            this.comboInstrType.Size = new System.Drawing.Size(273, 21);
            this.comboInstrType.TabIndex = 0;
            this.comboInstrType.SelectedIndexChanged += new System.EventHandler(this.OnInstrTypeChanged);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(531, 47);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(60, 26);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(531, 10);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(60, 26);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // lblInstruction
            // 
            this.lblInstruction.AutoSize = true;
            this.lblInstruction.Location = new System.Drawing.Point(7, 38);
            this.lblInstruction.Name = "lblInstruction";
            this.lblInstruction.Size = new System.Drawing.Size(119, 13);
            this.lblInstruction.TabIndex = 4;
            this.lblInstruction.Text = "INSTRUCTION VALUE";
            // 
            // checkBoxUseDisplayName
            // 
            this.checkBoxUseDisplayName.AutoCheck = false;
            this.checkBoxUseDisplayName.AutoSize = true;
            this.checkBoxUseDisplayName.Location = new System.Drawing.Point(8, 90);
            this.checkBoxUseDisplayName.Name = "checkBoxUseDisplayName";
            this.checkBoxUseDisplayName.Size = new System.Drawing.Size(116, 17);
            this.checkBoxUseDisplayName.TabIndex = 5;
            this.checkBoxUseDisplayName.Text = "Use Display Name:";
            this.checkBoxUseDisplayName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkBoxUseDisplayName.UseVisualStyleBackColor = true;
            this.checkBoxUseDisplayName.Click += new System.EventHandler(this.OnUseDisplayNameClick);
            // 
            // tbDisplayName
            // 
            this.tbDisplayName.Location = new System.Drawing.Point(127, 90);
            this.tbDisplayName.MaxLength = 256;
            this.tbDisplayName.Name = "tbDisplayName";
            this.tbDisplayName.Size = new System.Drawing.Size(369, 20);
            this.tbDisplayName.TabIndex = 6;
            this.tbDisplayName.TextChanged += new System.EventHandler(this.OnDisplayNameTextChanged);
            // 
            // lblParam1
            // 
            this.lblParam1.AutoSize = true;
            this.lblParam1.Location = new System.Drawing.Point(8, 133);
            this.lblParam1.Name = "lblParam1";
            this.lblParam1.Size = new System.Drawing.Size(46, 13);
            this.lblParam1.TabIndex = 7;
            this.lblParam1.Text = "Param1:";
            this.lblParam1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblParam2
            // 
            this.lblParam2.AutoSize = true;
            this.lblParam2.Location = new System.Drawing.Point(8, 174);
            this.lblParam2.Name = "lblParam2";
            this.lblParam2.Size = new System.Drawing.Size(46, 13);
            this.lblParam2.TabIndex = 8;
            this.lblParam2.Text = "Param2:";
            this.lblParam2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblParam3
            // 
            this.lblParam3.AutoSize = true;
            this.lblParam3.Location = new System.Drawing.Point(8, 214);
            this.lblParam3.Name = "lblParam3";
            this.lblParam3.Size = new System.Drawing.Size(46, 13);
            this.lblParam3.TabIndex = 9;
            this.lblParam3.Text = "Param3:";
            this.lblParam3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // comboInstrValue
            // 
            this.comboInstrValue.FormattingEnabled = true;
            this.comboInstrValue.Location = new System.Drawing.Point(8, 53);
            this.comboInstrValue.MaxLength = 256;
            this.comboInstrValue.Name = "comboInstrValue";
            this.comboInstrValue.Size = new System.Drawing.Size(506, 21);
            this.comboInstrValue.Sorted = true;
            this.comboInstrValue.TabIndex = 10;
            this.comboInstrValue.SelectedIndexChanged += new System.EventHandler(this.OnInstrValueSelectedIndexChanged);
            // 
            // comboParam1
            // 
            this.comboParam1.FormattingEnabled = true;
            this.comboParam1.Location = new System.Drawing.Point(70, 130);
            this.comboParam1.MaxLength = 256;
            this.comboParam1.Name = "comboParam1";
            this.comboParam1.Size = new System.Drawing.Size(444, 21);
            this.comboParam1.Sorted = true;
            this.comboParam1.TabIndex = 11;
            // 
            // comboParam2
            // 
            this.comboParam2.FormattingEnabled = true;
            this.comboParam2.Location = new System.Drawing.Point(70, 170);
            this.comboParam2.MaxLength = 256;
            this.comboParam2.Name = "comboParam2";
            this.comboParam2.Size = new System.Drawing.Size(444, 21);
            this.comboParam2.Sorted = true;
            this.comboParam2.TabIndex = 12;
            // 
            // comboParam3
            // 
            this.comboParam3.FormattingEnabled = true;
            this.comboParam3.Location = new System.Drawing.Point(70, 210);
            this.comboParam3.MaxLength = 256;
            this.comboParam3.Name = "comboParam3";
            this.comboParam3.Size = new System.Drawing.Size(444, 21);
            this.comboParam3.Sorted = true;
            this.comboParam3.TabIndex = 13;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // buttonHelp
            // 
            this.buttonHelp.Location = new System.Drawing.Point(531, 85);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new System.Drawing.Size(60, 26);
            this.buttonHelp.TabIndex = 14;
            this.buttonHelp.Text = "Help";
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // buttonInstrInfo
            // 
            this.buttonInstrInfo.Location = new System.Drawing.Point(297, 8);
            this.buttonInstrInfo.Name = "buttonInstrInfo";
            this.buttonInstrInfo.Size = new System.Drawing.Size(124, 23);
            this.buttonInstrInfo.TabIndex = 15;
            this.buttonInstrInfo.Text = "Instruction Information";
            this.buttonInstrInfo.UseVisualStyleBackColor = true;
            this.buttonInstrInfo.Click += new System.EventHandler(this.buttonInstrInfo_Click);
            // 
            // DlgInstrValues
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = AutoValidate.EnableAllowFocusChange;

            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(606, 246);
            this.Controls.Add(this.buttonInstrInfo);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.comboParam3);
            this.Controls.Add(this.comboParam2);
            this.Controls.Add(this.comboParam1);
            this.Controls.Add(this.comboInstrValue);
            this.Controls.Add(this.lblParam3);
            this.Controls.Add(this.lblParam2);
            this.Controls.Add(this.lblParam1);
            this.Controls.Add(this.tbDisplayName);
            this.Controls.Add(this.checkBoxUseDisplayName);
            this.Controls.Add(this.lblInstruction);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.comboInstrType);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgInstrValues";
            this.Text = "Edit Instruction";

            this.Shown += new EventHandler(OnShown);
            this.HelpRequested += new HelpEventHandler(DlgInstrValues_HelpRequested);

            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        void OnShown(object sender, EventArgs e)
        {
        }

        void OnInstrTypeChanged(object sender, EventArgs e)
        {
            // Forwards the type change to the instruction, passing this dialog so the callback can
            // use the accessors above.
            getDlgInst().DlgOnInstrTypeChanged(this);
        }

        void OnDisplayNameTextChanged(object sender, EventArgs e)
        {
            Boolean bCheck;
            // Keeps the checkbox tied to the text: typing a name ticks it and clearing the name
            // unticks it.
            if (tbDisplayName.Text.Length > 0)
                bCheck = true;
            else
                bCheck = false;
            checkBoxUseDisplayName.Checked = bCheck;
        }

        void OnUseDisplayNameClick(object sender, EventArgs e)
        {
            Boolean bCheck;
            // A click never toggles the box by itself because AutoCheck is off. It ticks only if
            // the box is unticked and a name is present; every other click leaves it unticked.
            // E.g. name "abc" unticked → ticked, click again → unticked; with an empty name it
            // stays unticked.
            if (checkBoxUseDisplayName.CheckState == System.Windows.Forms.CheckState.Unchecked && tbDisplayName.Text.Length > 0)
                bCheck = true;
            else
                bCheck = false;
            checkBoxUseDisplayName.Checked = bCheck;
        }

        void OnInstrValueSelectedIndexChanged(object sender, EventArgs e)
        {
            // Forwards a change of the value selection to the instruction, as for the type combo.
            getDlgInst().DlgOnInstrValueSelectedIndexChanged(this);
        }

        public void setErrorProvider(int iParam, string err)
        {
            // Shows err beside the chosen slot's combo; an empty err clears the indicator. Any
            // other index is reported through Module1.Error_Message with the index and text.
            switch (iParam)
            {
                case 0:
                    errorProvider.SetError(comboInstrValue, err);
                    break;
                case 1:
                    errorProvider.SetError(comboParam1, err);
                    break;
                case 2:
                    errorProvider.SetError(comboParam2, err);
                    break;
                case 3:
                    errorProvider.SetError(comboParam3, err);
                    break;
                default:
                    Module1.Error_Message(string.Format("Invalid comboParam(iParam={0}): {1}", iParam, err));
                    break;
            }
        }

        void buttonOK_Click(object sender, EventArgs e)
        {
            // When validation fails the dialog stays open, leaving any errors the instruction set
            // visible; setting DialogResult closes the modal dialog with OK.
            if (getDlgInst().ValidateDlgInstrValues(this) == false)
                return;
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        void DlgInstrValues_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // F1 and the Help button open the same topic from the main form's help file.
            System.Windows.Forms.Help.ShowHelp(this, LLForm.pLLForm.llHelpProvider.HelpNamespace, LLHelp.EditInstruction());
        }

        void buttonHelp_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Help.ShowHelp(this, LLForm.pLLForm.llHelpProvider.HelpNamespace, LLHelp.EditInstruction());
        }

        void buttonInstrInfo_Click(object sender, EventArgs e)
        {
            // The topic index comes from the instruction's own type, not from the combo's selected
            // entry.
            int instIndex = getDlgInst().getInst_type();
            System.Windows.Forms.Help.ShowHelp(this, LLForm.pLLForm.llHelpProvider.HelpNamespace, LLHelp.InstructionReference(instIndex));
        }

        /*clean up any resources being used.  */
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            // When disposing, components are released first and the base form is disposed in
            // finally, so it is released even if component disposal throws. The finalizer path
            // only runs the base cleanup.
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Entry for comboInstrType: prompt is the shown and searched text, and val is the type
        /// code returned by InstrTypeGetSelectedValue.
        /// </summary>
        class CBInstrTypeEntry
        {
            public string prompt;
            public int val;
            unsafe public CBInstrTypeEntry(SByte* s)
            {
                prompt = new string(s);
                val = 0;
            }

            unsafe public CBInstrTypeEntry(SByte* s, int v)
            {
                prompt = new string(s);
                val = v;
            }

            public CBInstrTypeEntry(string s)
            {
                prompt = s;
                val = 0;
            }

            public CBInstrTypeEntry(string s, int v)
            {
                prompt = s;
                val = v;
            }

            public override string ToString()
            {
                return prompt;
            }
        }

        /// <summary>
        /// Entry for the value and parameter combos. val may be null, and both fields are public so
        /// InstrParamUpdateSelectedItem can change a listed entry in place.
        /// </summary>
        class CBValRecEntry
        {
            public string prompt;
            public val_rec val;
            unsafe public CBValRecEntry(SByte* s)
            {
                prompt = new string(s);
                val = null;
            }

            unsafe public CBValRecEntry(SByte* s, val_rec v)
            {
                prompt = new string(s);
                val = v;
            }

            public CBValRecEntry(string s)
            {
                prompt = s;
                val = null;
            }

            public CBValRecEntry(string s, val_rec v)
            {
                prompt = s;
                val = v;
            }

            public override string ToString()
            {
                return prompt;
            }
        }
    }
}
