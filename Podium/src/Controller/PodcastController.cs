/*
 * Exposes the current podcast held in ApplicationData and handles work that spans all its
 * episodes. This covers adding episodes, building a timestamped folder name, exporting the cover
 * image and combined audio, checking the podcast before publishing, and playing the episodes still
 * to be published. Refresh, sync, disable and enable requests are passed to the episode controller
 * after this controller's own listeners run, so one call cascades down the chain. The folder name
 * is the only state kept here, and Save and Load persist it as a small XML element.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Evdador.Podium.Data;
using System.Xml;
using Evdador.Xml;
using Evdador.Diagnostics;
using Evdador.DirectShow;
using Evdador.Podium.Controls;
using System.Security;

namespace Evdador.Podium.Controller
{
  class PodcastController : BaseController
  {
    #region Private Fields

    private const string PodcastControllerElement = "podcastController";
    private const string PodcastFolderNameElement = "podcastFoldername";

    private string m_podcastFolderName;

    #endregion

    #region Public Properties

    public string PodcastFolderName
    {
      get { return m_podcastFolderName; }
      set { m_podcastFolderName = value; }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Every member reads the podcast through this property on each call, so replacing
    /// ApplicationData's podcast takes effect at once without re-binding.
    /// </summary>
    private Evdador.Xml.Podcasting.Podcast Current
    {
      get { return ApplicationData.Instance.Podcast; }
      set { ApplicationData.Instance.Podcast = value; }
    }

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

    #endregion

    #region Public Methods

    public void AddNewEpisode()
    {
      // Creation is left to the episode controller, so appended and inserted episodes start out
      // the same way.
      Evdador.Xml.Podcasting.Episode newEpisode = ApplicationController.Instance.EpisodeController.CreateEpisode();
      Current.Episodes.Add(newEpisode);
    }

    public void InsertNewEpisode( int index )
    {
      Evdador.Xml.Podcasting.Episode newEpisode = ApplicationController.Instance.EpisodeController.CreateEpisode();
      Current.Episodes.Insert( index, newEpisode );
    }

    #endregion

    #region Protected Methods

    protected override void OnRefreshUserInterface( EventArgs e )
    {
      base.OnRefreshUserInterface(e);

      ApplicationController.Instance.EpisodeController.RefreshUI();
    }

    protected override void OnSynchroniseData( EventArgs e )
    {
      base.OnSynchroniseData( e );

      ApplicationController.Instance.EpisodeController.SyncData();
    }

    protected override void OnSynchroniseUserInterface( EventArgs e )
    {
      base.OnSynchroniseUserInterface( e );

      ApplicationController.Instance.EpisodeController.SyncUserInterface();
    }

    public string CreatePodcastFolderName()
    {
      DateTime dateTimeNow = DateTime.Now;
      int day = dateTimeNow.Day;
      int month = dateTimeNow.Month;
      int year = dateTimeNow.Year % 100;
      int hours = dateTimeNow.Hour;
      int minutes = dateTimeNow.Minute;
      int seconds = dateTimeNow.Second;

      // Each part is zero-padded to two digits and the year keeps only its last two digits. The
      // stamp is therefore always twelve digits, in day, month, year, hour, minute, second order;
      // a day of 5 appears as 05.
      string dateString = day.ToString( "D2" ) + month.ToString( "D2" ) + year.ToString( "D2" ) +
                          hours.ToString( "D2" ) + minutes.ToString( "D2" ) + seconds.ToString( "D2" );

      string name = Author.Trim();
      string author = string.Empty;
      int len = name.Length;

      // Only digits and ASCII letters are kept, so an author of 'Ab-cd 12!' becomes 'Abcd12';
      // char.IsNumber also admits other Unicode numeric characters.
      for ( int i = 0; i < len; i++ )
      {
        if ( char.IsNumber( name[i] ) ||
             ( name[i] >= 'A' && name[i] <= 'Z' ) ||
             ( name[i] >= 'a' && name[i] <= 'z' ) )
        {
          author += name[i];
        }
      }

      // At most twelve author characters are kept, so the name never exceeds 24 characters.
      if ( author.Length > 12 )
      {
        author = author.Substring( 0, 12 );
      }

      name = author;
      
      // An author that is empty, or has no usable characters, falls back to 'Podcast' followed by
      // the twelve digits.
      if ( string.IsNullOrEmpty( name ) )
      {
        name = "Podcast";
      }

      string podcastFolderName = name + dateString;

      // The name is stored as well as returned, so a following Save persists it.
      PodcastFolderName = podcastFolderName;

      return podcastFolderName;
    }

    public string ExportImage( string tempFolder, string webAddress, string link )
    {
      // tempFolder is joined by plain concatenation, so it must already end with a path separator.
      // The same fixed file name is used for the local file and the published URL.
      string filename = tempFolder + "image.jpg";

      // The image fields change only when the podcast reports a successful export; on failure they
      // are left as they were and null is returned.
      if ( Current.ExportImage( filename ) )
      {
        Current.ImageURL = webAddress + "image.jpg";
        Current.ImageTitle = Current.Title;
        Current.ImageLink = link;

        return filename;
      }

      return null;
    }

    public void Load( XmlTextReader xmlTextReader )
    {
      if ( xmlTextReader == null )
      {
        throw new NullReferenceException( "xmlTextReader" );
      }

      // The current node is examined before the first Read, so the caller can hand the reader over
      // already positioned on the controller's start element. Because continue in a do-while goes
      // to the loop condition, whitespace is skipped by the next Read.
      do
      {
        if ( xmlTextReader.NodeType == XmlNodeType.Whitespace )
        {
          continue;
        }

        // Element names not listed here are passed over, so other content inside the controller
        // element does not stop the load.
        switch ( xmlTextReader.Name )
        {
          // Both the written name and an all-lower-case form are accepted. The start tag moves on
          // to its children; the matching end tag returns, leaving the reader on it for the
          // caller.
          case PodcastControllerElement:
          case "podcastcontroller":
            if ( xmlTextReader.IsStartElement() )
            {
              continue;
            }
            return;

          case PodcastFolderNameElement:
          case "podcastfoldername":
            PodcastFolderName = xmlTextReader.ReadElementContentAsString();
            if ( ( xmlTextReader.NodeType == XmlNodeType.EndElement ) &&
                 ( ( xmlTextReader.Name == PodcastControllerElement ) || ( xmlTextReader.Name == "podcastcontroller" ) ) )
            {
              return;
            }
            break;
        }
      } while ( xmlTextReader.Read() );
    }

    public void Save( XmlTextWriter xmlTextWriter )
    {
      if ( xmlTextWriter == null )
      {
        throw new NullReferenceException( "xmlTextWriter" );
      }

      xmlTextWriter.WriteStartElement( PodcastControllerElement );

      xmlTextWriter.WriteElementString( PodcastFolderNameElement, PodcastFolderName );

      xmlTextWriter.WriteEndElement();
    }

    public bool IsPublished()
    {
      // Returns true as soon as any one episode is published; a podcast with no episodes counts as
      // unpublished.
      foreach ( Evdador.Xml.Podcasting.Episode episode in Current.Episodes )
      {
        if ( episode.IsPublished )
        {
          return true;
        }
      }

      return false;
    }

    public ValidationResult ValidatePublish( ValidationResult[] validationResults )
    {
      if ( validationResults == null )
      {
        throw new ArgumentNullException( "validationResults" );
      }

      // The array is positional: index 0 holds the podcast result, 1 the current episode's result
      // and 4 its chapters' result. Slots 2 and 3 are not read here, but the length must still be
      // exactly five.
      if ( validationResults.Length != 5 )
      {
        throw new ArgumentException( "validationResults does not contain exactly 5 records!" );
      }

      ValidationResult vr = new ValidationResult();

      ValidationResult podcastValidationResult = validationResults[0];
      ValidationResult episodeValidationResult = validationResults[1];
      ValidationResult chapterValidationResult = validationResults[4];

      // A failed podcast-level result skips all episode checks, and its reason becomes the overall
      // reason.
      if ( podcastValidationResult.ValidationSuccessful )
      {
        bool atleastOneEpisodeToPublish = false;

        for ( int episodeIndex = 0; episodeIndex < Current.Episodes.Count; episodeIndex++ )
        {
          Evdador.Xml.Podcasting.Episode episode = Current.Episodes[episodeIndex];

          // Only episodes marked for publishing are checked, and the first failure stops the loop,
          // so at most one reason is reported.
          if ( episode.Publish )
          {
            string title = ( episode.Title == null ) ? string.Empty : episode.Title.Trim();
            string description = ( episode.Description == null ) ? string.Empty : episode.Description.Trim();
            bool currentEpisode = ( episodeIndex == ApplicationController.Instance.EpisodeController.CurrentIndex );

            // For the currently selected episode the caller's results decide, the episode result
            // before the chapter result; every other episode is checked directly here.
            if ( currentEpisode )
            {
              if ( !episodeValidationResult.ValidationSuccessful )
              {
                vr.ValidationFailedReason = episodeValidationResult.ValidationFailedReason;
                break;
              }
              else if ( !chapterValidationResult.ValidationSuccessful )
              {
                vr.ValidationFailedReason = chapterValidationResult.ValidationFailedReason;
                break;
              }
            }
            else
            {
              // An episode fails only when both its title and its description are blank after
              // trimming; either one alone is enough. Messages number episodes from one, so index
              // 0 is reported as episode 1.
              if ( string.IsNullOrEmpty( title ) && string.IsNullOrEmpty( description ) )
              {
                string format = Sr.GetString( "Episode_Validate_NoTitleOrDescription" );
                string reason = string.Format( format, ( episodeIndex + 1 ), title );

                vr.ValidationFailedReason = reason;
                break;
              }

              bool anyValidSounds = false;

              // Checking another episode moves the controllers' positions. Both the episode and
              // chapter positions are saved here and restored afterwards, leaving the user's
              // selection where it was.
              int saveCurrentEpisodeIndex = ApplicationController.Instance.EpisodeController.CurrentIndex;
              int saveCurrentChapterIndex = ApplicationController.Instance.ChapterController.CurrentIndex;

              ApplicationController.Instance.EpisodeController.MovePosition( episodeIndex, false );

              Evdador.Xml.Podcasting.ChapterCollectionEnumerator chapterEnumerator = episode.ChapterCollectionEnumerator;

              // The episode counts as having sound once the enumerator yields any chapter while
              // the episode status is anything other than NoMediaLoaded; an episode with no
              // chapters never passes.
              while ( chapterEnumerator.MoveNext() )
              {
                if ( episode.EpisodeStatus != Evdador.Xml.Podcasting.EpisodeStatus.NoMediaLoaded )
                {
                  anyValidSounds = true;
                  break;
                }
              }

              ApplicationController.Instance.EpisodeController.MovePosition( saveCurrentEpisodeIndex, false );
              ApplicationController.Instance.ChapterController.MovePosition( saveCurrentChapterIndex );

              if ( !anyValidSounds )
              {
                string format = Sr.GetString( "Sound_Validate_NoSounds" );
                string reason = string.Format( format, ( episodeIndex + 1 ), title );

                vr.ValidationFailedReason = reason;
                break;
              }
            }

            atleastOneEpisodeToPublish = true;
          }
        }

        // The check on vr keeps a reason already recorded inside the loop from being replaced.
        if ( !atleastOneEpisodeToPublish && vr.ValidationSuccessful )
        {
          string reason = Sr.GetString( "Episode_Validate_NoEpisodesToPublish" );

          vr.ValidationFailedReason = reason;
        }
      }
      else
      {
        vr.ValidationFailedReason = podcastValidationResult.ValidationFailedReason;
      }

      return vr;
    }

    protected override void OnDisableUserInterface( DisableUserInterfaceEventArgs e )
    {
      base.OnDisableUserInterface( e );

      ApplicationController.Instance.EpisodeController.DisableUI( e.Reason, e.Ignore );
    }

    protected override void OnEnableUserInterface( EnableUserInterfaceEventArgs e )
    {
      base.OnEnableUserInterface( e );

      ApplicationController.Instance.EpisodeController.EnableUI();
    }

    public void Export( string filepath )
    {
      if ( filepath == null )
      {
        throw new ArgumentNullException( "filepath" );
      }

      if ( filepath.Trim() == string.Empty )
      {
        throw new ArgumentException();
      }

      List<CompositionData> compositionData = new List<CompositionData>( Current.Episodes.Count * 5 );

      foreach ( Evdador.Xml.Podcasting.Episode episode in Current.Episodes )
      {
        // Every episode is included, whatever its Publish or published state. Its chapters are
        // combined into one entry, so the export holds one entry per episode, in episode order.
        List<CompositionData> tempCompositionData = new List<CompositionData>();

        Evdador.Xml.Podcasting.ChapterCollectionEnumerator chapterEnumerator = episode.ChapterCollectionEnumerator;

        while ( chapterEnumerator.MoveNext() )
        {
          Evdador.Xml.Podcasting.Chapter chapter = chapterEnumerator.Current;
          tempCompositionData.Add( chapter.Media.CompositionData );
        }

        long pos = 0;

        CompositionData currentCompositionData = null;

        // The backing chapter is optional; without it, or without its media, null is passed in its
        // place.
        if ( ( episode.BackingChapter != null ) && ( episode.BackingChapter.Media != null ) )
        {
          currentCompositionData = episode.BackingChapter.Media.CompositionData;
        }

        CompositionData combinedCompositionData = Evdador.DirectShow.Composition.CombineCompositions( tempCompositionData, ref pos, currentCompositionData, 0 );

        // Episodes whose combination comes back null are left out. If that leaves nothing at all,
        // the export throws instead of going ahead.
        if ( combinedCompositionData != null )
        {
          compositionData.Add( combinedCompositionData );
        }
      }

      if ( compositionData.Count == 0 )
      {
        throw new ApplicationException( "There are no tracks to export!" );
      }

      SoundController.ExportOptions exportOptions = new SoundController.ExportOptions( compositionData, filepath );

      ApplicationController.Instance.SoundController.Export( exportOptions );
    }

    public bool AnyUnpublishedEpisodeSoundsToLoad()
    {
      foreach ( Evdador.Xml.Podcasting.Episode episode in Current.Episodes )
      {
        // Returns true at the first episode that is marked for publishing, not yet published and
        // in the FilePathSet status.
        if ( ( episode.IsPublished == false ) &&
             ( episode.Publish ) &&
             ( episode.EpisodeStatus == Evdador.Xml.Podcasting.EpisodeStatus.FilePathSet ) )
        {
          return true;
        }
      }

      return false;
    }

    public void PlayUnpublishedEpisodes()
    {
      // A paused player is restarted with no media list, and only a stopped one gets a freshly
      // built list. A player that is neither paused nor stopped is left alone.
      if ( ApplicationController.Instance.SoundController.Paused )
      {
        ApplicationController.Instance.SoundController.Play( null, 0 );
      }
      else if ( ApplicationController.Instance.SoundController.Stopped )
      {
        List<Evdador.Xml.Podcasting.Media> mediaCollection = new List<Evdador.Xml.Podcasting.Media>( Current.Episodes.Count * 5 );

        foreach ( Evdador.Xml.Podcasting.Episode episode in Current.Episodes )
        {
          // This uses the same selection as AnyUnpublishedEpisodeSoundsToLoad, minus the status
          // check. Every chapter's media from each pending episode is queued in episode and
          // chapter order.
          if ( ( episode.IsPublished == false ) && ( episode.Publish ) )
          {
            Evdador.Xml.Podcasting.ChapterCollectionEnumerator chapterEnumerator = episode.ChapterCollectionEnumerator;

            while ( chapterEnumerator.MoveNext() )
            {
              Evdador.Xml.Podcasting.Chapter chapter = chapterEnumerator.Current;
              mediaCollection.Add( chapter.Media );
            }
          }
        }

        if ( mediaCollection.Count > 0 )
        {
          ApplicationController.Instance.SoundController.Play( mediaCollection, true, 0 );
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
