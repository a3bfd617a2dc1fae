/*
 * Runs a multi-step wizard dialog: numbered step pages sit in a content panel above a bar of Back,
 * Next, Finish, Cancel and OK buttons. Callers add pages with AddPage and pick the first one with
 * SetCurrentStep before the form loads, because the first page is only shown in the Load handler.
 * Next and Back move currentStep and call SelectStep, which lays out the page and sets which
 * buttons are enabled. Info pages fill the whole content panel; other pages appear under one
 * shared header. A keyboard hook is started on Load and cleared on closing, and every resize keeps
 * an 85/15 height split between content and buttons.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;

using IBM.SysMgmt.SC.SysUpdates.UI.Common.Helper;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Controls;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Forms.WizardTemplate;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;
using IBM.SysMgmt.SC.SysUpdates.Configuration;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;
using IBM.SysMgmt.Common.License;


namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Forms
{
    public class FrmWizardForm : Form
    {
        [DllImport("USER32.DLL")]
        public static extern int GetSystemMenu(int hwnd, int bRevert);

        [DllImport("USER32.DLL")]
        public static extern int RemoveMenu(int hMenu, int nPosition, int wFlags);

        private System.ComponentModel.IContainer components = null;
        private Button btnCancel;
        private Button btnNext;
        private Button btnBack;
        private Panel panelUserControlContainer;
        private Panel panelHeader;
        private Button btnOK;
        private Panel panelContainer;
        private Panel panelFourButton;
        private Panel panel2;
        private Panel panel1;
        private Button btnFinish;
        private FlowLayoutPanel flowLayoutPanel1;
        private Label label2;
        private Label label1;

        private PropertyCollection properties = new PropertyCollection();
        private int pageCount;
        private WizardResult result = WizardResult.Default;
        private string resultText;
        private string resultDetail;
        /// <summary>
        /// Steps are looked up by key, and the last step is taken to be Count - 1, so keys must run
        /// 0 to Count - 1 with no gaps; for example, pages added as 0, 1 and 2 make step 2 the last
        /// one, and a missing key makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public Dictionary<int, UCStepupWizardBase> dictionaryStep = new Dictionary<int, UCStepupWizardBase>();
        /// <summary>
        /// Index of the page on screen; it is changed by SetCurrentStep, Next and Back.
        /// </summary>
        public int currentStep = 0;
        /// <summary>
        /// Step on which Back is disabled; it defaults to 0 and is set only together with
        /// currentStep in SetCurrentStep.
        /// </summary>
        private int startPage;
        /// <summary>
        /// A single header instance is reparented and retitled for every page that is not an info
        /// page.
        /// </summary>
        private WizardHeader header = new WizardHeader();
        /// <summary>
        /// Its hook is started in FrmWizard_Load and cleared in OnClosing, so the two calls stay
        /// paired over the form's lifetime.
        /// </summary>
        private KeyboardControl control = new KeyboardControl();

        public FrmWizardForm()
        {
            if (dictionaryStep.Count>0)
            { 
                SelectStep(currentStep);
            }
            // The buttons only exist after InitializeComponent, so InitUILanguage must run after
            // it.
            InitializeComponent();
            this.InitUILanguage();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places a 800x500 content panel above a 60-pixel button bar at y=497; two 1-pixel strips
        /// docked at the bar's top, light over dark, draw a separator line. The flow panel lays
        /// buttons out right to left, so Cancel is rightmost, followed by OK, Finish and Next, with
        /// Back leftmost; the two 12-pixel labels are spacers, and Finish starts disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelFourButton = new Panel();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.btnCancel = new Button();
            this.btnOK = new Button();
            this.label2 = new Label();
            this.btnFinish = new Button();
            this.label1 = new Label();
            this.btnNext = new Button();
            this.btnBack = new Button();
            this.panel2 = new Panel();
            this.panel1 = new Panel();
            this.panelUserControlContainer = new Panel();
            this.panelHeader = new Panel();
            this.panelContainer = new Panel();
            this.panelFourButton.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelFourButton
            // 
            this.panelFourButton.BackColor = SystemColors.Control;
            this.panelFourButton.Controls.Add(this.flowLayoutPanel1);
            this.panelFourButton.Controls.Add(this.panel2);
            this.panelFourButton.Controls.Add(this.panel1);
            this.panelFourButton.Location = new Point(0, 497);
            this.panelFourButton.Margin = new Padding(0);
            this.panelFourButton.Name = "panelFourButton";
            this.panelFourButton.Size = new Size(792, 60);
            this.panelFourButton.TabIndex = 2;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.btnCancel);
            this.flowLayoutPanel1.Controls.Add(this.btnOK);
            this.flowLayoutPanel1.Controls.Add(this.label2);
            this.flowLayoutPanel1.Controls.Add(this.btnFinish);
            this.flowLayoutPanel1.Controls.Add(this.label1);
            this.flowLayoutPanel1.Controls.Add(this.btnNext);
            this.flowLayoutPanel1.Controls.Add(this.btnBack);
            this.flowLayoutPanel1.FlowDirection = FlowDirection.RightToLeft;
            this.flowLayoutPanel1.Location = new Point(12, 9);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new Size(651, 30);
            this.flowLayoutPanel1.TabIndex = 7;
            // 
            // btnCancel
            // 
            this.btnCancel.AccessibleDescription = "Cancel";
            this.btnCancel.AccessibleName = "Cancel";
            this.btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnCancel.AutoSize = true;
            this.btnCancel.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new Point(573, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.None;
            this.btnOK.AutoSize = true;
            this.btnOK.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnOK.Location = new Point(492, 3);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 25);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "&OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // label2
            // 
            this.label2.Location = new Point(474, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(12, 23);
            this.label2.TabIndex = 8;
            // 
            // btnFinish
            // 
            this.btnFinish.AutoSize = true;
            this.btnFinish.Enabled = false;
            this.btnFinish.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnFinish.Location = new Point(393, 3);
            this.btnFinish.Name = "btnFinish";
            this.btnFinish.Size = new Size(75, 25);
            this.btnFinish.TabIndex = 6;
            this.btnFinish.Text = "&Finish";
            this.btnFinish.UseVisualStyleBackColor = true;
            this.btnFinish.Click += new EventHandler(this.btnFinish_Click);
            // 
            // label1
            // 
            this.label1.Location = new Point(375, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(12, 23);
            this.label1.TabIndex = 7;
            // 
            // btnNext
            // 
            this.btnNext.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnNext.AutoSize = true;
            this.btnNext.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnNext.Location = new Point(294, 3);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new Size(75, 25);
            this.btnNext.TabIndex = 1;
            this.btnNext.Text = "&Next >";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new EventHandler(this.btnNext_Click);
            // 
            // btnBack
            // 
            this.btnBack.AccessibleDescription = "Back";
            this.btnBack.AccessibleName = "Back";
            this.btnBack.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnBack.AutoSize = true;
            this.btnBack.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnBack.Location = new Point(213, 3);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new Size(75, 25);
            this.btnBack.TabIndex = 0;
            this.btnBack.Text = "< &Back";
            this.btnBack.UseVisualStyleBackColor = true;
            this.btnBack.Click += new EventHandler(this.btnBack_Click);
            // 
            // panel2
            // 
            this.panel2.BackColor = SystemColors.ControlDark;
            this.panel2.Dock = DockStyle.Top;
            this.panel2.Location = new Point(0, 1);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(792, 1);
            this.panel2.TabIndex = 5;
            // 
            // panel1
            // 
            this.panel1.BackColor = SystemColors.ControlLight;
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(792, 1);
            this.panel1.TabIndex = 0;
            // 
            // panelUserControlContainer
            // 
            this.panelUserControlContainer.Dock = DockStyle.Fill;
            this.panelUserControlContainer.Location = new Point(3, 101);
            this.panelUserControlContainer.Name = "panelUserControlContainer";
            this.panelUserControlContainer.Size = new Size(794, 387);
            this.panelUserControlContainer.TabIndex = 3;
            // 
            // panelHeader
            // 
            this.panelHeader.Location = new Point(0, 0);
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new Size(200, 100);
            this.panelHeader.TabIndex = 0;
            // 
            // panelContainer
            // 
            this.panelContainer.BackgroundImageLayout = ImageLayout.Stretch;
            this.panelContainer.Location = new Point(0, 0);
            this.panelContainer.Margin = new Padding(0);
            this.panelContainer.Name = "panelContainer";
            this.panelContainer.Size = new Size(800, 500);
            this.panelContainer.TabIndex = 0;
            // 
            // FrmWizardForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.ClientSize = new Size(800, 560);
            this.Controls.Add(this.panelContainer);
            this.Controls.Add(this.panelFourButton);
            this.Name = "FrmWizardForm";
            this.ShowIcon = false;
            this.SizeGripStyle = SizeGripStyle.Show;
            this.Text = "FrmWizardForm";
            this.Load += new EventHandler(this.FrmWizard_Load);
            this.SizeChanged += new EventHandler(this.ResizeComponentEvent);
            this.panelFourButton.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Replaces the designer's English captions with localized text for the same five buttons.
        /// </summary>
        private void InitUILanguage()
        {
            this.btnCancel.Text = LanguageManager.GetMessage("Common_Button_&Cancel");
            this.btnNext.Text =   LanguageManager.GetMessage("Common_Button_&Next");
            this.btnBack.Text = LanguageManager.GetMessage("Common_Button_&Back");
            this.btnOK.Text = LanguageManager.GetMessage("Common_Button_&OK");
            this.btnFinish.Text = LanguageManager.GetMessage("Common_Button_&Finish");
        }

        private void resizeComponent()
        {
            // Content gets 85% of the form height and the button bar gets the remaining 15% below
            // it; for example, a form 600 high gives a 510-high panel and a bar at top 510 that is
            // 90 high.
            panelContainer.Width = Convert.ToInt32(this.Size.Width);
            panelContainer.Height = Convert.ToInt32(this.Size.Height * 0.85);
            
            panelFourButton.Top = Convert.ToInt32(this.Size.Height * 0.85);
            panelFourButton.Width = Convert.ToInt32(this.Size.Width);
            panelFourButton.Height = Convert.ToInt32(this.Size.Height * 0.15);

            // Final left edges chain from Back at 40% of the bar width; with a width of 800, Back
            // is at 320, Next at 396, Finish at 486, Cancel at 581 and OK at 480.
            btnCancel.Left = Convert.ToInt32(panelFourButton.Width * 0.75);
            btnBack.Left = Convert.ToInt32(panelFourButton.Width * 0.4);
            btnNext.Left = btnBack.Left + 76;
            btnFinish.Left = btnNext.Left + 90;
            btnCancel.Left = btnFinish.Left + 95;

            btnCancel.Top = Convert.ToInt32(panelFourButton.Height * 0.15);
            btnNext.Top = Convert.ToInt32(panelFourButton.Height * 0.15);
            btnBack.Top = Convert.ToInt32(panelFourButton.Height * 0.15);
            btnFinish.Top = Convert.ToInt32(panelFourButton.Height * 0.15);
            btnOK.Left = Convert.ToInt32(panelFourButton.Width * 0.6);
            btnOK.Top = Convert.ToInt32(panelFourButton.Height * 0.15);
        }

        private void FrmWizard_Load(object sender, EventArgs e)
        {
            try
            {
                this.RemoveXButton(this.Handle.ToInt32());
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                // Without USER32 (Mono) the close button stays; the rest of Load still runs.
            }
            this.control.Hook_Start();
            // Passing false shows the four wizard buttons and hides OK.
            this.VisibleButtonOkOnly(false);
            resizeComponent();
            // The constructor's page check sees an empty dictionary, so this is where the first
            // page actually appears.
            if (dictionaryStep.Count > 0)
            {
                SelectStep(currentStep);
                // A wizard that starts on its last step cannot go on: Next is disabled, Finish enabled.
                if (currentStep == dictionaryStep.Count - 1)
                {
                    this.btnNext.Enabled = false;
                    this.btnFinish.Enabled = true;
                }
            }
        }

        public int PageCount
        {
            get { return pageCount; }
        }

        public WizardResult Result
        {
            get { return result; }
            set { result = value; }
        }

        public string ResultText
        {
            get { return resultText; }

            set { resultText = value; }
        }

        public string ResultDetail
        {
            get { return resultDetail; }

            set { resultDetail = value; }
        }

        public Button ButtonPrevious
        {
            get { return btnBack; }
        }

        public Button ButtonNext
        {
            get { return btnNext; }
        }

        public Button ButtonCancel
        {
            get { return btnCancel; }
        }

        public Button ButtonFinish
        {
            get { return btnFinish; }
        }

        /// <summary>
        /// Setting both fields makes the chosen step the one where Back stays disabled; call this
        /// before the form loads.
        /// </summary>
        public void SetCurrentStep(int step)
        {
            currentStep = step;
            startPage = step;
        }
       
        /// <summary>
        /// Dictionary.Add throws ArgumentException when a step number is added twice.
        /// </summary>
        public void AddPage(int step, UCStepupWizardBase page)
        {
            dictionaryStep.Add(step, page);
        }
        
        /// <summary>
        /// Info pages dock to fill the whole content panel, and the shared header is hidden.
        /// </summary>
        public void setInfoPage(UCStepupWizardBase welcome)
        {
            this.header.Visible = false;
            welcome.Parent = this.panelContainer;
            welcome.Location = new Point(0, 0);
            welcome.Size = new Size(this.Size.Width, Convert.ToInt32(this.Size.Height * 0.84));
            welcome.Dock = DockStyle.Fill;
            this.panelContainer.Controls.Add(welcome);
        }

        private void setHeader(string title, string descrip)
        {
            
            this.header.Title = title;
            this.header.Description = descrip;
            this.header.Parent = this.panelContainer;
            this.header.Location = new Point(0, 0);
            // Header height is 18% of the content panel; a 500-high panel gives a 90-high header.
            this.header.Size = new Size(this.Size.Width, Convert.ToInt32(this.panelContainer.Size.Height * 0.18));
        }

        /// <summary>
        /// Places the page below the header in the remaining 82%: with a 500-high panel, it starts
        /// at y=90 and is 410 high.
        /// </summary>
        private void SelectUC(UserControl uc)
        {
            uc.Parent = this.panelContainer;
            uc.Location = new Point(0, Convert.ToInt32(this.panelContainer.Size.Height * 0.18));
            uc.Size = new Size(this.Size.Width, Convert.ToInt32(this.panelContainer.Size.Height * 0.82));
            this.panelContainer.Controls.Add(this.header);
            this.panelContainer.Controls.Add(uc);
        }

        /// <summary>
        /// Earlier pages are hidden by Next and Back rather than removed, so they stay in
        /// panelContainer.Controls; layout is suspended while the page is placed.
        /// </summary>
        public virtual void SelectStep(int step)
        {
            this.panelContainer.SuspendLayout();
            this.btnBack.Enabled = !(step == startPage);
            if (this.dictionaryStep[step] is WizardInfoPage)
            {
                this.setInfoPage(this.dictionaryStep[step]);
                this.dictionaryStep[step].Visible = true;
                // An info page that is the last step enables Finish here, because Next only does
                // so when it arrives at that step.
                if (step == this.dictionaryStep.Count - 1)
                {
                    this.btnFinish.Enabled = true;
                }
            }
            else
            {
                this.setHeader(this.dictionaryStep[step].TitleName, this.dictionaryStep[step].TitleSpecific);
                this.SelectUC(this.dictionaryStep[step]);
                this.header.Visible = true;
                this.dictionaryStep[step].Visible = true;
                this.dictionaryStep[step].SetPageDescription();
            }
            this.panelContainer.ResumeLayout(false);
            // Focus is set after layout resumes so that the page is already sized and visible.
            this.dictionaryStep[step].SetSelfFocus();
        }


        /// <summary>
        /// There is no bounds check here; going past the last step is prevented only because Next
        /// is disabled there.
        /// </summary>
        public virtual void Next()
        {
            this.dictionaryStep[currentStep].Visible = false;
            currentStep++;
            this.SelectStep(currentStep);

            // On reaching the last step, Next and Cancel are disabled and Finish is enabled.
            if (currentStep == dictionaryStep.Count - 1)
            {
                this.btnNext.Enabled = false;
                this.btnFinish.Enabled = true;
                this.btnCancel.Enabled = false;
            }
        }

        public virtual void Back()
        {
            dictionaryStep[currentStep].Visible = false;
            // Next is disabled on the last step; the page gone back to may still disable it.
            if (currentStep == dictionaryStep.Count - 1)
            {
                this.btnNext.Enabled = true;
            }
            currentStep--;
            this.SelectStep(currentStep);

            // Pages may change Next's caption through ButtonNext, so Back restores the localized
            // text and re-enables Cancel.
            this.btnNext.Text = LanguageManager.GetMessage("Common_Button_&Next");
            this.EnableButtonCancel(true);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            Next();
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            Back();
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            Finish();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            OK();
        }

        /// <summary>
        /// Finish and OK only close the form; subclasses override them to act before closing.
        /// </summary>
        public virtual void Finish()
        {
            Close();
        }

        public virtual void OK()
        {
            Close();
        }

        /// <summary>
        /// Passing true switches the bar to a single OK button; passing false restores the wizard
        /// buttons.
        /// </summary>
        public void VisibleButtonOkOnly(bool b)
        {
            this.btnBack.Visible = !b;
            this.btnCancel.Visible = !b;
            this.btnNext.Visible = !b;
            this.btnFinish.Visible = !b;
            this.btnOK.Visible = b;
        }

        public void EnableButtonFinish(bool b)
        {
            this.btnFinish.Enabled = b;
        }

        public void EnableButtonNext(bool b)
        {
            this.btnNext.Enabled = b;
        }

        public void EnableButtonCancel(bool b)
        {
            this.btnCancel.Enabled = b;
        }

        public void EnableButtonBack(bool b)
        {
            this.btnBack.Enabled = b;
        }

        private void ResizeComponentEvent(object sender, EventArgs e)
        {
            resizeComponent();
        }

        /// <summary>
        /// Static, so the same dictionary is shared by every FrmWizardForm instance.
        /// </summary>
        public static Dictionary<string, string> confirmObj = new Dictionary<string,string>();

        /// <summary>
        /// The keyboard hook is cleared before the base class raises Closing, on every path that
        /// closes the form.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            this.control.Hook_Clear();
            base.OnClosing(e);
        }

        /// <summary>
        /// Removes an entry from the window's system menu by position and returns RemoveMenu's
        /// result.
        /// </summary>
        public int RemoveXButton(int iHWND)
        {
            int iMenuHandle = FrmWizardForm.GetSystemMenu(this.Handle.ToInt32(), 0);
            return FrmWizardForm.RemoveMenu(iMenuHandle, 6, 1024);
        }
    }   
}
