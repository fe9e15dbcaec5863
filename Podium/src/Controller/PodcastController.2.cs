/*
 * Wraps the podcast held in the shared ApplicationData instance and acts on it for the rest of the
 * application. Its title, author and description properties read and write that podcast directly.
 * Refresh, synchronise, disable and enable calls raise this controller's own events and then
 * forward to the episode controller. It also builds a timestamped folder name that is saved to and
 * loaded from XML. Other members check an episode selection before publishing, gather chapter
 * sounds for export or playback through the sound controller, and export the podcast image.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

using Evdador.DirectShow;
using Evdador.Podium.Configuration.Interface;
using Evdador.Podium.Controls;
using Evdador.Podium.Data;
using Evdador.Xml.Podcasting;

namespace Evdador.Podium.Controller
{
	internal class PodcastController : BaseController
	{
		private const string PodcastControllerElement = "podcastController";

        private const string PodcastFolderNameElement = "podcastFoldername";
        private string m_podacstFolderName;
        public string PodcastFolderName
        {
            get { return m_podacstFolderName; }
            set { m_podacstFolderName = value; }
        }

        #region Handle The Podcast Data

        /// <summary>
        /// Every podcast member reads through this property, so assigning a new podcast to
        /// ApplicationData changes what the controller acts on without any other reset.
        /// </summary>
        private Podcast Current { get { return ApplicationData.Instance.Podcast; } set { ApplicationData.Instance.Podcast = value; } }

        public string Title
        {
            get { return Current.Title; }
            set { Current.Title = value; }
        }

        public string Author
        {
            get { return Current.Author; }
            set { Current.Author = value; }
        }

        public string Description
        {
            get { return Current.Description; }
            set { Current.Description = value; }
        }

        /// <summary>
        /// The episode comes from the episode controller's factory. Insert takes an index into the
        /// episode list, which must lie between zero and the list's count.
        /// </summary>
        public void AddNewEpisode()
        {
            Episode episode = ApplicationController.Instance.EpisodeController.CreateEpisode();
            Current.Episodes.Add(episode);
        }

        public void InsertNewEpisode(int index)
        {
            Episode episode = ApplicationController.Instance.EpisodeController.CreateEpisode();
            Current.Episodes.Insert(index, episode);
        }

        #endregion

        #region User Interface

        /// <summary>
        /// The three overrides below raise this controller's event before the episode controller's.
        /// Handlers on the podcast therefore run before the episode-level handlers for the same
        /// call.
        /// </summary>
        protected override void OnRefreshUserInterface(EventArgs e)
        {
            base.OnRefreshUserInterface(e);
            ApplicationController.Instance.EpisodeController.RefreshUI();
        }

        protected override void OnSynchroniseData(EventArgs e)
        {
            base.OnSynchroniseData(e);
            ApplicationController.Instance.EpisodeController.SyncData();
        }

        protected override void OnSynchroniseUserInterface(EventArgs e)
        {
            base.OnSynchroniseUserInterface(e);
            ApplicationController.Instance.EpisodeController.SyncUserInterface();
        }

        #endregion		

        #region Podcast Folder 

        /// <summary>
        /// Returns the author's letters and digits, cut to at most 12 characters, followed by a
        /// 12-digit timestamp in the form ddMMyyHHmmss, and also stores the result in
        /// PodcastFolderName. For example, an author of " Jo Smith-99 " gives the prefix
        /// "JoSmith99".
        /// </summary>
        public string CreatePodcastFolderName()
        {
            DateTime Now = DateTime.Now;

            int Day = Now.Day;
            int Month = Now.Month;
            int Year = Now.Year % 100;
            int Hour = Now.Hour;
            int Min = Now.Minute;
            int Sec = Now.Second;

            string Postfix = Day.ToString("D2") + Month.ToString("D2") + Year.ToString("D2") + Hour.ToString("D2") + Min.ToString("D2") + Sec.ToString("D2");

            string name = Author.Trim();
            string prefix = string.Empty;
            int max = name.Length;

            for (int i = 0; i < max; i++)
            {
                char ch = name[i];

                // Only ASCII letters pass this test, but char.IsNumber also accepts digit
                // characters from other Unicode scripts. Spaces, punctuation and accented letters
                // are dropped.
                if (char.IsNumber(ch)
                    | (ch >= 'A' & ch <= 'Z')
                    | (ch >= 'a' & ch <= 'z'))
                {
                    prefix += ch;
                }
            }

            if (prefix.Length > 12)
            {
                prefix = prefix.Substring(0, 12);
            }

            name = prefix;

            // If the author has no usable characters, the prefix falls back to "Podcast", so the
            // name never starts with the bare timestamp.
            if (string.IsNullOrEmpty(name))
            {
                name = "Podcast";
            }

            string folderName = name + Postfix;
            PodcastFolderName = folderName;
            return folderName;
        }

        #endregion

        #region Export Podcast

        /// <summary>
        /// tempFolder and webAddress are joined to the file name by plain concatenation, so each
        /// must already end with its separator. The image URL, title and link are only set when the
        /// podcast's own export succeeds; otherwise null is returned.
        /// </summary>
        public string ExportImage(string tempFolder, string webAddress, string link)
        {
            string imagePath = tempFolder + "image.jpg";

            if (Current.ExportImage(imagePath))
            {
                Current.ImageURL = webAddress + "image.jpg";
                Current.ImageTitle = Current.Title;
                Current.ImageLink = link;
                return imagePath;
            }

            return null;
        }

        /// <summary>
        /// Reads forward until the closing podcastController tag and accepts both the camel-case
        /// and the all-lowercase element names. If no closing tag is found, it reads to the end of
        /// the stream.
        /// </summary>
        public void Load(XmlTextReader xmlTextReader)
        {
            if (xmlTextReader == null)
            {
                throw new NullReferenceException("xmlTextReader");
            }

            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType != System.Xml.XmlNodeType.Whitespace)
                {
                    switch (xmlTextReader.Name)
                    {
                        case PodcastControllerElement:
                        case "podcastcontroller": 
                            // IsStartElement is false on the closing controller tag, which ends
                            // the load.
                            if (!xmlTextReader.IsStartElement()) { return; }
                            break;

                        case PodcastFolderNameElement:
                        case "podcastfoldername":
                            // This read moves the reader past the element; the controller end tag it
                            // may land on ends the load here, as the next loop Read would skip it.
                            PodcastFolderName = xmlTextReader.ReadElementContentAsString();
                            if ((xmlTextReader.NodeType == System.Xml.XmlNodeType.EndElement) &&
                                ((xmlTextReader.Name == PodcastControllerElement) || (xmlTextReader.Name == "podcastcontroller")))
                            {
                                return;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Writes a podcastController element that holds the single podcastFoldername child,
        /// matching the names Load looks for.
        /// </summary>
        public void Save(XmlTextWriter xmlTextWriter)
        {
            if (xmlTextWriter == null)
            {
                throw new NullReferenceException("xmlTextWriter");
            }

            xmlTextWriter.WriteStartElement(PodcastControllerElement);
            xmlTextWriter.WriteElementString(PodcastFolderNameElement, PodcastFolderName);
            xmlTextWriter.WriteEndElement();
        }

        #endregion

        #region Is Published?

        /// <summary>
        /// The podcast counts as published as soon as any one episode is published.
        /// </summary>
        public bool IsPublished()
        {
            foreach (Episode episode in Current.Episodes)
            {
                if (episode.IsPublished)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Validation

        /// <summary>
        /// Expects exactly five results. Index 0 is the publish-type check; indexes 1 and 4 are the
        /// episode and sound rate or channels checks, which apply only to the episode the episode
        /// controller currently has selected. The first failure found is returned as the reason,
        /// and later episodes are not checked.
        /// </summary>
        public ValidationResult ValidatePublish(ValidationResult[] validationResults)
        {
            if (validationResults == null)
            {
                throw new ArgumentNullException("validationResults");
            }

            if (validationResults.Length != 5)
            {
                throw new ArgumentException("validationResults does not contain exactly 5 records!");
            }

            ValidationResult result = new ValidationResult();

            ValidationResult publishTypeResult = validationResults[0];
            ValidationResult episodeResult = validationResults[1];
            ValidationResult soundRateOrChannelsResult = validationResults[4];

            if (!publishTypeResult.ValidationSuccessful)
            {
                result.ValidationFailedReason = publishTypeResult.ValidationFailedReason;
                return result;
            }

            bool publishedSome = false;

            for (int index = 0; index < Current.Episodes.Count; index++)
            {
                Episode episode = Current.Episodes[index];

                // Episodes not marked for publishing are skipped entirely and do not count towards
                // publishedSome.
                if (!episode.Publish) { continue; }

                string title = (episode.Title == null) ? string.Empty : episode.Title.Trim();
                string description = (episode.Description == null) ? string.Empty : episode.Description.Trim();

                // The current episode is judged by the passed-in results rather than by the title,
                // description and sound checks below, since those results describe its state.
                bool isCurrent = (index == ApplicationController.Instance.EpisodeController.CurrentIndex);

                if (isCurrent)
                {
                    if (!episodeResult.ValidationSuccessful)
                    {
                        result.ValidationFailedReason = episodeResult.ValidationFailedReason;
                        break;
                    }
                    else if (!soundRateOrChannelsResult.ValidationSuccessful)
                    {
                        result.ValidationFailedReason = soundRateOrChannelsResult.ValidationFailedReason;
                        break;
                    }

                    publishedSome = true;
                    continue;
                }

                // This check fails only when both the title and the description are blank; either
                // one alone is enough. The reason message gets a one-based episode number.
                if (string.IsNullOrEmpty(title) && string.IsNullOrEmpty(description))
                {
                    string message = Sr.GetString("Episode_Validate_NoTitleOrDescription");
                    string reason = string.Format(message, index + 1, title);                      
                    result.ValidationFailedReason = reason;                  
                    break; 
                }

                bool anySounds = false;
                // The episode and chapter positions are saved before the move and restored after
                // the loop, so the selection the user sees ends up where it started.
                int episodeIndex = ApplicationController.Instance.EpisodeController.CurrentIndex;
                int chapterIndex = ApplicationController.Instance.ChapterController.CurrentIndex;
                
                ApplicationController.Instance.EpisodeController.MovePosition(index, false);

                foreach (Chapter chapter in episode.Chapters)
                {
                    if (episode.EpisodeStatus != EpisodeStatus.None)
                    {
                        anySounds = true;
                        break;
                    }
                }

                ApplicationController.Instance.EpisodeController.MovePosition(episodeIndex, false);
                ApplicationController.Instance.ChapterController.MovePosition(chapterIndex);

                if (!anySounds)
                {
                    string message = Sr.GetString("Sound_Validate_NoSounds");
                    string reason = string.Format(message, index + 1, title);
                    result.ValidationFailedReason = reason;
                    break;  
                }

                publishedSome = true;
            }

            // With no failure recorded and no episode marked for publishing, the result still
            // fails with a "nothing to publish" reason.
            if (!publishedSome && result.ValidationSuccessful)
            {
                string reason = Sr.GetString("Episode_Validate_NoEpisodesToPublish");
                result.ValidationFailedReason = reason;                 
            }

           return result;
        }

        /// <summary>
        /// The reason and ignore list are forwarded as they are, so the episode controller disables
        /// its interface with the same exclusions.
        /// </summary>
        protected override void OnDisableUserInterface(DisableUserInterfaceEventArgs e)
        {
            base.OnDisableUserInterface(e);
            ApplicationController.Instance.EpisodeController.DisableUI(e.Reason, e.Ignore);
        }

        protected override void OnEnableUserInterface(EnableUserInterfaceEventArgs e)
        {
            base.OnEnableUserInterface(e);
            ApplicationController.Instance.EpisodeController.EnableUI();
        }

        #endregion

        #region Export

        /// <summary>
        /// Collects the timeline data of every chapter in every episode, whether published or not,
        /// and passes it to the sound controller in episode and chapter order. A null or blank path
        /// throws before any work is done. An empty collection throws rather than starting an
        /// export.
        /// </summary>
        public void Export(string filepath)
        {
            if (filepath == null) { throw new ArgumentNullException("filepath"); }
            if (filepath.Trim() == string.Empty) { throw new ArgumentException(); }

            // Capacity of five per episode is only an initial sizing; the list grows if there are
            // more chapters.
            List<Evdador.DirectShow.TimelineData> data = new List<Evdador.DirectShow.TimelineData>(Current.Episodes.Count * 5);

            foreach (Episode episode in Current.Episodes)
            {
                foreach (Chapter chapter in episode.Chapters)
                {
                    data.Add(chapter.Sound.TimelineData);
                }
            }

            if (data.Count == 0)
            {
                throw new ApplicationException("There are no tracks to export!");
            }

            SoundController.ExportOptions options = new Evdador.Podium.Controller.SoundController.ExportOptions(data, filepath);
            ApplicationController.Instance.SoundController.Export(options);
        }

        #endregion

        #region Unpulished Episode Sound Controller

        /// <summary>
        /// True only for an episode that is marked to publish, is not yet published, and has a
        /// status of Sound.
        /// </summary>
        public bool AnyUnpublishedEpisodeSoundsToLoad()
        {
            foreach (Episode episode in Current.Episodes)
            {
                if (!episode.IsPublished && episode.Publish && episode.EpisodeStatus == EpisodeStatus.Sound)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// When paused, this resumes the current playback. When stopped, it queues every chapter
        /// sound of each episode that is marked to publish but not yet published. When sound is
        /// already playing, neither branch runs and the call does nothing.
        /// </summary>
        public void PlayUnpublishedEpisodes()
        {
            if (ApplicationController.Instance.SoundController.Paused)
            {
                ApplicationController.Instance.SoundController.Play(null);
            }
            else if (ApplicationController.Instance.SoundController.Stopped)
            {
                List<Sound> sounds = new List<Sound>(Current.Episodes.Count * 5);

                foreach (Episode episode in Current.Episodes)
                {
                    if (!episode.IsPublished && episode.Publish)
                    {
                        foreach (Chapter chapter in episode.Chapters)
                        {
                            sounds.Add(chapter.Sound);
                        }
                    }
                }

                // Play is not called with an empty list, so nothing happens when no episode
                // qualifies.
                if (sounds.Count > 0)
                {
                    ApplicationController.Instance.SoundController.Play(sounds, true);
                }
            }
        }

        public void StopUnpublishedEpisodes()
        {
            ApplicationController.Instance.SoundController.Stop();
        }

        public void PauseUnpublishedEpisodes()
        {
            ApplicationController.Instance.SoundController.Pause();
        }
        #endregion
    }
}
