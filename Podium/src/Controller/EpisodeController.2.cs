/*
 * Tracks which episode of the application-wide podcast is current, and exposes that episode's
 * fields and playback to the rest of the application. The only state held here is the position
 * index. Every episode read or write goes through GetPodcast to ApplicationData.Instance.Podcast,
 * and Current resolves to the episode at CurrentIndex. Each position change raises PositionChanged
 * and rewinds the ChapterController to its first chapter. The Move methods can then load the
 * episode's chapter audio through SoundController. UI disable, enable, refresh and sync calls, and
 * saving the position as an XML attribute, are passed on to ChapterController or SoundController.
 */
namespace Evdador.Podium.Controller
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Windows.Forms;
  using System.Xml;

  using Evdador.DirectShow;
  using Evdador.Media;


  using Evdador.Xml.Podcasting;

  using Trace = Evdador.Diagnostics.Trace;

  /// <summary>
  /// Summary description for EpisodeController.
  /// </summary>
  internal class EpisodeController : BaseController, IEnumerable<Episode>
  {
    /// <summary>
    /// Attribute name that Save writes and Load reads back for the current episode index.
    /// </summary>
    private const string EpisodeIndex = "episodeIndex";

    public event EventHandler PositionChanged;

    #region Position Properties

    private int m_position;
    /// <summary>
    /// The setter raises the change notification on every assignment, even when the value is
    /// unchanged, so any write resets chapter selection.
    /// </summary>
    private int Position
    {
      get { return this.m_position; }
      set
      {
        this.m_position = value;
        this.OnPositionChanged(EventArgs.Empty);
      }
    }

    protected virtual void OnPositionChanged(EventArgs e)
    {
      if (this.PositionChanged != null)
      {
        this.PositionChanged(this, e);
      }

      // Runs after the event subscribers, so each position change leaves the chapter controller on
      // its first chapter.
      ApplicationController.Instance.ChapterController.MoveFirst();
      
    }

    #endregion Position Properties

    #region Private Properties

    /// <summary>
    /// Reads and writes go through the same CurrentIndex. The getter is null when the index is at
    /// or past the end of the episode list.
    /// </summary>
    private Episode Current
    {
      get { return this.GetEpisode(this.CurrentIndex); }
      set { this.SetEpisode(this.CurrentIndex, value); }
    }

    #endregion Private Properties

    #region Episode Access

    public int CurrentIndex
    {
      get { return this.Position; }
    }

    /// <summary>
    /// With 3 episodes, index 2 returns the last episode, and index 3 returns null instead of
    /// throwing.
    /// </summary>
    public Episode GetEpisode(int index)
    {
      Podcast podcast = this.GetPodcast();

      if (index < podcast.Episodes.Count)
      {
        return podcast.Episodes[index];
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Replaces the list entry in place. There is no bounds check of its own, so the range rules
    /// are those of the Episodes indexer.
    /// </summary>
    private void SetEpisode(int index, Episode value)
    {
      Podcast podcast = this.GetPodcast();
      podcast.Episodes[index] = value;
    }

    /// <summary>
    /// The controller holds no episode list of its own; every access reads the podcast from the
    /// ApplicationData singleton at the time of the call.
    /// </summary>
    private Podcast GetPodcast()
    {
      return Evdador.Podium.Data.ApplicationData.Instance.Podcast;
    }

    /// <summary>
    /// Acts as a play/pause toggle: playing pauses, paused resumes, and stopped starts playback
    /// from chapter 0.
    /// </summary>
    public void playSelected()
    {
      try
      {
        if (ApplicationController.Instance.SoundController.Playing)
        {
          ApplicationController.Instance.SoundController.Pause();
        }
        else if (ApplicationController.Instance.SoundController.Paused)
        {
          ApplicationController.Instance.SoundController.Play();

        }
        else if (ApplicationController.Instance.SoundController.Stopped)
        {
          ApplicationController.Instance.ChapterController.PlaySpecifiedChapters(0);        
        }

        // Runs whichever branch was taken. Everything except the play and stop buttons is
        // disabled, and stopSelected re-enables it.
        List<string> ignore = new List<string>();
        ignore.Add("EpisodeGroupBox.playButton");
        ignore.Add("EpisodeGroupBox.stopButton");
        ApplicationController.Instance.DisableUI(Sr.GetString("EpisodeGroupBox_playButton_DisableUI"), ignore);

        Trace.WriteLine(" -- Done -- ", TraceLevel.Info);
        ApplicationController.Instance.RefreshUI();
      }
      catch(NullReferenceException nre)
      {
        // A null reference here is only traced, and the user sees no message.
        Trace.WriteLine(nre);
      }
      catch (System.IO.FileNotFoundException fnfe)
      {
        Trace.WriteLine(fnfe);
        // The resource string is used as a format pattern, with the missing file's name as its
        // first argument.
        string errorMessage = string.Format(Sr.GetString("PlayFileNotFound"), fnfe.FileName);
        string errorTitle = Sr.GetString("PlayError");
        MessageBox.Show(errorMessage, errorTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
    }

    /// <summary>
    /// Counterpart of playSelected: it re-enables the UI that playSelected disabled, after the
    /// sound has stopped.
    /// </summary>
    public void stopSelected()
    {
      Trace.WriteLine(" -- Episode Stop -- ", TraceLevel.Info);
      ApplicationController.Instance.SoundController.Stop();
      Trace.WriteLine(" -- Done -- ", TraceLevel.Info);

      ApplicationController.Instance.EnableUI();
      ApplicationController.Instance.RefreshUI();
    }


    #endregion Episode Access

    #region Title Access

    public string Title
    {
      get { return this.GetTitle(); }
      set { this.SetTitle(value); }
    }

    /// <summary>
    /// Every parameterless accessor in these regions works on Current. The indexed overloads go
    /// through GetEpisode instead, so an index past the end gives a null episode.
    /// </summary>
    public string GetTitle()
    {
      return this.Current.Title;
    }

    public string GetTitle(int index)
    {
      return this.GetEpisode(index).Title;
    }

    public void SetTitle(string value)
    {
      this.Current.Title = value;
    }

    public void SetTitle(int index, string value)
    {
      this.GetEpisode(index).Title = value;
    }

    #endregion Title Access

    #region Author Access

    public string Author
    {
      get { return this.GetAuthor(); }
      set { this.SetAuthor(value); }
    }

    public string GetAuthor()
    {
      return this.Current.Author;
    }

    public string GetAuthor(int index)
    {
      return this.GetEpisode(index).Author;
    }

    public void SetAuthor(string value)
    {
      this.Current.Author = value;
    }

    public void SetAuthor(int index, string value)
    {
      this.GetEpisode(index).Author = value;
    }

    #endregion Author Access

    #region Description Access

    public string Description
    {
      get { return this.GetDescription(); }
      set { this.SetDescription(value); }
    }

    public string GetDescription()
    {
      return this.Current.Description;
    }

    public string GetDescription(int index)
    {
      return this.GetEpisode(index).Description;
    }

    public void SetDescription(string value)
    {
      this.Current.Description = value;
    }

    public void SetDescription(int index, string value)
    {
      this.GetEpisode(index).Description = value;
    }

    #endregion Description Access

    #region Image Access

    public System.Drawing.Image Image
    {
      get { return this.GetImage(); }
      set { this.SetImage(value); }
    }

    public System.Drawing.Image GetImage()
    {
      return this.Current.Image;
    }

    public System.Drawing.Image GetImage(int index)
    {
      return this.GetEpisode(index).Image;
    }

    public void SetImage(System.Drawing.Image value)
    {
      this.Current.Image = value;
    }

    public void SetImage(int index, System.Drawing.Image value)
    {
      this.GetEpisode(index).Image = value;
    }

    #endregion Image Access

    /// <summary>
    /// Writes ID3 tags into the saved MP3 of each episode, and skips episodes that have no save
    /// path.
    /// </summary>
    public void AddID3TagsToMp3()
    {
      // Get the current podcast
      Podcast podcast = this.GetPodcast();

      foreach (Episode e in podcast.Episodes)
      {
        if (!string.IsNullOrEmpty(e.Mp3SavePath))
        {
          // Get the saved path of the episode mp3
          MP3Information mp3 = new MP3Information(e.Mp3SavePath);
          if (mp3 != null)
          {
            if (e.Image != null)
            {
              System.Drawing.Image image = e.Image;
              
              // The scaled copy goes only into the tag; e.Image itself is left unchanged.
              if (ApplicationController.Instance.ImageNeedsScaling(e.Image))
              {
                image = ApplicationController.Instance.ScaleImage(e.Image);
              }
              // Add the picture to the mp3
              mp3.Image = image;
            }

            // The Author property of the episode takes preference over the podcast
            string artist = podcast.Author;
            
            // Example: an empty episode author with a non-empty podcast author tags the artist and
            // the composer both with the podcast author. A set episode author becomes the artist
            // only.
            if (!string.IsNullOrEmpty(e.Author))
            {
              artist = e.Author;
            }

            // Add the correct id3tags to the mp3
            if (!string.IsNullOrEmpty(artist))
            {
              mp3.Artist = artist;
            }

            if (!string.IsNullOrEmpty(podcast.Author))
            {
              mp3.Composer = podcast.Author;
            }

            // Writes the tag changes to the file at Mp3SavePath.
            mp3.Write();
          }
        }
      }
    }

    #region Publish Access

    public bool Publish
    {
      get { return this.GetPublish(); }
      set { this.SetPublish(value); }
    }

    public bool GetPublish()
    {
      return this.Current.Publish;
    }

    public bool GetPublish(int index)
    {
      return this.GetEpisode(index).Publish;
    }

    public void SetPublish(bool value)
    {
      this.Current.Publish = value;
    }

    public void SetPublish(int index, bool value)
    {
      this.GetEpisode(index).Publish = value;
    }

    #endregion	// Publish Access


    #region Published Access

    public bool Published
    {
      get { return this.GetPublished(); }
    }

    public bool GetPublished()
    {
      return this.Current.IsPublished;
    }

    public bool GetPublished(int index)
    {
      return this.GetEpisode(index).IsPublished;
    }

    #endregion // Published Access

    #region LastSelectedChapter Access

    public int LastSelectedChapter
    {
      get { return this.GetLastSelectedChapter(); }
      set { this.SetLastSelectedChapter(value); }
    }

    public int GetLastSelectedChapter()
    {
      return this.Current.lastChapterSelected;
    }

    public int GetLastSelectedChapter(int index)
    {
      return this.GetEpisode(index).lastChapterSelected;
    }

    public void SetLastSelectedChapter(int value)
    {
      this.Current.lastChapterSelected = value;
    }

    public void SetLastSelectedChapter(int index, int value)
    {
      this.GetEpisode(index).lastChapterSelected = value;
    }

    #endregion	// LastSelectedChapter Access


    public Evdador.Xml.Podcasting.EpisodeStatus EpisodeStatus
    {
      get { return this.Current.EpisodeStatus; }
      set { this.Current.EpisodeStatus = value; }
    }


    /// <summary>
    /// Returns a detached episode seeded with one chapter from ChapterController. The caller adds
    /// it to the podcast with InsertEpisode.
    /// </summary>
    public Episode CreateEpisode()
    {
      Episode episode = new Episode();
      Chapter chapter = ApplicationController.Instance.ChapterController.CreateChapter();
      episode.Chapters.Add(chapter);
      return episode;
    }

    /// <summary>
    /// Position is not adjusted here, nor in RemoveEpisode or Delete, so CurrentIndex may
    /// afterwards refer to a different episode.
    /// </summary>
    public void InsertEpisode(int index, Episode episode)
    {
      Podcast podcast = this.GetPodcast();
      podcast.Episodes.Insert(index, episode);
    }

    public void RemoveEpisode(Episode episode)
    {
      Podcast podcast = this.GetPodcast();
      podcast.Episodes.Remove(episode);
    }

    /// <summary>
    /// Both chapter helpers add to the current episode, using a chapter built by ChapterController.
    /// </summary>
    public void AddNewChapter()
    {
      Chapter newChapter = ApplicationController.Instance.ChapterController.CreateChapter();
      this.Current.Chapters.Add(newChapter);
    }

    public void InsertNewChapter(int index)
    {
      Chapter newChapter = ApplicationController.Instance.ChapterController.CreateChapter();
      this.Current.Chapters.Insert(index, newChapter);
    }

    public void Delete(int index)
    {
      Podcast podcast = this.GetPodcast();
      podcast.Episodes.RemoveAt(index);
    }

    #region Framework

    /// <summary>
    /// An item not in the list gives -1 from IndexOf, and the position is then left as it was.
    /// </summary>
    private void MakeCurrent(Episode item)
    {
      Podcast podcast = this.GetPodcast();

      int index = podcast.Episodes.IndexOf(item);
      if (index != -1)
      {
        this.Position = index;
      }
    }

    #endregion Framework

    #region Methods for IEnumerable

    public int Count
    {
      get
      {
        Podcast podcast = this.GetPodcast();
        return podcast.Episodes.Count;
      }
    }

    public bool CanMoveNext()
    {
      Podcast podcast = this.GetPodcast();

      // With 3 episodes, positions 0 and 1 can advance and position 2 cannot. With no episodes
      // Count - 1 is -1, so the answer is false.
      if (this.Position < podcast.Episodes.Count - 1)
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    public bool CanMovePrevious()
    {
      if (this.Position > 0)
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    public bool MoveFirst()
    {
      // The position is reset, and the change event raised, before the emptiness check. An empty
      // podcast still rewinds but returns false.
      this.Position = 0;
      Podcast podcast = this.GetPodcast();

      if (podcast.Episodes.Count > 0)
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Unlike MoveFirst, the position is left untouched when there are no episodes.
    /// </summary>
    public bool MoveLast()
    {
      Podcast podcast = this.GetPodcast();

      if (podcast.Episodes.Count > 0)
      {
        this.Position = podcast.Episodes.Count - 1;

        return true;
      }
      else
      {
        return false;
      }
    }

    public bool MoveNext(bool loadAudio)
    {
      return this.MoveNext(loadAudio, true, true);
    }
    public bool MoveNext(bool loadAudio, bool threadedLoad)
    {
      return this.MoveNext(loadAudio, threadedLoad, true);
    }
    /// <summary>
    /// The shorter overloads default threadedLoad and showLoadProgress to true. The same pattern
    /// holds for MovePrevious and MovePosition.
    /// </summary>
    public bool MoveNext(bool loadAudio, bool threadedLoad, bool showLoadProgress)
    {
      bool returnValue = this.MoveNext();

		// The audio check runs whether or not the move succeeded. A failed move can still load
		// audio for the episode that stays current.
		if (loadAudio && this.Current != null && this.Current.EpisodeStatus == EpisodeStatus.ChaptersProcessed)
      {
        if (threadedLoad)
        {
          ApplicationController.Instance.SoundController.ThreadedLoadAllChapterAudio(showLoadProgress);
        }
        else
        {
          ApplicationController.Instance.SoundController.LoadAllChapterAudio(showLoadProgress);
        }
      }

      return returnValue;
    }

    /// <summary>
    /// Moves by one through the Position setter, so the change event and the chapter rewind happen
    /// only when a move is possible.
    /// </summary>
    public bool MoveNext()
    {
      bool hasAnother = this.CanMoveNext();

      if (hasAnother)
      {
        this.Position += 1;
      }

      return hasAnother;
    }

    public bool MovePrevious(bool loadAudio)
    {
      return this.MovePrevious(loadAudio, true, true);
    }
    public bool MovePrevious(bool loadAudio, bool threadedLoad)
    {
      return this.MovePrevious(loadAudio, threadedLoad, true);
    }
    public bool MovePrevious(bool loadAudio, bool threadedLoad, bool showLoadProgress)
    {
      bool returnValue = this.MovePrevious();

		if (loadAudio && this.Current != null && this.Current.EpisodeStatus == EpisodeStatus.ChaptersProcessed)
      {
        if (threadedLoad)
        {
          ApplicationController.Instance.SoundController.ThreadedLoadAllChapterAudio(showLoadProgress);
        }
        else
        {
          ApplicationController.Instance.SoundController.LoadAllChapterAudio(showLoadProgress);
        }
      }

      return returnValue;
    }

    /// <summary>
    /// Mirror of MoveNext: it steps back one only while the position is above 0.
    /// </summary>
    public bool MovePrevious()
    {
      bool hasAnother = this.CanMovePrevious();

      if (hasAnother)
      {
        this.Position -= 1;
      }

      return hasAnother;
    }

    public bool MovePosition(int index)
    {
      return this.MovePosition(index, true, true, true);
    }
    public bool MovePosition(int index, bool loadAudio)
    {
      return this.MovePosition(index, loadAudio, true, true);
    }
    public bool MovePosition(int index, bool loadAudio, bool threadedLoad)
    {
      return this.MovePosition(index, loadAudio, threadedLoad, true);
    }
    /// <summary>
    /// Out-of-range indexes, including negative ones, return false and leave the position
    /// unchanged.
    /// </summary>
    public bool MovePosition(int index, bool loadAudio, bool threadedLoad, bool showLoadProgress)
    {
      Podcast podcast = this.GetPodcast();

      if ((index >= 0) && (index < podcast.Episodes.Count))
      {
        this.Position = index;

        // Audio is loaded only for episodes whose status is ChaptersProcessed. The threaded or
        // direct loader is chosen by threadedLoad.
        if (loadAudio && this.Current.EpisodeStatus == EpisodeStatus.ChaptersProcessed)
        {
          if (threadedLoad)
          {
            ApplicationController.Instance.SoundController.ThreadedLoadAllChapterAudio(showLoadProgress);
          }
          else
          {
            ApplicationController.Instance.SoundController.LoadAllChapterAudio(showLoadProgress);
          }
        }

        return true;
      }

      return false;
    }

    IEnumerator<Episode> IEnumerable<Episode>.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    #endregion Methods for IEnumerable

    #region Methods for IEnumerator

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    /// <summary>
    /// Enumerates the podcast's episode list directly; enumerating does not change the current
    /// position.
    /// </summary>
    public EpisodeCollectionEnumerator GetEnumerator()
    {
      Podcast podcast = this.GetPodcast();
      return podcast.Episodes.GetEnumerator();
    }

    #endregion Methods for IEnumerator

    #region Method Overrides

    /// <summary>
    /// Each of these overrides runs the base step first and then passes the same operation on to
    /// ChapterController, so chapter UI follows episode UI.
    /// </summary>
    protected override void OnRefreshUserInterface(EventArgs e)
    {
      base.OnRefreshUserInterface(e);
      ApplicationController.Instance.ChapterController.RefreshUI();
    }

    protected override void OnSynchroniseData(EventArgs e)
    {
      base.OnSynchroniseData(e);
      ApplicationController.Instance.ChapterController.SyncData();
    }

    protected override void OnSynchroniseUserInterface(EventArgs e)
    {
      base.OnSynchroniseUserInterface(e);

      ApplicationController.Instance.ChapterController.SyncUserInterface();
    }

    #endregion Method Overrides

    #region Persistance

    /// <summary>
    /// Produces a single empty element carrying the current index, for example episodeController
    /// episodeIndex="2".
    /// </summary>
    public void Save(XmlTextWriter xmlTextWriter)
    {
      if (xmlTextWriter == null) { throw new NullReferenceException("xmlTextWriter"); }


      xmlTextWriter.WriteStartElement("episodeController");
			xmlTextWriter.WriteAttributeString(EpisodeIndex, this.CurrentIndex.ToString());
			xmlTextWriter.WriteEndElement();
    }

    /// <summary>
    /// Expects the reader to be positioned on the saved element, and scans its attributes for the
    /// index.
    /// </summary>
    public void Load(XmlTextReader xmlTextReader)
    {
      if (xmlTextReader == null) { throw new NullReferenceException("xmlTextReader"); }

      while (xmlTextReader.MoveToNextAttribute())
      {
        switch (xmlTextReader.Name)
        {
          // Both spellings of the attribute name are accepted and handled the same way.
          case "episodeindex":    // old setting
          case EpisodeIndex:
            {
              // Assigning through Position raises PositionChanged and rewinds chapters, just as
              // navigation does.
              this.Position = xmlTextReader.ReadContentAsInt();
            }
            break;
        }
      }
    }

    #endregion

    /// <summary>
    /// Passes the same reason and ignore list on, so the chapter controls also keep the named
    /// controls enabled.
    /// </summary>
    protected override void OnDisableUserInterface(DisableUserInterfaceEventArgs e)
    {
      base.OnDisableUserInterface(e);

      //Disable all of the chapter groupboxes as well
      ApplicationController.Instance.ChapterController.DisableUI(e.Reason, e.Ignore);
    }

    protected override void OnEnableUserInterface(EnableUserInterfaceEventArgs e)
    {
      base.OnEnableUserInterface(e);

      ApplicationController.Instance.ChapterController.EnableUI();
    }

    /// <summary>
    /// Rejects a null path and a path that is empty or only whitespace before any work is done.
    /// </summary>
    public void Export(string filepath)
    {
      if (filepath == null) { throw new ArgumentNullException("filepath"); }
      if (filepath.Trim() == string.Empty) { throw new ArgumentException(); }


      // Collects one timeline per chapter of the current episode, in chapter order, for
      // SoundController.Export.
      List<TimelineData> models = new List<TimelineData>(this.Current.Chapters.Count);
      foreach (Chapter chapter in this.Current.Chapters)
      {
        models.Add(chapter.Sound.TimelineData);
      }

      // An episode with no chapters cannot be exported and raises an ApplicationException.
      if (models.Count == 0)
      {
        throw new ApplicationException("There are no tracks to export!");
      }

      SoundController.ExportOptions options = new SoundController.ExportOptions(models, filepath);
      ApplicationController.Instance.SoundController.Export(options);
    }
  }
}
