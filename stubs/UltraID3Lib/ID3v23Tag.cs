/*
 * Stands in for ID3v23Tag and its frame collection of the HundredMilesSoftware.UltraID3Lib ID3
 * tag library: the frames UltraID3.Write saves, and WriteFlag, which decides whether the tag is
 * written at all.
 */
using System.Collections;
using System.Collections.Generic;

namespace HundredMilesSoftware.UltraID3Lib
{
	public class ID3v23Tag
	{
		private bool m_writeFlag;
		private ID3FrameCollection m_frames = new ID3FrameCollection();

		public bool WriteFlag
		{
			get { return m_writeFlag; }
			set { m_writeFlag = value; }
		}

		public ID3FrameCollection Frames
		{
			get { return m_frames; }
		}
	}

	public class ID3FrameCollection : IEnumerable<ID3Frame>
	{
		private List<ID3Frame> m_frames = new List<ID3Frame>();

		public void Add(ID3Frame frame)
		{
			m_frames.Add(frame);
		}

		internal void Clear()
		{
			m_frames.Clear();
		}

		public IEnumerator<ID3Frame> GetEnumerator()
		{
			return m_frames.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
