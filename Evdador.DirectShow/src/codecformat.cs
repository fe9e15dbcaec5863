/*
 * Wraps a raw native media type pointer without copying what it points to. Both the finalizer and
 * Release call _clearMediaType, and Release first suppresses finalization so that cleanup runs
 * only once per object.
 */
using System;

namespace Evdador.DirectShow
{
	public unsafe partial class CodecFormat
	{
		private _AMMediaType* m_pMediaType;

		public CodecFormat()
		{
			m_pMediaType = null;
		}

		public CodecFormat(_AMMediaType* pType)
		{
			SetMediaType(pType);
		}

		~CodecFormat()
		{
			_clearMediaType();
		}

		public _AMMediaType* GetMediaType()
		{
			return m_pMediaType;
		}

		public void SetMediaType(_AMMediaType* pType)
		{
			m_pMediaType = pType;
		}

		public void Release()
		{
			GC.SuppressFinalize(this);
			_clearMediaType();
		}
	}
}
