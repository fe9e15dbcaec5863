/*
 * Shows a start window that decides whether the evaluation period is still running before the main
 * application form opens. On load, ValidateDemonstration looks for the podcasting assembly one
 * folder above the versioned common application-data folder. If neither that assembly nor a hidden
 * marker file exists, it creates both, which marks the first run. If the assembly is absent but
 * the marker exists, the period counts as used up. The start time and period held by the assembly
 * give the number of days left, which sets m_valid and fills the remaining label. The OK button
 * then either hides this form and opens ApplicationForm modally with the stored command line, or
 * just closes.
 */
namespace Evdador.Podium.Forms.DemoForm
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;

    using Evdador.Forms;
    using Evdador.Podium.Forms.ApplicationForm;
    using Evdador.Podium.Controller;
    using Evdador.Podium.Properties;

    internal class DemoForm : BaseForm
    {
        #region Constants

        /// <summary>
        /// Size in bytes of the random content written into a newly created marker file.
        /// </summary>
        public const int ArrayLength = 512;

        public const int StartTimeOffset = 87;

        public const int DemonstrationPeriodOffset = 345;

        public const int ChecksumOffset = 510;

        /// <summary>
        /// Evaluation length in days. The period read back from the assembly must equal this value,
        /// or validation throws.
        /// </summary>
        public const int DemonstrationPeriod = 30;

        #endregion

        #region Fields

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label remainingLabel;
        private System.Windows.Forms.Label contactLabel;
        private System.Windows.Forms.LinkLabel webLinkLabel;
        private System.Windows.Forms.LinkLabel emailLinkLabel;
        private GradientTextButton okButton;

        /// <summary>
        /// Handed unchanged to ApplicationForm when the OK button opens it. It is null when the
        /// parameterless constructor is used.
        /// </summary>
        private string m_commandLine;

        #endregion

        #region Constructors

        public DemoForm()
            : this(null)
        {
        }

        public DemoForm(string commandLine)
        {
            m_commandLine = commandLine;

            InitializeComponent();

            AccessibleName = Sr.GetString("DemoForm_AccessibleName");

            // Text has already been set from resources by InitializeComponent as a format string,
            // so this must run after that call for the product name to fill its placeholder.
            Text = String.Format(Text, ApplicationController.Instance.ProductApplicationName);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Designer-created components are released only on an explicit Dispose call, not from a
        /// finalizer. The base class releases the rest in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DemoForm));
            System.Drawing.Drawing2D.ColorBlend colorBlend1 = new System.Drawing.Drawing2D.ColorBlend();
            this.remainingLabel = new System.Windows.Forms.Label();
            this.contactLabel = new System.Windows.Forms.Label();
            this.webLinkLabel = new System.Windows.Forms.LinkLabel();
            this.emailLinkLabel = new System.Windows.Forms.LinkLabel();
            this.okButton = new Evdador.Forms.GradientTextButton();
            this.SuspendLayout();
            // 
            // remainingLabel
            // 
            resources.ApplyResources(this.remainingLabel, "remainingLabel");
            this.remainingLabel.BackColor = System.Drawing.Color.Transparent;
            this.remainingLabel.ForeColor = System.Drawing.Color.Red;
            this.remainingLabel.Name = "remainingLabel";
            this.remainingLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.remainingLabel_MouseMove);
            this.remainingLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.remainingLabel_MouseDown);
            // 
            // contactLabel
            // 
            resources.ApplyResources(this.contactLabel, "contactLabel");
            this.contactLabel.Name = "contactLabel";
            this.contactLabel.TabStop = true;
            this.contactLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.contactLabel_MouseMove);
            this.contactLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.contactLabel_MouseDown);
            // 
            // webLinkLabel
            // 
            resources.ApplyResources(this.webLinkLabel, "webLinkLabel");
            this.webLinkLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.webLinkLabel.Name = "webLinkLabel";
            this.webLinkLabel.TabStop = true;
            this.webLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.webLinkLabel_LinkClicked);
            // 
            // emailLinkLabel
            // 
            resources.ApplyResources(this.emailLinkLabel, "emailLinkLabel");
            this.emailLinkLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.emailLinkLabel.Name = "emailLinkLabel";
            this.emailLinkLabel.TabStop = true;
            this.emailLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.emailLinkLabel_LinkClicked);
            // 
            // okButton
            // 
            this.okButton.AccessibilityShortcut = "";
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.okButton.DisabledBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(171)))), ((int)(((byte)(196)))), ((int)(((byte)(49)))));
            this.okButton.GradientInterpolation = null;
            this.okButton.HoverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(171)))), ((int)(((byte)(196)))), ((int)(((byte)(49)))));
            this.okButton.HoverFont = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.okButton.HoverForeColor = System.Drawing.SystemColors.ControlText;
            this.okButton.Name = "okButton";
            this.okButton.PressedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(171)))), ((int)(((byte)(196)))), ((int)(((byte)(49)))));
            this.okButton.PressedFont = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.okButton.PressedForeColor = System.Drawing.SystemColors.ControlText;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // $this
            // 
            this.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CanSize = false;
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.emailLinkLabel);
            this.Controls.Add(this.webLinkLabel);
            this.Controls.Add(this.remainingLabel);
            this.Controls.Add(this.contactLabel);
            this.Controls.Add(this.okButton);
            colorBlend1.Colors = new System.Drawing.Color[] {
        System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(235)))), ((int)(((byte)(255))))),
        System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(92)))), ((int)(((byte)(152))))),
        System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(92)))), ((int)(((byte)(152))))),
        System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))))};
            colorBlend1.Positions = new float[] {
        0F,
        0.1619433F,
        0.9190283F,
        1F};
            this.GradientInterpolation = colorBlend1;
            this.Icon = Resources.PodiumIcon;
            this.Name = "DemoForm";
            this.Controls.SetChildIndex(this.okButton, 0);
            this.Controls.SetChildIndex(this.contactLabel, 0);
            this.Controls.SetChildIndex(this.remainingLabel, 0);
            this.Controls.SetChildIndex(this.webLinkLabel, 0);
            this.Controls.SetChildIndex(this.emailLinkLabel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region ColourChanges

        protected override void OnUpdateApplicationColours()
        {
            base.OnUpdateApplicationColours();
        }

        /// <summary>
        /// Applies the toolstrip palette to the OK button. The resting gradient runs from Light to
        /// Normal, and hover shifts one step lighter.
        /// </summary>
        protected override void OnUpdateToolStripColours()
        {
            base.OnUpdateToolStripColours();

            okButton.BackColor = ApplicationColours.Instance.ToolStripLight;
            okButton.BackColor2 = ApplicationColours.Instance.ToolStripNormal;
            okButton.HoverBackColor = ApplicationColours.Instance.ToolStripLightLight;
            okButton.HoverBackColor2 = ApplicationColours.Instance.ToolStripLight;
            okButton.ShadowColor = ApplicationColours.Instance.TextShadowColour;
            okButton.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
            okButton.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;
        }

        /// <summary>
        /// The border palette drives the OK button's text and shadow colours and its pressed
        /// gradient. All three border colours use alpha 128, so they are half transparent over the
        /// form.
        /// </summary>
        protected override void OnUpdateBorderColours()
        {
            base.OnUpdateBorderColours();

            okButton.ForeColor = ApplicationColours.Instance.TextColour;
            okButton.HoverForeColor = ApplicationColours.Instance.TextHoverColour;
            okButton.PressedForeColor = ApplicationColours.Instance.TextPressedColour;
            okButton.ShadowColor = ApplicationColours.Instance.TextShadowColour;
            okButton.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
            okButton.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;

            okButton.PressedBackColor = ApplicationColours.Instance.BorderLight;
            okButton.PressedBackColor2 = ApplicationColours.Instance.BorderNormal;
            okButton.BorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
            okButton.HoverBorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
            okButton.PressedBorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
        }
        #endregion

        #region Movement

        /// <summary>
        /// Mouse presses and moves on either label are forwarded to the base form's
        /// SizeMoveMouseDown and SizeMoveMouseMove. The area covered by the labels therefore gets
        /// the same mouse handling as the bare form surface.
        /// </summary>
        private void remainingLabel_MouseDown(object sender, MouseEventArgs e)
        {
            SizeMoveMouseDown(e);
        }

        private void contactLabel_MouseDown(object sender, MouseEventArgs e)
        {
            SizeMoveMouseDown(e);
        }

        private void remainingLabel_MouseMove(object sender, MouseEventArgs e)
        {
            SizeMoveMouseMove(e);
        }

        private void contactLabel_MouseMove(object sender, MouseEventArgs e)
        {
            SizeMoveMouseMove(e);
        }

        #endregion

        /// <summary>
        /// The link's visible text is used as the address itself, so changing the resource text
        /// changes where the mail client points.
        /// </summary>
        private void emailLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Program.OpenAddress("mailto:" + emailLinkLabel.Text);
        }

        private void webLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The label text goes to the desktop, which opens it with the default handler for that
            // kind of path or URL.
            Program.OpenAddress(webLinkLabel.Text);
        }

        /// <summary>
        /// When valid, this form leaves the taskbar and hides, and ShowDialog blocks until the main
        /// form closes. Close runs in both cases, so an ended trial closes this window without ever
        /// opening the application form.
        /// </summary>
        private void okButton_Click(object sender, System.EventArgs e)
        {
            if (m_valid)
            {
                Form applicationForm = new ApplicationForm(m_commandLine);

                ShowInTaskbar = false;

                Hide();

                applicationForm.ShowDialog();
            }

            Close();
        }

        /// <summary>
        /// Starts true and is only ever cleared by ValidateDemonstration. It is cleared when the
        /// marker shows a used-up trial, when the clock is earlier than the start time, or when no
        /// days are left.
        /// </summary>
        private bool m_valid = true;
        protected override void OnLoad(EventArgs e)
        {
 	         base.OnLoad(e);

            // Validation runs after base loading, so the remaining label already holds its
            // resource format string when it is filled in.
            ValidateDemonstration();
        }

        /// <summary>
        /// The assembly and marker file together give three cases. If the assembly exists, its
        /// start time is read. If only the marker exists, the trial has ended. If neither exists,
        /// this is the first run, so the assembly is created and the marker written.
        /// </summary>
        private void ValidateDemonstration()
        {
            Assembly assembly= GetDemonstrationAssembly();

            bool expired = false;
            if (assembly == null)
            {
                if (File.Exists(GetMarkerFilePath()))
                {
                    expired = true;
                }
                else
                {
                    assembly = CreateDemonstrationAssembly();
                    if (assembly != null)
                    {
                        // The marker is written only after the assembly was created successfully,
                        // so a failed creation does not lock out later starts.
                        CreateMarkerFile();                        
                    }
                }
            }

            // Reached only when no assembly existed, no marker existed and creation returned null.
            // An ended trial skips this throw because it never needs the assembly.
            if ((assembly == null) && (!expired))
            {
                throw new ApplicationException(Sr.GetString("DemoForm_PodcastCompilationFailed"));
            }

            int remaining = 0;
            if (expired)
            {
                m_valid = false;
            }
            else
            {
                Decompiler decompiler = new Decompiler(assembly);
                DateTime startTime = decompiler.GetStartTime();
                int demonstrationPeriod = decompiler.GetDemonstrationPeriod();
                // Any period other than 30 throws instead of letting the trial run with a
                // different length.
                if (demonstrationPeriod != DemonstrationPeriod) 
                {
                    throw new InvalidOperationException();
                }

                DateTime now = GetCurrentDateTime();

                // A clock set before the recorded start time ends the trial. Otherwise the elapsed
                // time would be negative and give more than 30 days.
                if (now < startTime)
                {
                    m_valid = false;
                }
                else
                {
                    // Only whole elapsed days count. With a start 10 days and 5 hours ago, ts.Days
                    // is 10 and remaining is 30 - 10 = 20. At 29 days 23 hours remaining is still
                    // 1. At 30 days it reaches 0 and the trial ends.
                    TimeSpan ts = now - startTime;
                    
                    remaining = demonstrationPeriod - ts.Days;

                    if (remaining < 1)
                    {
                        m_valid = false;
                    	remaining = 0;
                    }
                }
            }

            // The label text is a resource format string whose placeholder receives the day count,
            // which is 0 for any invalid case. The placeholder is consumed here, so this runs once
            // per form.
            remainingLabel.Text = String.Format(remainingLabel.Text, remaining);
        }


        private DateTime GetCurrentDateTime()
        {
            DateTime now = DateTime.Now;

            return now;
        }

        /// <summary>
        /// Returns null rather than throwing when the file is missing. Assembly.LoadFile loads from
        /// that exact path.
        /// </summary>
        private Assembly GetDemonstrationAssembly()
        {
            string podcastPath = GetPodiumPodcastingPath();
            if (File.Exists(podcastPath))
            {
                return Assembly.LoadFile(podcastPath);
            }

            return null;
        }

        /// <summary>
        /// Builds the assembly at the same path GetDemonstrationAssembly loads from, so later
        /// starts find it. A null result is treated as failure by the caller.
        /// </summary>
        private Assembly CreateDemonstrationAssembly()
        {
            string podcastPath = GetPodiumPodcastingPath();

            return Compiler.Compile(podcastPath);
        }

        /// <summary>
        /// The Hidden attribute is set only on a directory this call creates. An existing marker
        /// file is never rewritten, because its presence alone records that the trial began.
        /// </summary>
        private void CreateMarkerFile()
        {
            string directory = GetMarkerDirectoryPath();
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
                DirectoryInfo di = new DirectoryInfo(directory);
                di.Attributes = FileAttributes.Hidden;
            }

            string filePath = GetMarkerFilePath(directory);
            FileInfo fi = new FileInfo(filePath);

            if (!fi.Exists)
            {
                FileStream fs = fi.Create();
                Byte[] randomBytes = new Byte[ArrayLength];
                int length = randomBytes.Length;
                Random random = new Random((int) DateTime.Now.Ticks);
                for (int i = 0; i < length; i++)
                {
                    // Random.Next excludes its upper bound, so each byte lies between 0 and 254.
                    randomBytes[i] = (Byte) random.Next(0, Byte.MaxValue);
                }

                fs.Write(randomBytes, 0, length);
                fs.Close();
            }
        }

        /// <summary>
        /// Application.CommonAppDataPath ends in company, product and version folders. Going up
        /// three levels reaches the shared common application-data root, and GetFullPath resolves
        /// the ".." parts.
        /// </summary>
        private string GetMarkerDirectoryPath()
        {
            string directory = Application.CommonAppDataPath;
            directory = Path.Combine(directory, "..", "..", "..");
            return Path.GetFullPath(directory);
        }

        private string GetMarkerFilePath()
        {
            return GetMarkerFilePath(GetMarkerDirectoryPath());
        }

        private string GetMarkerFilePath(string directory)
        {
            return Path.Combine(directory, @"instp__od34.dat");
        }

        private string GetPodiumPodcastingPath()
        {
            string directory = Application.CommonAppDataPath;
            // One level above the versioned folder, so the assembly sits in the product folder and
            // is shared by every version.
            directory = Path.Combine(directory, "..", "Podium.Podcasting.dll");
            return Path.GetFullPath(directory);
        }
        
        #endregion
    }
}
