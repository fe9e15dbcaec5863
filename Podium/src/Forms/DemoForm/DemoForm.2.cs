using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using Evdador.Forms;

using Evdador.Podium.Controller;
using Evdador.Podium.Forms.ApplicationForm;

namespace Evdador.Podium.Forms.DemoForm
{
    partial class DemoForm : BaseForm
    {
        /// <summary>
        /// Size of the marker file written by CreateMarkerFile, in bytes; the offset constants
        /// below fall inside this range.
        /// </summary>
        public const int ArrayLength = 512;
        public const int StartTimeOffset = 87;
        public const int DemonstrationPeriodOffset = 345;
        public const int ChecksumOffset = 510;

        /// <summary>
        /// Trial length in days. ValidateDemonstration throws if the stored period differs from
        /// this value.
        /// </summary>
        public const int DemonstrationPeriod = 30;

        private string m_commandLine;

        public DemoForm()
            : this(null)
        {
        }

        bool m_valid = true;
        /// <summary>
        /// The command line is kept only to be handed to the main ApplicationForm when the trial
        /// screen is confirmed.
        /// </summary>
        public DemoForm(string commandLine)
        {
            m_commandLine = commandLine;
            InitializeComponent();

            Icon = Properties.Resources.ToolFactoryIcon;

            // The form is widened and then heightened to make room for the lozenge image, which is
            // added below the remaining-days label.
            this.Width += 220;

            PictureBox p = new PictureBox();
            Bitmap bm = Properties.Resources.Tool_Factory_Podcasting_Lozenge;

            p.Image = bm;
            p.Width = bm.Width;
            p.Height = bm.Height;
            // Centered horizontally.
            p.Left = (int)Math.Round((((float)Width / 2) - ((float)p.Width / 2)));
            // Just below the text.
            p.Top = remainingLabel.Bottom + remainingLabel.Margin.Bottom + p.Margin.Top;

            this.Controls.Add(p);

            this.Height += 100;

            // The designer title is a format string whose {0} receives the product name.
            Text = String.Format(Text, ApplicationController.Instance.ProductApplicationName);
        }

        protected override void OnUpdateApplicationColours()
        {
            base.OnUpdateApplicationColours();
        }

        /// <summary>
        /// Only the button's back and shadow colours come from the tool-strip palette; text and
        /// border colours follow border changes below.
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
            // Half-transparent borders (alpha 128) in all three states keep the outline softer
            // than the solid border colour.
            okButton.BorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
            okButton.HoverBorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
            okButton.PressedBorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
        }

        #region Code to allow user to move or resize this form.

        #region Event Handlers

        /// <summary>
        /// The labels cover much of the borderless form, so their mouse events are forwarded to let
        /// the form still be dragged by them.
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

        private void emailLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The link text itself is the address, so changing the localised string changes the
            // target.
            Process.Start("mailto:" + emailLinkLabel.Text);
        }

        private void webLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The link text is passed straight to the shell, so the localised string must be
            // something it can open.
            Process.Start(webLinkLabel.Text);
        }

        /// <summary>
        /// When the trial is invalid, the button only closes the form. Otherwise this form hides
        /// and waits for the modal main window, then closes once that window returns.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            if (m_valid)
            {
                ApplicationForm.ApplicationForm applicationForm = new ApplicationForm.ApplicationForm(m_commandLine);

                // Hiding before ShowDialog keeps a single taskbar entry while the main window is
                // open.
                ShowInTaskbar = false;
                Hide();
                applicationForm.ShowDialog();
            }

            Close();
        }

        #endregion

        #endregion

        /// <summary>
        /// Texts are loaded from string resources before validation, because validation may throw
        /// and leave the form unusable.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            contactLabel.Text = Sr.GetString(Sr.Name.ToolFactory_DemoForm_contactLabel);
            emailLinkLabel.Text = Sr.GetString(Sr.Name.ToolFactory_DemoForm_emailLinkLabel);
            webLinkLabel.Text = Sr.GetString(Sr.Name.ToolFactory_DemoForm_webLinkLabel);

            ValidateDemonstration();
        }

        /// <summary>
        /// This decides whether the main window may be opened and fills the days-remaining label.
        /// It throws when no assembly exists and none can be created, or when the stored period
        /// differs from DemonstrationPeriod.
        /// </summary>
        private void ValidateDemonstration()
        {
            Assembly assembly = GetDemonstrationAssembly();

            // This marker file confirms that the demo was created for the first time
            // after the user had last removed the Podcasting.dll file.
            bool markerFileFound = false;

            if (assembly == null)
            {
                if (File.Exists(GetMarkerFilePath()))
                {
                    // This means that the demo was run the first time after the
                    // user last removed the Podcasting.dll file.  Don't re-create
                    // the Podcasting.dll file, because:
                    // 1) That would allow a user to delete the file whenever to
                    //    get arround the demo restriction.
                    // 2) The user uninstalled the product and installed it again,
                    //    so assume there was a good reason for the previous deletion.
                    // Instead display the naggy expiry message.
                    markerFileFound = true;
                }
                else
                {
                    // We have to re-create the assembly.
                    assembly = CreateDemonstrationAssembly();

                    if (assembly != null)
                    {
                        // We need to signal that we couldn't find the original
                        // assembly, so we will re-create it from the embedded
                        // resources.

                        // Create the marker file, which will not be found, even if
                        // the user deletes Podcasting.dll, unless he reinstalls.
                        CreateMarkerFile();
                    }
                }
            }

            if (assembly == null && !markerFileFound)
            {
                // If there was no assembly to read from, then we cannot proceed.
                throw new ApplicationException(Sr.GetString(Sr.Name.ToolFactory_DemoForm_AssemblyNotFound));
            }

            // This stays at 0 when the marker file exists, so the label shows zero days.
            int remainingDays = 0;

            if (markerFileFound)
            {
                m_valid = false;
            }
            else
            {
                // The start time and period are read from the demonstration assembly, not from the
                // marker file.
                Decompiler decompiler = new Decompiler(assembly);

                DateTime startTime = decompiler.GetStartTime();
                int demonstrationPeriod = decompiler.GetDemonstrationPeriod();

                // Make sure the demonstration period is correct.
                if (demonstrationPeriod != DemonstrationPeriod)
                {
                    // If there is more information that might help
                    // whoever was having this problem you can put
                    // it in the InvalidOperationException.
                    throw new InvalidOperationException();
                }

                DateTime now = GetCurrentDateTime();

                // A clock set earlier than the start time ends the trial, just as expiry does.
                if (now < startTime)
                {
                    // Something has gone wrong!  The current date is
                    // before the start of the demonstration!
                    m_valid = false;
                }
                else
                {
                    // Find out how many days since the start of the demonstration
                    // version.
                    TimeSpan daysDifference = now - startTime;
                    // Only whole days count. For example, 30 days minus 29.9 elapsed (Days is 29)
                    // leaves 1, so the trial stays valid. At exactly 30 elapsed, 0 remains and the
                    // trial ends.
                    remainingDays = demonstrationPeriod - daysDifference.Days;

                    if (remainingDays < 1)
                    {
                        // The demonstration period is now over.
                        m_valid = false;

                        // If the remaining days days are less than zero it
                        // will be reset to 0, because the label
                        // can't display negative days remaining, it just
                        // displays zero.
                        remainingDays = 0;
                    }
                }
            }

            // Set the number of days remaining.
            remainingLabel.Text = String.Format(remainingLabel.Text, remainingDays);
        }

        /// <summary>
        /// This is kept as a separate method so the time source for the trial check is in one
        /// place; it uses local time.
        /// </summary>
        private DateTime GetCurrentDateTime()
        {
            DateTime now = DateTime.Now;

            return now;
        }

        /// <summary>
        /// This returns null when the file does not exist; load errors from an existing file are
        /// not caught here.
        /// </summary>
        private Assembly GetDemonstrationAssembly()
        {
            string podcastingFilePath = GetPodiumPodcastingPath();

            if (File.Exists(podcastingFilePath))
            {
                return Assembly.LoadFile(podcastingFilePath);
            }

            return null;
        }

        /// <summary>
        /// This writes a new assembly at the same path that GetDemonstrationAssembly reads from.
        /// </summary>
        private Assembly CreateDemonstrationAssembly()
        {
            string podcastingFilePath = GetPodiumPodcastingPath();

            return Compiler.Compile(podcastingFilePath);
        }

        /// <summary>
        /// Create a marker file, that is, for some reason a marker!  To note
        /// that the license file was accessed for the first time.
        /// </summary>
        private void CreateMarkerFile()
        {
            // Create the directory.  Note that CommonAppDataPath, produces
            // something like:
            // c:\Documents and Settings\All Users\Application Data\Evdador\Podium\1.0.0.0
            // So we just go up three directories so that the hidden marker
            // file is not too prominent.
            string directory = GetMarkerDirectoryPath();

            // Create the hidden directory, if it doesn't exist
            if (!Directory.Exists(directory))
            {
                // The hidden attribute is set only when the directory is newly created; an
                // existing directory keeps its attributes.
                Directory.CreateDirectory(directory);

                DirectoryInfo dInfo = new DirectoryInfo(directory);
                dInfo.Attributes = FileAttributes.Hidden;
            }

            string path = GetMarkerFilePath(directory);
            FileInfo fileInfo = new FileInfo(path);

            // An existing marker is never overwritten; only its presence is checked elsewhere, not
            // its contents.
            if (!fileInfo.Exists)
            {
                Stream stream = fileInfo.Create();

                // The contents only give the file a size of ArrayLength bytes; nothing shown reads
                // them back.
                byte[] data = new byte[DemoForm.ArrayLength];
                int length = data.Length;

                // Make some semi-random data to fill the file with.
                Random random = new Random((int)DateTime.Now.Ticks);
                for (int i = 0; i < length; i++)
                {
                    data[i] = (byte)random.Next(0, 255);
                }

                stream.Write(data, 0, length);
                stream.Close();
            }
        }

        private string GetMarkerDirectoryPath()
        {
            string commonAppDataPath = Application.CommonAppDataPath;
            // This goes up three levels from the per-version CommonAppDataPath, so the marker is
            // shared across versions of the product.
            string directory = Path.Combine(commonAppDataPath, @"..\..\..");
            return Path.GetFullPath(directory);
        }

        private string GetMarkerFilePath()
        {
            return GetMarkerFilePath(GetMarkerDirectoryPath());
        }

        private string GetMarkerFilePath(string directory)
        {
            return Path.Combine(directory, "instp__od34.dat");
        }

        /// <summary>
        /// Get the path for the Podium.Podcasting.dll file.
        /// </summary>
        /// <returns>A string representing the path.</returns>
        private string GetPodiumPodcastingPath()
        {
            string commonAppDataPath = Application.CommonAppDataPath;
            // This goes up one level from CommonAppDataPath, so the assembly is shared across
            // versions but sits below the marker directory.
            string path = Path.Combine(commonAppDataPath, @"..\Podium.Podcasting.dll");
            string fullPath = Path.GetFullPath(path);

            return fullPath;
        }
    }
}
