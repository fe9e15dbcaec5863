/*
 * Lays out five stacked group boxes (podcast, episode, chapters, script, sound) inside a working
 * rectangle. Every box spans the full width less 10 px margins, with 10 px gaps between visible
 * rows. A minimise click flips a box's Minimised flag, and its PostMinimiseChanged event calls
 * SizeGroups. SizeGroups gets per-box heights from GetGroupHeights, then moves and resizes only
 * the visible boxes. GetGroupHeights starts from fixed defaults, then shrinks boxes in a set order
 * when they overflow or gives spare space to one or two boxes, so WorkingArea must be set before
 * SizeGroups.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Evdador.Podium.Controls
{
	internal class WorkSpace
	{
		#region Constants

		/// <summary>
		/// Default heights in pixels for an expanded box, before GetGroupHeights fits them to the
		/// working area; a minimised box counts as 0.
		/// </summary>
		private const int PodcastHeight = 80;
		private const int EpisodeHeight = 80;
		private const int ChaptersHeight = 160;
		private const int SoundHeight = 320;

		private const int ScriptMinimumHeight = 160;

		#endregion

		#region Fields

		private EpisodeGroupBox		episodeGroupBox;
		private ChaptersGroupBox	chaptersGroupBox;
		private ScriptGroupBox		scriptGroupBox;
		private SoundGroupBox		soundGroupBox;
		private PodcastGroupBox		podcastGroupBox;
	
		/// <summary>
		/// Box that last raised Enter; null until any box has received focus.
		/// </summary>
		private IGroupBox					m_selectedGroupBox;

		#endregion

		#region Properties

		public IGroupBox PodcastGroupBox
		{
			get
			{
				return podcastGroupBox;
			}
		}
		public IGroupBox EpisodeGroupBox
		{
			get
			{
				return episodeGroupBox;
			}
		}
		public IGroupBox ChaptersGroupBox
		{
			get
			{
				return chaptersGroupBox;
			}
		}
		public IGroupBox ScriptGroupBox
		{
			get
			{
				return scriptGroupBox;
			}
		}
		public IGroupBox SoundGroupBox
		{
			get
			{
				return soundGroupBox;
			}
		}

		public IGroupBox SelectedGroupBox
		{
			get
			{
				return m_selectedGroupBox;
			}
		}

		public Rectangle WorkingArea
		{
			get
			{
				return m_workingArea;
			}
			set
			{
				m_workingArea = value;
			}
		}

		#endregion

		#region Private Fields

		/// <summary>
		/// With this default empty rectangle, GetGroupHeights shrinks every visible box to zero
		/// height whenever sound or script is visible, so set it before laying out.
		/// </summary>
		private Rectangle m_workingArea = new Rectangle(0,0,0,0);

		#endregion

		#region Constructors

		public WorkSpace()
		{
			InitializeComponent();
		}

		#endregion

		#region Private Methods: Layout

		/// <summary>
		/// Creates the five boxes, gives them shared colours and font, and hooks their Enter,
		/// MinimiseClick and PostMinimiseChanged events. The fixed Location and Size values are
		/// only a start that SizeGroups replaces. No box is added to a container here, and
		/// SizeGroups uses podcastGroupBox's Parent to suspend layout.
		/// </summary>
		private void InitializeComponent()
		{
			podcastGroupBox = new PodcastGroupBox();
			soundGroupBox = new SoundGroupBox();
			scriptGroupBox = new ScriptGroupBox();
			chaptersGroupBox = new ChaptersGroupBox();
			episodeGroupBox = new EpisodeGroupBox();

			// 
			// groupBoxPodcast
			// 
			podcastGroupBox.BackColor = System.Drawing.Color.White;
			podcastGroupBox.Enter += new System.EventHandler(podcastGroupBox_Enter);
			podcastGroupBox.Font = ApplicationFonts.Instance.Font;
			podcastGroupBox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(89)), ((System.Byte)(121)), ((System.Byte)(217)));
			podcastGroupBox.Location = new System.Drawing.Point(10, 10);
			podcastGroupBox.Margin = new System.Windows.Forms.Padding(0, 0, 5, 5);
			podcastGroupBox.Minimised = false;
			podcastGroupBox.Name = "podcastGroupBox";
			podcastGroupBox.Size = new System.Drawing.Size(385, 137);
			podcastGroupBox.TabIndex = 0;
			podcastGroupBox.MinimiseClick += new EventHandler(podcastGroupBox_MinimiseClick);
			podcastGroupBox.PostMinimiseChanged += new PostMinimiseChangedEventHandler(GroupBox_PostMinimiseChanged);
			// 
			// groupBoxEpisode
			// 
			episodeGroupBox.BackColor = System.Drawing.Color.White;
			episodeGroupBox.Enter += new System.EventHandler(episodeGroupBox_Enter);
			episodeGroupBox.Font = ApplicationFonts.Instance.Font;
			episodeGroupBox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(89)), ((System.Byte)(121)), ((System.Byte)(217)));
			episodeGroupBox.Location = new System.Drawing.Point(405, 10);
			episodeGroupBox.Margin = new System.Windows.Forms.Padding(5, 0, 0, 5);
			episodeGroupBox.Minimised = false;
			episodeGroupBox.Name = "episodeGroupBox";
			episodeGroupBox.Size = new System.Drawing.Size(385, 137);
			episodeGroupBox.TabIndex = 1;
			episodeGroupBox.MinimiseClick += new EventHandler(episodeGroupBox_MinimiseClick);
			episodeGroupBox.PostMinimiseChanged += new PostMinimiseChangedEventHandler(GroupBox_PostMinimiseChanged);
			// 
			// groupBoxChapters
			// 
			chaptersGroupBox.BackColor = System.Drawing.Color.White;
			chaptersGroupBox.Enter += new System.EventHandler(chaptersGroupBox_Enter);
			chaptersGroupBox.Font = ApplicationFonts.Instance.Font;
			chaptersGroupBox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(89)), ((System.Byte)(121)), ((System.Byte)(217)));
			chaptersGroupBox.Location = new System.Drawing.Point(10, 157);
			chaptersGroupBox.Margin = new System.Windows.Forms.Padding(0, 5, 0, 5);
			chaptersGroupBox.Minimised = false;
			chaptersGroupBox.Name = "chaptersGroupBox";
			chaptersGroupBox.Size = new System.Drawing.Size(780, 155);
			chaptersGroupBox.TabIndex = 2;
			chaptersGroupBox.TabStop = false;
			chaptersGroupBox.MinimiseClick += new EventHandler(chaptersGroupBox_MinimiseClick);
			chaptersGroupBox.PostMinimiseChanged += new PostMinimiseChangedEventHandler(GroupBox_PostMinimiseChanged);
			// 
			// groupBoxScript
			// 
			scriptGroupBox.BackColor = System.Drawing.Color.White;
			scriptGroupBox.Enter += new System.EventHandler(scriptGroupBox_Enter);
			scriptGroupBox.Font = ApplicationFonts.Instance.Font;
			scriptGroupBox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(89)), ((System.Byte)(121)), ((System.Byte)(217)));
			scriptGroupBox.Location = new System.Drawing.Point(10, 305);
			scriptGroupBox.Margin = new System.Windows.Forms.Padding(0, 5, 0, 5);
			scriptGroupBox.Minimised = false;
			scriptGroupBox.Name = "scriptGroupBox";
			scriptGroupBox.Size = new System.Drawing.Size(780, 138);
			scriptGroupBox.TabIndex = 3;
			scriptGroupBox.TabStop = false;
			scriptGroupBox.MinimiseClick += new EventHandler(scriptGroupBox_MinimiseClick);
			scriptGroupBox.PostMinimiseChanged += new PostMinimiseChangedEventHandler(GroupBox_PostMinimiseChanged);
			// 
			// groupBoxSound
			// 
			soundGroupBox.BackColor = System.Drawing.Color.White;
			soundGroupBox.Enter += new System.EventHandler(soundGroupBox_Enter);
			soundGroupBox.Font = ApplicationFonts.Instance.Font;
			soundGroupBox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(89)), ((System.Byte)(121)), ((System.Byte)(217)));
			soundGroupBox.Location = new System.Drawing.Point(10, 453);
			soundGroupBox.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
			soundGroupBox.Minimised = false;
			soundGroupBox.Name = "soundGroupBox";
			soundGroupBox.Size = new System.Drawing.Size(780, 137);
			soundGroupBox.TabIndex = 4;
			soundGroupBox.TabStop = false;
			soundGroupBox.MinimiseClick += new EventHandler(soundGroupBox_MinimiseClick);
			soundGroupBox.PostMinimiseChanged += new PostMinimiseChangedEventHandler(GroupBox_PostMinimiseChanged);
		}

		/// <summary>
		/// Runs after any box changes its Minimised state, so the visible boxes are restacked to
		/// fill the working area.
		/// </summary>
		private void GroupBox_PostMinimiseChanged(object sender, PostMinimiseChangedEventArgs e)
		{
			// Reassess the size and position of the group boxes.
			SizeGroups();
		}

		/// <summary>
		/// Returns heights indexed 0 podcast, 1 episode, 2 chapters, 3 script, 4 sound, with 0 for
		/// minimised boxes, adjusted towards the working height less margins and gaps.
		/// </summary>
		private int[] GetGroupHeights()
		{
			int[] heights = new int[5];

			// Podcast
			if (!podcastGroupBox.Minimised)
			{
				heights[0] = PodcastHeight;
			}

			// Episode
			if (!episodeGroupBox.Minimised)
			{
				heights[1] = EpisodeHeight;
			}

			// Chapters
			if (!chaptersGroupBox.Minimised)
			{
				heights[2] = ChaptersHeight;
			}

			// Script
			if (!scriptGroupBox.Minimised)
			{
				heights[3] = ChaptersHeight;
			}

			// Sound
			if (!soundGroupBox.Minimised)
			{
				heights[4] = SoundHeight;
			}

			// Adjust group heights to fit workspace
			int height = WorkingArea.Height - 20; // Height less margins (10 at top, 10 below group)
			// Subtract the group heights from the work height, not forgetting the 10 px spacers in between each group
			int numvisible = GetVisibleGroupBoxRows();
			// One 10 px gap per pair of visible rows; with no row visible this adds 10 back, but
			// then no branch below changes any height.
			height -= (numvisible - 1) * 10;
			
			// Now decide how much to steal from each groupbox, or add to, to ensure that the size if valid.

			// Get the combined height of the group boxes
			int combined = heights[0] + heights[1] + heights[2] + heights[3] + heights[4];
			// Subtract the height of the group boxes from the workpace
			int differ = Math.Abs(height - combined);
			// Is the combined group length more than the height of the workspace?
			if (combined > height) // Yes
			{
				// Steal from the sound group box first
				if (!soundGroupBox.Minimised)
				{
					// Min keeps a box from going below zero. Example: working height 600 with
					// script minimised gives 580 - 30 = 550 against 80 + 80 + 160 + 320 = 640, so
					// differ is 90 and sound drops from 320 to 230.
					int stolen = Math.Min(heights[4], differ);
					heights[4] -= stolen;

					// Reevaluate the combined workspace length
					combined -= stolen;
					differ = Math.Abs(height - combined);
				}
				// Otherwise steal from the script group box first
				else if (!scriptGroupBox.Minimised)
				{
					int stolen = Math.Min(heights[3], differ);
					heights[3] -= stolen;

					// Reevaluate the combined workspace length
					combined -= stolen;
					differ = Math.Abs(height - combined);
				}

				// Is there still too much group?
				if ((!soundGroupBox.Minimised || !scriptGroupBox.Minimised) && combined > height) // Yes
				{
					// Chapters, episode and podcast are shrunk in that order only when sound or
					// script is visible, each by no more than the shortfall still left.
					if (!chaptersGroupBox.Minimised)
					{
						// Steal from the chapter group box
						int stolen = Math.Min(heights[2], differ);
						heights[2] -= stolen;

						// Reevaluate the combined group length
						combined -= stolen;
						differ = Math.Abs(height - combined);
					}

					if (combined > height)
					{
						if (!episodeGroupBox.Minimised)
						{
							// Steal from the episode group box
							int stolen = Math.Min(heights[1], differ);
							heights[1] -= stolen;

							// Reevaluate the combined group length
							combined -= stolen;
							differ = Math.Abs(height - combined);
						}

						if (combined > height)
						{
							if (!podcastGroupBox.Minimised)
							{
								// Steal from the podcast group box
								int stolen = Math.Min(heights[0], differ);
								heights[0] -= stolen;

								// Reevaluate the combined group length
								combined -= stolen;
								differ = Math.Abs(height - combined);
							}
						}
					}
				}
			}
			else // No
			{
				// Spare space goes to one choice in this order: script, sound, podcast and episode
				// together, episode, podcast, then chapters.
				if (!scriptGroupBox.Minimised)
				{
					// Just add it to the script group box
					heights[3] += differ;
				}
				else if (!soundGroupBox.Minimised)
				{
					// Just add it to the sound group box
					heights[4] += differ;
				}
				else if (!podcastGroupBox.Minimised && !episodeGroupBox.Minimised)
				{
					// Split it between the Podcast and Episode group boxes
					heights[0] += (int)(differ / 2);
					// Example: working height 800 with only podcast and episode visible gives 780
					// - 10 = 770, combined 160 and differ 610, so each grows by 305 to 385; an odd
					// differ leaves 1 px unused.
					heights[1] += (int)(differ / 2);
				}
				else if (!episodeGroupBox.Minimised)
				{
					// Add it to the Episode group box
					heights[1] += differ;
				}
				else if (!podcastGroupBox.Minimised)
				{
					// Add it to the Podcast group box
					heights[0] += differ;
				}
				else if (!chaptersGroupBox.Minimised)
				{
					// Add it to the Chapters group box
					heights[2] += differ;
				}
			}
			return heights;
		}

		/// <summary>
		/// Stacks the boxes down from WorkingArea's top with a 10 px margin, advancing the running
		/// top only past visible boxes so minimised ones take no row.
		/// </summary>
		public void SizeGroups()
		{
			// Calculate the positions and heights of all group boxes
			
			// Get the workspace parameters
			int left = WorkingArea.Left + 10; // 10px margin at left
			int top = WorkingArea.Top + 10; // 10px margin at top
			int width = WorkingArea.Width - 20; // Width less margins
			int[] heights = GetGroupHeights();

			// Podcast group box bounds
			Rectangle p = new Rectangle();
			p.X = left;
			p.Y = top;
			p.Width = width;
			p.Height = heights[0];
			if (!podcastGroupBox.Minimised)
			{
				top += p.Height + 10;
			}

			// Episode group box bounds
			Rectangle e = new Rectangle();
			e.X = left;
			e.Y = top;
			e.Width = width;
			e.Height = heights[1];
			if (!episodeGroupBox.Minimised)
			{
				top += e.Height + 10;
			}

			// Chapters group box bounds
			Rectangle c = new Rectangle();
			c.X = left;
			c.Y = top;
			c.Width = width;
			c.Height = heights[2];
			if (!chaptersGroupBox.Minimised)
			{
				top += c.Height + 10;
			}

			// Script group box bounds
			Rectangle s = new Rectangle();
			s.X = left;
			s.Y = top;
			s.Width = width;
			s.Height = heights[3];
			if (!scriptGroupBox.Minimised)
			{
				top += s.Height + 10;
			}

			// Sound group box bounds
			Rectangle a = new Rectangle();
			a.X = left;
			a.Y = top;
			a.Width = width;
			a.Height = heights[4];

			// Minimised boxes still get a rectangle, but the overload below leaves them untouched.
			SizeGroups(p, e, c, s, a);
		}

		/// <summary>
		/// Applies the bounds with the container's layout suspended so the moves are batched,
		/// assigning Location and Size only when they differ from the current values.
		/// </summary>
		private void SizeGroups(Rectangle podcast, Rectangle episode, Rectangle chapters, Rectangle script, Rectangle sound)
		{
			// The podcast box's parent is used as the container for all five boxes; when it is
			// null, layout is not suspended.
			Control container = podcastGroupBox.Parent;
			if (container != null)
			{
				container.SuspendLayout();
			}

			// Podcast
			if (!podcastGroupBox.Minimised)
			{
				if (podcastGroupBox.Left != podcast.Left || podcastGroupBox.Top != podcast.Top)
				{
					podcastGroupBox.Location = new Point(podcast.X, podcast.Y);
				}
				if (podcastGroupBox.Width != podcast.Width || podcastGroupBox.Height != podcast.Height)
				{
					podcastGroupBox.Size = new Size(podcast.Width, podcast.Height);
				}
			}

			// Episode
			if (!episodeGroupBox.Minimised)
			{
				if (episodeGroupBox.Left != episode.Left || episodeGroupBox.Top != episode.Top)
				{
					episodeGroupBox.Location = new Point(episode.X, episode.Y);
				}
				if (episodeGroupBox.Width != episode.Width || episodeGroupBox.Height != episode.Height)
				{
					episodeGroupBox.Size = new Size(episode.Width, episode.Height);
				}
			}
			
			// Chapters
			if (!chaptersGroupBox.Minimised)
			{
				if (chaptersGroupBox.Left != chapters.Left || chaptersGroupBox.Top != chapters.Top)
				{
					chaptersGroupBox.Location = new Point(chapters.X, chapters.Y);
				}
				if (chaptersGroupBox.Width != chapters.Width || chaptersGroupBox.Height != chapters.Height)
				{
					chaptersGroupBox.Size = new Size(chapters.Width, chapters.Height);
				}
			}

			// Script
			if (!scriptGroupBox.Minimised)
			{
				if (scriptGroupBox.Left != script.Left || scriptGroupBox.Top != script.Top)
				{
					scriptGroupBox.Location = new Point(script.X, script.Y);
				}
				if (scriptGroupBox.Width != script.Width || scriptGroupBox.Height != script.Height)
				{
					scriptGroupBox.Size = new Size(script.Width, script.Height);
				}
			}

			// Sound
			if (!soundGroupBox.Minimised)
			{
				if (soundGroupBox.Left != sound.Left || soundGroupBox.Top != sound.Top)
				{
					soundGroupBox.Location = new Point(sound.X, sound.Y);
				}
				if (soundGroupBox.Width != sound.Width || soundGroupBox.Height != sound.Height)
				{
					soundGroupBox.Size = new Size(sound.Width, sound.Height);
				}
			}

			if (container != null)
			{
				container.ResumeLayout();
			}
		}

		/// <summary>
		/// Counts expanded boxes, from 0 to 5; GetGroupHeights uses it to count the gaps between
		/// rows.
		/// </summary>
		private int GetVisibleGroupBoxRows()
		{
			int count = 0;

			if (!podcastGroupBox.Minimised)
			{
				++count;
			}
			if (!episodeGroupBox.Minimised)
			{
				++count;
			}
			if (!chaptersGroupBox.Minimised)
			{
				++count;
			}
			if (!scriptGroupBox.Minimised)
			{
				++count;
			}
			if (!soundGroupBox.Minimised)
			{
				++count;
			}

			return count;
		}

		private bool GetAllGroupBoxesVisible()
		{
			return !podcastGroupBox.Minimised && !episodeGroupBox.Minimised && !chaptersGroupBox.Minimised && !scriptGroupBox.Minimised && !soundGroupBox.Minimised;
		}

		#endregion

		#region Private Methods: Group box event handlers

		/// <summary>
		/// Only flips Minimised; restacking follows through GroupBox_PostMinimiseChanged when the
		/// box raises that event.
		/// </summary>
		private void podcastGroupBox_MinimiseClick(object sender, EventArgs e)
		{
			podcastGroupBox.Minimised = !(podcastGroupBox.Minimised);
		}
		private void episodeGroupBox_MinimiseClick(object sender, EventArgs e)
		{
			episodeGroupBox.Minimised = !(episodeGroupBox.Minimised);
		}
		private void chaptersGroupBox_MinimiseClick(object sender, EventArgs e)
		{
			chaptersGroupBox.Minimised = !(chaptersGroupBox.Minimised);
		}
		private void scriptGroupBox_MinimiseClick(object sender, EventArgs e)
		{
			scriptGroupBox.Minimised = !(scriptGroupBox.Minimised);
		}
		private void soundGroupBox_MinimiseClick(object sender, EventArgs e)
		{
			soundGroupBox.Minimised = !(soundGroupBox.Minimised);
		}
		#endregion

		#region Private Methods: Track selection

		/// <summary>
		/// SelectedGroupBox keeps the last box entered, even after focus moves to a control outside
		/// all five boxes.
		/// </summary>
		private void podcastGroupBox_Enter(object sender, EventArgs e)
		{
			m_selectedGroupBox = podcastGroupBox;
		}
		private void episodeGroupBox_Enter(object sender, EventArgs e)
		{
			m_selectedGroupBox = episodeGroupBox;
		}
		private void chaptersGroupBox_Enter(object sender, EventArgs e)
		{
			m_selectedGroupBox = chaptersGroupBox;
		}
		private void scriptGroupBox_Enter(object sender, EventArgs e)
		{
			m_selectedGroupBox = scriptGroupBox;
		}
		private void soundGroupBox_Enter(object sender, EventArgs e)
		{
			m_selectedGroupBox = soundGroupBox;
		}
		#endregion
	}
}
