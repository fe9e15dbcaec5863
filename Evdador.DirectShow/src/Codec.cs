/*
 * Holds a codec's name, a native moniker pointer and a list of CodecFormat entries that is created
 * on first use. GetFormat returns the entry at an index, or null when the index is negative or
 * past the end. Derived classes fill the list through CodecFormatList, which also creates it on
 * first access.
 */
using System;
using System.Collections.Generic;

namespace Evdador.DirectShow
{
	public unsafe class Codec
	{
		private String m_name;
		private IMoniker* m_moniker;
		private List<CodecFormat> m_codecFormatList;

		public Codec()
		{
			m_name = null;
			m_moniker = null;
			m_codecFormatList = null;
		}

		public IMoniker* Moniker
		{
			get { return m_moniker; }
			set { m_moniker = value; }
		}

		public String Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public CodecFormat GetFormat(int index)
		{
			if (index >= 0)
			{
				if (m_codecFormatList == null)
				{
					m_codecFormatList = new List<CodecFormat>();
				}
				List<CodecFormat> pFormatList = m_codecFormatList;
				if (index < pFormatList.Count)
				{
					return m_codecFormatList[index];
				}
			}

			return null; //Failure
		}

		protected List<CodecFormat> CodecFormatList
		{
			get
			{
				if (m_codecFormatList == null)
					m_codecFormatList = new List<CodecFormat>();
				return m_codecFormatList;
			}
		}
	}
}
