/*
 * Holds unmanaged pointers for a codec: CodecFormat wraps one media type pointer, while Codec
 * pairs a name and moniker pointer with a lazily created list of formats read by index.
 */
using System;
using System.Collections;
using VOLUMETIMELINELib;

namespace Evdador.DirectShow
{
	public class CodecFormat
	{
		unsafe private _AMMediaType* m_pMediaType;

		public unsafe CodecFormat()
		{
			m_pMediaType = (_AMMediaType *)0;
        }

		public unsafe _AMMediaType* GetMediaType()
		{
			return m_pMediaType;
		}

		public unsafe void SetMediaType(_AMMediaType * pType)
		{
			m_pMediaType = pType;
		}
	}

	public class Codec
	{
		private string m_name;

		unsafe private IMoniker * m_moniker;

		private ArrayList m_codecFormatList;

		public unsafe Codec()
		{
			m_moniker = (IMoniker *)0;
			m_name = null;
		}
		
		public unsafe IMoniker * Moniker
		{
			get { return m_moniker; }
			set { m_moniker = value; }
		}
		
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}
		
		public CodecFormat GetFormat(int index)
		{
			// Any out-of-range index, negative included, returns null instead of throwing.
			if( index >= 0 && index < CodecFormatList.Count)
				return (CodecFormat) CodecFormatList[index];
			else
				return null;
		}

		protected ArrayList CodecFormatList
		{
			get 
			{ 
				// Created on first use, so GetFormat works before any format exists.
				if( m_codecFormatList==null )
				{
					m_codecFormatList = new ArrayList();
				}
				return m_codecFormatList; 
			}
		}

	}
}
