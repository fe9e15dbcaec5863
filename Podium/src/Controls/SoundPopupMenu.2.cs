/*
 * Pop-up menu listing the .mp3 and .wav files found in a sounds folder beside the executable. Each
 * matching file becomes a 200-pixel-wide item. Its label is a localized string keyed by the file
 * name without extension, falling back to that name, and its Object holds the full path.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Evdador.Podium.Controller;
using Evdador.Diagnostics;

namespace Evdador.Podium.Controls
{
	internal class SoundPopupMenu : PopupMenu
	{
        #region SupportedSoundExtensions
        private readonly static string[] SupportedSoundExtensions = new string[] { ".mp3", ".wav" } ;
        #endregion
		protected override void OnAddItems()
		{
			string soundsDirectoryPath = Path.Combine(System.Windows.Forms.Application.StartupPath, "sounds");
			
			DirectoryInfo directoryInfo = new DirectoryInfo(soundsDirectoryPath);
			// A missing folder adds no items, so the base OnLoad closes the menu.
			if (directoryInfo.Exists)
			{
                try
                {
                    // Files appear in the order GetFiles returns them, which is not guaranteed to
                    // be sorted.
                    FileInfo[] fileInfos = directoryInfo.GetFiles();
                    foreach (FileInfo fileInfo in fileInfos)
                    {
                        if (PathHasSupportedExtension(fileInfo.FullName))
                        {
                            string text = Path.GetFileNameWithoutExtension(fileInfo.FullName);
                            PopupMenuItem popupMenuItem = new PopupMenuItem();
                            popupMenuItem.RefreshColours();
                            popupMenuItem.Control.Width = 200;
                            popupMenuItem.Text = Sr.GetString(text);
                            if (String.IsNullOrEmpty(popupMenuItem.Text))
                            {
                                popupMenuItem.Text = text;
                            }

                            popupMenuItem.Object = fileInfo.FullName;
                            this.Items.Add(popupMenuItem);
                        }
                    }
                }
                catch(UnauthorizedAccessException e)
                {
                    // Only access errors are handled here: they are traced and a warning is shown.
                    // If GetFiles throws, no items are added and the menu closes.
                    Trace.WriteLine(e, System.Diagnostics.TraceLevel.Error);
                    System.Windows.Forms.MessageBox.Show(
                        Sr.GetString("SoundsFolderUnauthorisedAccess"),
                        ApplicationController.Instance.ProductApplicationName,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
			}
		}

        bool PathHasSupportedExtension(string path)
        {
            if (path == null)
                throw new ArgumentNullException("path");

            // Matching ignores case through ToLower, so Bell.WAV gives .wav and matches. A name
            // with no extension yields an empty string and returns false without entering the
            // loop.
            string extension = Path.GetExtension(path).ToLower();

            bool pathHasSupportedExtension = false;

            if (extension != string.Empty)
            {
                foreach (string supportedSoundExtension in SupportedSoundExtensions)
                {
                    if (extension == supportedSoundExtension)
                    {
                        pathHasSupportedExtension = true;
                        break;
                    }
                }
            }

            return pathHasSupportedExtension;
        }
	}
}
