/*
 * Fills a pop-up menu with one item for each .mp3 or .wav file found directly in the "sounds"
 * folder beside the executable. Each item's text is a translated string looked up by a key made
 * from the file name, falling back to the bare file name. The item's Object holds the file's full
 * path. If the folder is missing or holds no matching files, no items are added and the base menu
 * closes itself on load.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;

using Evdador.Diagnostics;
using Evdador.Podium.Controller;

namespace Evdador.Podium.Controls
{
    internal class SoundPopupMenu : PopupMenu
    {
        /// <summary>
        /// Extensions are compared after lower-casing, so entries here must be lower case with the
        /// leading dot.
        /// </summary>
        private static readonly string[] SupportedSoundExtensions = new string[] { ".mp3", ".wav" };

        #region Constructors

        public SoundPopupMenu()
            : base()
        {
        }

        #endregion Constructors

        /// <summary>
        /// Builds the item list when the base class calls it during load; the list is read only
        /// once, at that moment.
        /// </summary>
        protected override void OnAddItems()
        {
            PopupMenuItem menuItem;

            // Get the "sounds" directory.
            string path = Path.Combine(System.Windows.Forms.Application.StartupPath, "sounds");

            // Get the directory.
            DirectoryInfo soundDirectoryInfo = new DirectoryInfo(path);

            // Check it exists.
            if (soundDirectoryInfo.Exists)
            {
                // Only an access refusal is caught: it is logged as an error and the user gets a
                // translated warning. Any items added before the failure stay in the menu.
                try
                {
                    // Get a list of the files in the directory.
                    FileInfo[] soundFiles = soundDirectoryInfo.GetFiles();

                    // Interate through all the sound files.
                    foreach (FileInfo soundFile in soundFiles)
                    {
                        if (PathHasSupportedExtension(soundFile.FullName))
                        {
                            // The bare file name is kept both for building the translation key and
                            // as the display fallback.
                            string itemText = Path.GetFileNameWithoutExtension(soundFile.FullName);

                            // Create a language key for the soundname.
                            string languageKey = itemText.Replace(" ", null);

                            // If the name starts with a number, add something at the beginning of it.
                            if (languageKey.Length > 0 && char.IsNumber(languageKey, 0))
                            {
                                // The key gains a leading "a" when it starts with a digit; for
                                // example, the name "3 Beeps" becomes "3Beeps" and then "a3Beeps".
                                languageKey = languageKey.Insert(0, "a");
                            }

                            // Create the menu item.
                            menuItem = new PopupMenuItem();
                            menuItem.RefreshColours();
                            // Every sound item gets the same fixed width of 200, which the base
                            // layout uses to size the menu.
                            menuItem.Control.Width = 200;

                            // Create the new text based upon the translation.
                            menuItem.Text = Sr.GetString(languageKey);

                            // If no name was found, use the filename - set the object as the file itself.
                            if (string.IsNullOrEmpty(menuItem.Text))
                            {
                                // Used when Sr has no text for the key, or returns an empty string
                                // for it.
                                menuItem.Text = itemText;
                            }

                            // Set the full path of the file.
                            menuItem.Object = soundFile.FullName;

                            // Add to the list.
                            this.Items.Add(menuItem);
                        }
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    // Logged first, so the failure is recorded even though the user only sees the
                    // warning message.
                    Trace.WriteLine(ex, System.Diagnostics.TraceLevel.Error);

                    MessageBox.Show(Sr.GetString("SoundsFolderUnauthorisedAccess"), ApplicationController.Instance.ProductApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Returns true only when the path's lower-cased extension exactly matches an entry in
        /// SupportedSoundExtensions; for example, "Bell.WAV" matches ".wav". A path with no
        /// extension returns false, and a null path throws ArgumentNullException.
        /// </summary>
        private bool PathHasSupportedExtension(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            // Init locals.
            string extension;
            bool hasExtension = false;

            // Get the extension.
            extension = Path.GetExtension(path).ToLower();

            if (extension != string.Empty)
            {
                // Iterate through the array.
                foreach (string extensionItem in SupportedSoundExtensions)
                {
                    // Check for a match.
                    if (extension == extensionItem)
                    {
                        // We have found a match, set the boolean and jump out of the loop.
                        hasExtension = true;
                        break;
                    }
                }
            }

            // Return the value.
            return hasExtension;
        }
    }
}
