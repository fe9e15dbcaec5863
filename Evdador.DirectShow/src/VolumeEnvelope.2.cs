using System;
using System.Collections;
using System.Drawing;

namespace Evdador.DirectShow
{
	[Serializable()]
	public partial class VolumeEnvelope
	{
		// List of VolumeData objects
		// Defines the current volume envelope defining the volume for the track
		// The envelope is made up of volume points and the time or position on
		// the envelope
		private ArrayList	m_pVolumeDataList;
		// VolumeData objects selected on the envelope
		// When one or more volume points are selected
		// then selected volume points are copied to this list
		private ArrayList	m_pVolumeDataSelectionList;
		// Edited flag
		// Flag states that the volume envelope has been temporarily modified
		// These modifications will be saved so they can be displayed next
		// time the timeline is opened within the application.
		// They are not saved permanently within the file.
		private bool m_bEdited = false;
		/// <summary>
		/// True until the first Add or CombineEnvelopes call has run; while true, Add never merges
		/// the info and CombineEnvelopes takes the first info's list as is.
		/// </summary>
		private bool m_bFirstVolumesAdd = true;
		// When copying volumes from the volume timeline
		// This flag tells the application to notifiy the media/render timeline
		// to paste the volumes into the current volume envelope
		private bool m_bForceVolumePaste = false;
		// The master volume for the timeline. ranging from 0 to 100
		private int m_MasterVolume = 100;
		// This defines the number of volume point to be used when a new envelope is setup
		// Default is 2
		private int m_NumberDefaultVolumePoints;
		// ---------------------------------------------------------

		// Constructor
		public VolumeEnvelope()
		{
			// Volume data list
			m_pVolumeDataList = new ArrayList();
			// Volume data selection list
			m_pVolumeDataSelectionList = new ArrayList();
			// Edited flag
			m_bEdited = false;
			// A new envelope starts with an empty list, so GetVolumeListForDES returns null until
			// points exist.
			m_bFirstVolumesAdd		= true;
			m_bForceVolumePaste		= false;
			m_MasterVolume			= 100;
		}
		// -------------------------------------------------------------------------------------------

		public void Clear()
		{
			// Volume data list
			if(m_pVolumeDataList!=null)
			{
				m_pVolumeDataList.Clear();
			}
			// Volume data selection list
			if(m_pVolumeDataSelectionList!=null)
			{
				m_pVolumeDataSelectionList.Clear();
			}
			// Volume data selection list
			if(m_pVolumeDataSelectionList!=null)
			{
				// The selection list is cleared twice; the second call has no further effect.
				m_pVolumeDataSelectionList.Clear();
			}
		}
		// -------------------------------------------------------------------------------------------
		// Obtain the volume data list
		// The volume data list contains all the volume point positions and
		// their volume values.
		// It is used to save and load from an edl file
		public ArrayList GetVolumeDataList()
		{
			// Check the volume data list for data within it
			if(m_pVolumeDataList!=null)
			{
				// Return it!
				return m_pVolumeDataList;
			}

			return null;
		}
		// -------------------------------------------------------------------------------------------
		// Get a volume data list containing all the volume changes that affect the
		// volume over the timeline.
		// This method is used to export a list of volume information so that
		// the Render engine can apply the volume envelope during playback or
		// Direct engine can apply volume envelope during rendering
		public ArrayList GetVolumeListForDES(long timelineDuration)
		{
			// Check the volume data list is ok
			if(m_pVolumeDataList!=null)
			{
				// Convert the volume data into volume list 
				// The volume data list is based on percents for timings
				// It needs to be based on the track durations
				int numberDataElements = m_pVolumeDataList.Count;
				// Builds absolute-time points from the 0-100 percentage points, scaling volumes by
				// the master volume, e.g. 80% volume at 50% of 10,000,000 with master 50 gives 40
				// at 5,000,000.
				int startIndex;
				int endIndex;
				int index;
				// Create a volume list containing a number of objects
				// that represents the number of volume datas, one for each
				// and then some extra for doing smooth interpolation
				// The volume list used for applying volume changes during playback
				// Check the numberDataElements variable
				if(numberDataElements>0)
				{
					// Volume list
					ArrayList pVolumeList = new ArrayList(numberDataElements);
					// Setup the default prev volume data point
					VolumeData	prevData	= (VolumeData)m_pVolumeDataList[0];
					VolumeData	prevStartData = prevData;
					// Leading points at time 0 are skipped so only the last of them supplies the
					// starting volume; the skipping stops at the last point of the list.
					startIndex	= 0;
					// Move the prev data object until it's pointing
					// at a data element with a non-zero value
					// This is so we can do frame accurate edits
					// when the timline doesn't start at 0
					if((prevData.Time==0.0)&&(numberDataElements>1))
					{	
						// After the loop prevStartData is the last point at time 0 and startIndex
						// points at the first later point.
						do
						{
							// Store prev data
							prevStartData = prevData;
							// Get the next data
							prevData = (VolumeData)m_pVolumeDataList[++startIndex];
						}while((prevData.Time==0.0)&&(startIndex<numberDataElements-1));
					}
					// master volume %
					float	MasterVolume = (float)m_MasterVolume*0.01F;
					// The first point in the volume list is always at
					// position 0 on the timeline
					// however because we do interpolation it might not have
					// an interpolation flag this will pass through the SetPoint() 
					// function which sets the volume on the envelope
					// To do this we will use the first data elements
					// volume from the volume data list
					pVolumeList.Add(
						new VolumeTime(
						(double)(prevStartData.Volume*MasterVolume),
						0));
					// The first comparison is made against the last starting point
					prevData = prevStartData;

					bool	bVolumeChanged;
					VolumeData	currentData;
					VolumeData	nextData;
					VolumeData	lastData = null;
					long		lastTime = 0;
					long		currentTime;
					// The final point is handled after the loop, so the loop stops one short of
					// it.
					endIndex = numberDataElements-1;
					for(index=startIndex;index<endIndex;++index)
					{
						// Get current data
						currentData	= (VolumeData)m_pVolumeDataList[index];
						// Has the volume changed between this data and the last
						if((prevData.Time!=currentData.Time)&&
							(prevData.Volume!=currentData.Volume))
						{
							bVolumeChanged = true;
						}
						else
						{
							bVolumeChanged = false;
						}
						// Is this the last volume data ?
						if(currentData.Time==100.0)
						{
							lastData = currentData;
							break;
						}
						// Is the next data same time
						nextData = null;
						// Runs of points sharing a time are collapsed to the last one; if the
						// volume changed, an extra point one unit before that time is emitted so
						// the drop becomes a step, not a ramp.
						int	movePosition = index+1;
						if(movePosition<=endIndex)
						{
							// Get the next data from the list
							nextData = (VolumeData)m_pVolumeDataList[movePosition];
							// Kind of interpolation
							if(bVolumeChanged&&(currentData.Time==nextData.Time))
							{
								// E.g. time 50% of 10,000,000 gives 4,999,999 for the pre-step
								// point and 5,000,000 for the step itself.
								currentTime =
									(long)Math.Round(
											(currentData.Time*0.01)*timelineDuration,0) - 1;
								pVolumeList.Add(
									new VolumeTime(
									(double)currentData.Volume*MasterVolume,
									currentTime,true));
							}
							// Find next data where the time is different
							if(currentData.Time==nextData.Time)
							{
								// This scan assumes a point with a later time follows; a duplicate
								// run reaching the list end would index past it.
								do {
									index = movePosition;
									currentData = nextData;
									// Get the next data from the list
									// Update the move position
									movePosition = index+1;
									nextData = (VolumeData)m_pVolumeDataList[movePosition];
								}while(currentData.Time==nextData.Time);
							}
						}
						// Rounded to the nearest unit; equal rounded times are pushed on by one so
						// consecutive points never share a time.
						currentTime = (long)Math.Round(currentData.Time*0.01*timelineDuration,0);
						// Check to see if current time equal to last time ?
						if(currentTime==lastTime)
						{
							// Move it on by one time unit
							currentTime +=1;
						}
						pVolumeList.Add(
							new VolumeTime(
							(double)currentData.Volume*MasterVolume,
																	currentTime,bVolumeChanged));
						lastTime = currentTime;
						// Move to next point
						prevData = currentData;
					}
					// End of the loop...
					/*
					 * Add the last volume point ...
					 * 
					 * The last volume data might not have a interpolation flag
					 * so the timeline editor might not put a volume point there
					 * this could causes a problem with the SetPoint() function
					 * in volume timeline editor which will
					 * result in setting Point 0 as the same point as the last point (position 100)
					 * and then it calls end batch update which uses the Point 0 to 
					 * determine whether the volume line is flat etc ....
					 * 
					 * If the flag doesn't exist then the 0 point will be set
					 * (same as last point because last volume point was never added) 
					 * */
					// We can use the last data element
					// from the volume data list for this ...
					// This is because the last point in the volume envelope
					// should always be position 100 on the timeline
					if(lastData==null)
					{
						// Used when the loop never met a point at 100; the final point is then
						// assumed to sit at the end.
						lastData	= (VolumeData)m_pVolumeDataList[numberDataElements-1];
					}
					// Work out if interpolation is needed ...
					if((prevData.Time!=lastData.Time)&&
						(prevData.Volume!=lastData.Volume))
					{
						bVolumeChanged = true;
					}
					else
					{
						bVolumeChanged = false;
					}
					// Add the last point ..., with master volume percent
					pVolumeList.Add(
						new VolumeTime(
							(double)(lastData.Volume*MasterVolume),
							timelineDuration, bVolumeChanged));

					// The last point is always placed at exactly timelineDuration, whatever its
					// stored percentage.
					return pVolumeList;
				}
			}

			return null;
		}
		// -------------------------------------------------------------------------------------------

		// -------------------------------------------------------------------------------------------
		// Create a set number of volume points
		// These volume points are used as default volume points when the volume 
		// track doesn't contain any at the moment
		public void CreateDefaultVolumePoints()
		{
			// Create the volume point positions for the
			// volume timeline
			CreateDefaultVolumePoints(m_NumberDefaultVolumePoints);
		}
		// -------------------------------------------------------------------------------------------
		public void CreateDefaultVolumePoints(int numberPoints)
		{
			// We need 2 at the very least
			if(numberPoints<2)
			{
				// Fewer than two points is raised to two: one at 0 and one at 100.
				numberPoints = 2;
			}
			// Check the list object
			if(m_pVolumeDataList==null)
			{
				m_pVolumeDataList = new ArrayList();
			}
			else
			{
				// Clear the list in prepartion
				// for using it for new volume points
				m_pVolumeDataList.Clear();
			}
			// Start at 0 with a non-interpolated value ( no interpolation flag )
			m_pVolumeDataList.Add(
				new VolumeData(0.0F,100.0F));
			// Take the start into account!
			numberPoints = numberPoints-1;
			// E.g. 4 points: step 100/3, giving 0, 33.3, 66.7 and the end at exactly 100, which
			// avoids float drift on the last point.
			float	volumePointPos = 100.0F/(float)numberPoints;
			float currentPosition = volumePointPos;
			for(uint i=(uint)(numberPoints-1);i>0;--i)
			{
				// Point settings
				m_pVolumeDataList.Add(new VolumeData(currentPosition,100.0F));
				// Move the current position along by one point interval
				currentPosition+=volumePointPos;
			}
			// Do the end!
			m_pVolumeDataList.Add(new VolumeData(100.0F,100.0F));
		}
		// -------------------------------------------------------------------------------------------
		// This method adds volume info to the volume envelope
		// If there is not info available within the volume envelope
		// then volume information is used 
		// If the info's selection start and end times are the same then
		// it will do a paste at the volume info start point
		// If volume envelope has info in it
		// and the info doesn't have a selection, it'll overwrite the selected
		// area with the new volume info ( replace the volume info )
		// This can be used to replace entire volume envelope, where the volume
		// envelope is set as a complete selection
		public void Add(VolumeInfo pInfo)
		{
			// Conditional for volume combination
			bool bConditional = true;
			// Check to see if volume envelope is edited
			// and the info object has been correctly established
			// or if we want to forcibly use volume info to setup our volume
			// envelope
			if((m_bForceVolumePaste&&
				(pInfo!=null)&&
				(pInfo.Volumes!=null)&&(pInfo.Volumes.Count!=0))
				||
				((!m_bFirstVolumesAdd)&&(m_bEdited)&&
				(pInfo!=null)&&
				(pInfo.Volumes!=null)&&(pInfo.Volumes.Count>0)&&(pInfo.TimelineDuration>0)))
			{
				//Check to see if we're forcibly adding volumes
				if(m_bForceVolumePaste)
				{
					// Clear the volume envelope
					// This will force the paste
					m_pVolumeDataList.Clear();
				}
				// Reset the force volume paste flag
				m_bForceVolumePaste = false;

				// Get a list of volume times based on the volume change timing
				// and be applied into the volume envelope
				ArrayList pInfoVolumeList = AdjustVolumeDataForTimeline(pInfo);
				// Get a volume time list ready for data from the volume envelope
				ArrayList pEnvVolumeList  = ConvertVolumeDataListToVolumeList(pInfo.TimelineDuration);
				// Start indexing at the selection end time
				// Calculate volume values at each end
				// Find the current volume at the two start times
				// and if the volume is different then we'll have to
				// introduce new volume points at this start point
				// for the replace operation ....
				double tempStartVolume = GetVolumeFromVolume(pInfo.TimelineSelectionStart,pEnvVolumeList);
				// Find the volume at the end selection point
				double tempEndVolume = GetVolumeFromVolume(pInfo.TimelineSelectionEnd,pEnvVolumeList);
				// Since we now have proper start and end volume times we need to create an additional
				// volume point interpolation points at the start and end each of with a certain
				// time value so the replace will work properly ....
				VolumeTime tempTime = (VolumeTime)pInfoVolumeList[0];
				// Bracketing points copy the envelope's volume at the selection edges, so the
				// pasted block joins the old curve with a step instead of a slope.
				VolumeTime tempEndTime = (VolumeTime)pInfoVolumeList[pInfoVolumeList.Count-1];
				// Check to see if the two volumes are different
				if(tempStartVolume!=tempTime.Volume)
				{
					// Create a new volume point at 0 and update
					// the volume at here so it ties in with env.
					pInfoVolumeList.Insert(0,new VolumeTime(tempStartVolume,tempTime.Time,false));
				}
				// Check to see if the two volumes are different
				if(tempEndVolume!=tempEndTime.Volume)
				{
					// Inserted just after the pasted end point, at the same time, to step back to
					// the envelope's level.
					int index = pInfoVolumeList.IndexOf(tempEndTime)+1;
					pInfoVolumeList.Insert(index,new VolumeTime(tempEndVolume,tempEndTime.Time,false));
				}

				// Delete all of the volume elements up to the end selection point ...
				// return the new indexing start point ...
				// Use the current volume value at this end point for volume stitching
				// if necessary
				int indexStart = Delete(pEnvVolumeList,pInfo.SelectionTimes,pInfo.TimelineDuration)+1;
				// Get the remaining volume elements within the envelope and apply the volume track duration 
				long	pasteDuration = pInfo.VolumeTracksDuration;
				// Calculate the difference in volume track data and volume envelope data
				// modify the volume envelope to account for this
				System.Collections.IEnumerator pEnumerator = pEnvVolumeList.GetEnumerator(indexStart,pEnvVolumeList.Count-indexStart);
				if(pEnumerator.MoveNext())
				{
					VolumeTime pTempVolumeTime;
					do
					{
						// Move the volume time over the duration of the
						// reduction ( or delete )
						pTempVolumeTime = (VolumeTime)pEnumerator.Current;
						// Points after the paste are shifted later by the pasted length so they
						// keep their relative timing.
						pTempVolumeTime.Time += pasteDuration;
					}while(pEnumerator.MoveNext());
				}
				// Insert the new volume time data
				pEnumerator = pInfoVolumeList.GetEnumerator();
				if(pEnumerator.MoveNext())
				{
					do
					{
						// Insert the volume time
						pEnvVolumeList.Insert(indexStart,pEnumerator.Current);
						// Update the index
						++indexStart;
					}while(pEnumerator.MoveNext());
				}
				
				// Setup the volume data back ....
				SetVolumeData(ConvertVolumeListToVolumeDataList(pEnvVolumeList));
				// Set the volume edited flag
				VolumeEdited = true;
			}

			// Need to indicate the end of the "First" addition of volume
			if(m_bFirstVolumesAdd==bConditional)
				m_bFirstVolumesAdd = false;
		}
		// -------------------------------------------------------------------------------------------
		// This functions checks an edited volume envelope for
		// volume data and deletes all volume data between 2 start
		// and end points
		public int Delete(TimelineTimes pTimes, long timelineDuration)
		{
			return Delete(null,pTimes,timelineDuration);
		}

		// -------------------------------------------------------------------------------------------
		// This method trims any data that falls outside the selection times given
		public void Trim(TimelineTimes pTimes, long timelineDuration)
		{
			// Check to see if the volume envelope has been edited
			if(m_bEdited)
			{
				// Convert the m_pVolumeEnvDataList to a VolumeList
				// This is so we can over the volume annotations
				// to alter the envelope
				ArrayList pVolumeList = ConvertVolumeDataListToVolumeList(timelineDuration);
				// Check to see if annotations were loaded properly
				// with volume data
				if(pVolumeList!=null)
				{
					// Get the volume at the start and end selcetion times
					// The volume times may not exist in the volume envelope
					// in this case. Convert to volume times
					double fVolumeStart = GetVolumeFromVolume(pTimes.Start,pVolumeList);
					// Edge volumes are sampled before the list is trimmed, as the points that
					// define them may be removed.
					double fVolumeEnd = GetVolumeFromVolume(pTimes.End,pVolumeList);
					// Create a volume selection list first
					m_pVolumeDataSelectionList.Clear();
					if(BuildVolumeSelectionList(pTimes,pVolumeList))
					{
						// Prepare clean the volume list for deletion of annotations
						ArrayList ptempVolumes = new ArrayList();
						// Create a temporary list contains the time elements we want
						// to delete from the volume env list ...
						System.Collections.IEnumerator pEnumerator = pVolumeList.GetEnumerator();
						VolumeTime pTempVolumeTime;
						if(pEnumerator.MoveNext())
						{
							do
							{
								// retrieve the volume data object
								// so we can evaluate it
								pTempVolumeTime = 
									(VolumeTime)pEnumerator.Current;
								// Check this object
								if(!m_pVolumeDataSelectionList.Contains(pTempVolumeTime))
								{
									// Add this to the list
									ptempVolumes.Add(pTempVolumeTime);
								}
							}while(pEnumerator.MoveNext());
						}
						// Got our list, now delete it ...
						pEnumerator = ptempVolumes.GetEnumerator();
						// Remove the volumes from the volume envelope ....
						if(pEnumerator.MoveNext())
						{
							do
							{
								// Points outside the selection are removed; the survivors are then
								// shifted so the selection start becomes time 0.
								pVolumeList.Remove(pEnumerator.Current);
							}while(pEnumerator.MoveNext());
						}
						// reset the time of all remaining time elements
						pEnumerator = pVolumeList.GetEnumerator();
						if(pEnumerator.MoveNext())
						{
							do
							{
								// Retrieve the volume object
								pTempVolumeTime = (VolumeTime)pEnumerator.Current;
								// Check the object before deref
								if(pTempVolumeTime!=null)
								{
									// Alter the time to account for the deletion
									// We need to move all volumes towards the beginning
									// of the volume interval
									pTempVolumeTime.Time -= pTimes.Start;
								}
							}while(pEnumerator.MoveNext());
						}
						// because of the deletion we need to correct the volume envelope
						// so the end of the interval and the beginning are the correct
						// volumes
						pVolumeList.Insert(0,new VolumeTime(fVolumeStart,0));
						// Endpoints restore the interpolated edge volumes at 0 and at the
						// selection length.
						pVolumeList.Add(new VolumeTime(fVolumeEnd,pTimes.End-pTimes.Start));
					}
					else
					{
						// Selection of Volume list
						pVolumeList.Clear();
						// No point lies inside the selection, so the envelope becomes a straight
						// line between the two edge volumes.
						pVolumeList.Add(new VolumeTime(fVolumeStart,0));
						pVolumeList.Add(new VolumeTime(fVolumeEnd,pTimes.End-pTimes.Start));
					}
					// Fill the next list
					SetVolumeData(ConvertVolumeListToVolumeDataList(pVolumeList));
				}
			}	
		}
		// -------------------------------------------------------------------------------------------
		public double GetVolumeFromVolume(long time, ArrayList pVolumeList)
		{
			// conditional
			bool cond = true;
			// Check the volume list for entries
			if((pVolumeList!=null)&&(pVolumeList.Count>0))
			{
				// Working instances of VolumeTime class
				VolumeTime volume1 = null;
				// Check the preset time
				if(time<=0)
				{
					volume1 = (VolumeTime)pVolumeList[0];
					// Check the object before return
					if(volume1!=null)
					{
						return volume1.Volume;
					}
				}
				// Ok we're not <=0 so go find the point and return it...
				VolumeTime volume2 = (VolumeTime)pVolumeList[pVolumeList.Count-1];
				// Check volume2 object
				if((volume2!=null)&&(time>=volume2.Time))
				{
					return volume2.Volume;
				}

				// Get the surrounding volumes
				// Get the volume position on the volume envelope by comparing
				// time
				// Check for errors first
				if(GetAdjacentVolumes(time,pVolumeList,
					ref volume1, ref volume2)==cond)
				{
					// Check for volumes being the same
					// they've given us a flat volume in getting adjacent
					// volumes ( If they were the same... )
					if(volume1.Volume==volume2.Volume)
					{
						return volume1.Volume;
					}
					// Apply percentage equation ...
					return volume1.Volume - 
						(((time-((double)volume1.Time))/
						(((double)volume2.Time)-((double)volume1.Time)))*
						(volume1.Volume-volume2.Volume));
				}
			}

			return 100.0;
		}
		// Applying volume data ...
		public void SetVolumeData(ArrayList pVolumeDataList)
		{
			// The list is stored by reference, not copied.
			m_pVolumeDataList = pVolumeDataList;
		}
		// ------------------------------------------------------------------------------------------
		public ArrayList GetVolumeData()
		{
			return m_pVolumeDataList;
		}
		// ------------------------------------------------------------------------------------------
		public ArrayList CloneVolumeData()
		{
			// Check the list to make a copy of first!
			if((m_pVolumeDataList!=null)&&(m_pVolumeDataList.Count>0))
			{
				// Get the entire enumerator
				System.Collections.IEnumerator pEnumerator = m_pVolumeDataList.GetEnumerator();
				ArrayList pTempList = new ArrayList(m_pVolumeDataList.Count);
				VolumeData pTempVolumeData;
				// Check the enumerator
				if(pEnumerator.MoveNext())
				{
					do
					{
						pTempVolumeData =
							(VolumeData)pEnumerator.Current;
						// Check the data
						if(pTempVolumeData!=null)
						{
							// Null entries are dropped, so the copy can be shorter than the
							// source.
							pTempList.Add(pTempVolumeData.Clone());
						}
					}while(pEnumerator.MoveNext());
				}

				return pTempList;
			}

			// An empty list gives null rather than an empty copy.
			return null;
		}
		// ------------------------------------------------------------------------------------------
		// The number of volume points within the volume envelope
		public int VolumeCount
		{
			get
			{
				// Check to see if the volume envelope data list
				// has been setup
				if(m_pVolumeDataList!=null)
				{
					// Get the values count from the list
					return m_pVolumeDataList.Count;
				}

				return 0;
			}
		}

		public int MasterVolume
		{
			get 
			{
				return m_MasterVolume;
			}
			set
			{
				m_MasterVolume = value;
			}
		}
		// -------------------------------------------------------------------------------------------
		public VolumeEnvelope Clone()
		{
			// The master volume and force-paste flag are not copied; the clone keeps the defaults.
			VolumeEnvelope pClone = new VolumeEnvelope();
			// Copy this element's data to the new clone
			// Clone the volume data list
			System.Collections.IEnumerator pVolumeDataList = this.m_pVolumeDataList.GetEnumerator();
			// Clear the clone data
			pClone.m_pVolumeDataList.Clear();
			if(pVolumeDataList.MoveNext())
			{
				do
				{
					// Get the volume data from the current volume
					// env list
					VolumeData pVolumeData = 
						(VolumeData)pVolumeDataList.Current;
					// Check the volume information
					if(pVolumeData!=null)
					{
						// Add the volume data's clone to the clone
						// volume envelope
						pClone.m_pVolumeDataList.Add(pVolumeData.Clone());
					}
				}while(pVolumeDataList.MoveNext());
			}
			// Set the edited flag ...
			pClone.m_bEdited = this.m_bEdited;
			// Set the add volume flag
			pClone.m_bFirstVolumesAdd = this.m_bFirstVolumesAdd;

			return pClone;
		}
		// -------------------------------------------------------------------------------------------
		public void CombineEnvelopes(ArrayList pVolumeInfoList)
		{
			// Make sure the parameter and the contents are correct
			if((pVolumeInfoList!=null)&&(pVolumeInfoList.Count>0))
			{
				// Set the default timeline start time to 0
				long timelineStartTime 
					= 0;
				// Traverse the volume info list
				System.Collections.IEnumerator pEnumerator =
					pVolumeInfoList.GetEnumerator();
				// Move if possible
				if(pEnumerator.MoveNext())
				{
					do
					{
						// Get the current volume info being stitched
						VolumeInfo pVolumeInfo =
							(VolumeInfo)pEnumerator.Current;
						// Make sure it's good and it's duration is
						// greater than 0
						if((pVolumeInfo!=null)&&
							(pVolumeInfo.TimelineDuration>0))
						{
							// Account for the master volume
							if(pVolumeInfo.MasterVolume!=100)
							{
							
								// This scales the VolumeData objects in place, so the caller's
								// info list is changed too.
								float masterVolume = (float)((double)
									pVolumeInfo.MasterVolume*0.01);
								// Traverse through the current volume info
								System.Collections.IEnumerator pVolEnum =
									pVolumeInfo.Volumes.GetEnumerator();
								if(pVolEnum.MoveNext())
								{
									do
									{
										// Get the volume data
										VolumeData pVolume =
											(VolumeData)pVolEnum.Current;
										// Check the value and alter the volume level
										// to match the master volume setting
										if(pVolume!=null)
										{
											// Adjust values to represent the Master Volume
											pVolume.Volume*=masterVolume;
										}
									}while(pVolEnum.MoveNext());
								}
							}
							// Check the m_bFirstVolumesAdd flag
							if(m_bFirstVolumesAdd)
							{
								// Set volume list
								m_pVolumeDataList = pVolumeInfo.Volumes;
								// Reset the first volumes
								m_bFirstVolumesAdd = false;
							}
							// Stitch the volume lists together ...
							else
							{
								// Update the selection times
								// Selection in the Volume Info is not till the end of the track
								// so set it the start and end selection timing to the start timing
								pVolumeInfo.SelectionTimes.Start
									= timelineStartTime;
								// An empty selection at the running start time makes the adjusted
								// points land after the material already stitched.
								pVolumeInfo.SelectionTimes.End =
									timelineStartTime;
								// Convert the current envelope volume to a VolumeTime list
								ArrayList pEnvVolumeList =
									ConvertVolumeDataListToVolumeList(timelineStartTime);
								// Then Adjust the VolumeInfe data for the current timeline
								// Use the selection times to build a new volume data list
								ArrayList pVolInfoVolList =
									AdjustVolumeDataForTimeline(pVolumeInfo);
								// Check the adjusted volume data
								if(pVolInfoVolList!=null)
								{
									// Start an enumerator traversal through the list
									System.Collections.IEnumerator pTraverseList =
										pVolInfoVolList.GetEnumerator();
									if(pTraverseList.MoveNext())
									{
										do
										{
											// Add the new volume data
											pEnvVolumeList.Add(pTraverseList.Current);
										}while(pTraverseList.MoveNext());
									}
									// Fill the env list
									SetVolumeData(ConvertVolumeListToVolumeDataList(pEnvVolumeList));
								}
							}																			

							// Update the start time
							timelineStartTime += pVolumeInfo.VolumeTracksDuration;


						}

					}while(pEnumerator.MoveNext());
				}
			}
		}
		// -------------------------------------------------------------------------------------------
		// Set/Get a flag to determine if the volume envelope has been altered for resetting
		// the original volume envelope if the stitch points have been completely relocated etc.
		public bool VolumeEdited
		{
			get 
			{
				return m_bEdited;
			}
			set
			{
				m_bEdited = value;
				// Marking as edited also ends the first-add state, and clearing it restores that
				// state.
				m_bFirstVolumesAdd = !value;
			}
		}
		// -------------------------------------------------------------------------------------------
		// This property is used to determine whether the envelope holds
		// volume changes that need to be saved for exporting
		public bool VolumeEditedForExport
		{
			get
			{
				// Check to see if the envelope has data within it ....
				if((m_pVolumeDataList!=null)&&(m_pVolumeDataList.Count>0))
				{
					// Find the pre-interpolated points ...
					// if any exist
					System.Collections.IEnumerator pEnumerator =
						m_pVolumeDataList.GetEnumerator();
					if(pEnumerator.MoveNext())
					{
						do
						{
							// Get the current volume being stitched
							VolumeData pVolume =
								(VolumeData)pEnumerator.Current;
							// Check the position of the volume
							// Make sure that it's volume is default volume
							// first before allowing it to be null
							if((pVolume!=null)&&((pVolume.Volume!=100.0F)))
							{
								return true;
							}
						}while(pEnumerator.MoveNext());
					}
				}
				// return false for all cases ...
				return false;
			}
		}
		// -------------------------------------------------------------------------------------------
		// Forcibly adds the current volume envelope to a volume info list
		// used for combination of volume envelopes
		public bool ForceAddVolumes
		{
			get
			{
				// Return member variable
				return m_bForceVolumePaste;
			}
			set
			{
				// Set the member variable
				m_bForceVolumePaste = value;
			}
		}

		// -------------------------------------------------------------------------------------------
		// Private methods
		// -------------------------------------------------------------------------------------------
		// Use this method to create a selection of volume values affected by 
		// the start and end timing specifications
		private bool BuildVolumeSelectionList(TimelineTimes pTimes, ArrayList pVolumeList)
		{
			// Conditional
			bool bConditional = true;
			VolumeTime pTemp = null;
			System.Collections.IEnumerator pEnumerator;
			bool bStartVolumeCatch;
			bool bAdded = false;
			if((pVolumeList!=null)&&(pVolumeList.Count>0))
			{
				pEnumerator = pVolumeList.GetEnumerator();
				bStartVolumeCatch = false;
				if(pEnumerator.MoveNext())
				{
					do
					{	
						// Retrieve the next volume item
						pTemp = (VolumeTime)pEnumerator.Current;
						if(pTemp!=null)
						{
							// Has the selection start been reached
							if(pTemp.Time>=pTimes.Start)
							{
								// Start catching volumes for the selection list
								bStartVolumeCatch = true;
							}
							else if(bStartVolumeCatch!=bConditional)
							{
								// Ignore volumes that start too early
								continue;
							}
							// Check the end point
							if(pTemp.Time>pTimes.End)
								break;
							m_pVolumeDataSelectionList.Add(pTemp);
							bAdded = true;
						}
					}while(pEnumerator.MoveNext());
				}
			}

			return bAdded;
		}
		// -------------------------------------------------------------------------------------------
		// This method converts volume envelope data into a volume list 
		// a volume list is a separate list of volume points used for
		// linear and non-linear delete operations in breaking up volume envelopes and
		// becoming more independent with the timing of volume points in the volume
		// envelope as a result of cut and copy operations
		// The volume data list is a 0-100 ( Percentage values of a track )
		// it's not a duration etc ...
		private ArrayList ConvertVolumeDataListToVolumeList(long timelineDuration)
		{
			// Check the data list
			if(m_pVolumeDataList!=null)
			{
				// Decimal arithmetic keeps the rounding stable; results are clamped so times never
				// decrease and never pass timelineDuration.
				long result;
				// Got a list, second traversal
				System.Collections.IEnumerator pEnumerator =
					m_pVolumeDataList.GetEnumerator();
				// Create a temp volume time 
				VolumeData pVolume;
				// Previous result
				long previousResult = 0;
				// Create an empty array list of this specific size
				ArrayList pTempList = new ArrayList(m_pVolumeDataList.Count);
				// Check the enumerator
				if(pEnumerator.MoveNext())
				{	
					do
					{
						// Get the volume data and time
						pVolume = (VolumeData)pEnumerator.Current;
						// Check the volume data object
						if(pVolume!=null)
						{
							result =
								(long)Math.Round(
								((decimal)(pVolume.Time*0.01F))*((decimal)timelineDuration),0);
							// Check the result is ok ...
							if(result<previousResult)
								result = previousResult;
							if(result>timelineDuration)
								result = timelineDuration;

							previousResult = result;
							// Add the volume time from the result
							pTempList.Add(new VolumeTime(pVolume.Volume,result));
						}
					}while(pEnumerator.MoveNext());
				}
				// Return the array list
				return pTempList;
			}

			return null;
		}
		// -------------------------------------------------------------------------------------------
		// This method converts a volume time list into a volume data list
		// a volume data list is made up of percentage ranging values from
		// between 0 and 100 and a time value between 0 and 100 representing
		// an percentage based on a timeline/volume envelope duration 
		// This method is used to convert a volume list back into volume data
		// list after a cut/copy operation has been completed
		private ArrayList ConvertVolumeListToVolumeDataList(ArrayList pVolumeList)
		{
			// Conditional
			bool bConditional = true;
			// Check the param
			if(pVolumeList!=null)
			{
				VolumeTime pVolumeTime = null;
				float result;
				// Compare VolInfo's duration to volume envelopes
				System.Collections.IEnumerator pEnumerator;
				// Get count from volume list
				int number = pVolumeList.Count;
				// The last point's time is the 100% reference; a last time of 0 gives a division
				// by zero (NaN or infinity).
				double tempDurationTest = 0;
				// Get the proper pVolumeTime object from the volume list
				pVolumeTime = (VolumeTime)pVolumeList[number-1];
				// Check the pointer to volume time element
				if(pVolumeTime!=null)
				{
					tempDurationTest = pVolumeTime.Time;
				}
				// Create the array list with the size determined from the
				// pVolumelist integer value number
				ArrayList pTempList = new ArrayList(number);
				
				// Get the entire enumerator
				pEnumerator = pVolumeList.GetEnumerator();
				bool bTemp = true;
				// Go through the volume list
				if(pEnumerator.MoveNext())
				{
					do
					{
						// Get the volume time info
						pVolumeTime = (VolumeTime)pEnumerator.Current;
						// Check the posted value before dividing by next
						if(pVolumeTime!=null)
						{
							// E.g. time 2,500 with a last time of 10,000 gives 25.
							result = (float)(pVolumeTime.Time/tempDurationTest*100.0);
							// Check the result
							if(pVolumeTime.Time>tempDurationTest)
							{
								result = 100.0F;
							}
							if(bTemp==bConditional)
							{
								// The first point is always forced to 0% so the envelope starts at
								// the track start.
								result = 0.0F;
								bTemp = false;
							}
							// Create a temporary volume data from the result
							// and add it to the end of the temp array list
							pTempList.Add(new VolumeData(result,(float)pVolumeTime.Volume));
						}
					}while(pEnumerator.MoveNext());
				}

				return pTempList;
			}
			return null;
		}
		// -------------------------------------------------------------------------------------------
		// Takes away the start time from all following volume timings in the list
		private void TidyVolumeList(int startIndex,long timeReduction,ArrayList pVolumeList)
		{
			// Check the parameter
			if((pVolumeList!=null)&&(startIndex<=(pVolumeList.Count-1)))
			{
				// Enumerate the rest of the elements in the array
				System.Collections.IEnumerator pEnumerator =
					pVolumeList.GetEnumerator(startIndex,pVolumeList.Count-startIndex);
				// Check the enumeratoritself
				if(pEnumerator.MoveNext())
				{
					VolumeTime pTempVolumeObj;
					do
					{
						// Retrieve the volume time object
						pTempVolumeObj = (VolumeTime)pEnumerator.Current;
						// Check the object
						if(pTempVolumeObj!=null)
						{
							// Remove the time
							pTempVolumeObj.Time-=timeReduction;
							// Prevent the time from going below 0
							if(pTempVolumeObj.Time<0)
								pTempVolumeObj.Time = 0;
						}
					}while(pEnumerator.MoveNext());
				}
			}
		}
		// -------------------------------------------------------------------------------------------
		private void AddVolumesToList(ArrayList pCombineList, ArrayList pVolumeList)
		{
			// Check the parameters
			if( (pCombineList!=null) &&
				(pVolumeList!=null)
				)
			{
				// Check the number of elements in the Combine list
				if(pCombineList.Count==0)
				{
					// An empty combine list takes every point unchanged.
					System.Collections.IEnumerator pEnumerator =
						pVolumeList.GetEnumerator();
					while(pEnumerator.MoveNext())
					{
						pCombineList.Add(pEnumerator.Current);
					}
				}
				else
				{
					// So we've got a Combine list with items in it
					// Get the last time 
					VolumeTime pLastTime =
						(VolumeTime)pCombineList[pCombineList.Count-1];
					// Check the time
					if(pLastTime!=null)
					{
						// Increment the last time interval by one in case we hit the
						// same second ( which causes no change in volume timings
						long lastTime = pLastTime.Time+1;
						// Create an enumerator for traversing the list
						System.Collections.IEnumerator pEnumerator =
							pVolumeList.GetEnumerator();
						// Pointers for VolumeTime objs
						VolumeTime pTempVolumeData;
						VolumeTime pTempLastVolumeData = null;
						// Ignore the first element of the volume list in the
						// enumerator because this is the first element of the 
						// Combine list so we don't need to duplicate it ...
						if(pEnumerator.MoveNext())
						{
							// Get the first volume time
							pTempLastVolumeData
								= (VolumeTime)pEnumerator.Current;
						}
						if(pEnumerator.MoveNext())
						{
							do
							{
								// Get the volume time element
								pTempVolumeData =
									(VolumeTime)pEnumerator.Current;
								// Check the object
								if(pTempVolumeData!=null)
								{
									// Determine the difference in timing ...
									long	diff = pTempVolumeData.Time -
										pTempLastVolumeData.Time;
									// Adjust the temp volume data object's time
									// to be the same as the last time + the difference ...
									pTempLastVolumeData.Time = lastTime;
									// Set the overall last time to the last time + difference
									lastTime+=diff;
									// Add the temp volume data to the Combine list
									pCombineList.Add(pTempLastVolumeData);
								}
								// Update the last volume time
								pTempLastVolumeData = pTempVolumeData;
							}while(pEnumerator.MoveNext());
						}
						// Add the last element in the volume list
						pTempLastVolumeData.Time = (long)lastTime;
						// Finally add the last volume point from the volume list
						pCombineList.Add(pTempLastVolumeData);
					}
				}
			}
		}
		// -------------------------------------------------------------------------------------------
		// This method adjust data ready for insertion into the volume envelope
		// Adjustment is needed because the positions and the volume values
		// are being applied to a track based on durations rather than percentages
		// Percentages were used before because the volume envelope duration could
		// alter if clips were inserted, shortened, deleted etc ...
		// Durations are used to do rendering of volume changes by the DES and TES
		private ArrayList AdjustVolumeDataForTimeline(VolumeInfo pInfo)
		{
			// Create an initialsed pointer ( object not allocated )
			ArrayList pArrayList = null;
			// We've obtained the volume data from the volume change timeline
			// we can get the volume datas now ...
			if((pInfo!= null)&&
				(pInfo.Volumes!=null)&&
				(pInfo.Volumes.Count>0))
			{
				// We shall now convert the new volume information to a list of
				// VolumeTime(s)
				// This means taking the volume data ( percentage durations)
				// and applying the volume tracks durations so they'll be applied
				// in the correct part of the volume envelope with the correct times 
				// etc ...
				// Needed for the paste of volume information in the right place
				pArrayList = new ArrayList(pInfo.Volumes.Count);
				// Adjust the volume information to deal with a paste operation
				// convert the percentages and the duration to real values
				// Then convert them to volume times ...

				// Traverse the volume info list
				System.Collections.IEnumerator pEnumerator = 
					pInfo.Volumes.GetEnumerator();
				// Volume element
				VolumeData pVolumeData;
				long	actualTime;
				// E.g. 50% of a 2,000,000 track with a selection start of 1,000,000 gives
				// 2,000,000.
				double	maths = pInfo.VolumeTracksDuration;
				// Traverse the volume info list
				if(pEnumerator.MoveNext())
				{
					do
					{
						// Convert this volume from percentage
						// info an actual time value and volume value
						// from the volume tracks list
						pVolumeData = (VolumeData)pEnumerator.Current;
						// Check the volume object
						if(pVolumeData!=null)
						{	
							
							// Apply the correct time ...
							actualTime =
								(long)Math.Round(pVolumeData.Time*0.01*maths,0)
								+pInfo.SelectionTimes.Start;
							// Add this to a little array list, so it can be inserted
							// into the edited volume list
							pArrayList.Add(
								new VolumeTime(
								pVolumeData.Volume,actualTime,false));
						}
					}while(pEnumerator.MoveNext());
				}
			}	
			// Return array
			return pArrayList;
		}
		// -------------------------------------------------------------------------------------------
	}
}
