/*
 * Holds one-shot callbacks: each invoked entry is called with this list and an argument, then
 * removed even if the call throws.
 */
using System.Collections.Generic;

namespace Evdador.Podium.Config.Interface
{
	internal class CallBackList : List<CallBackFunction>
	{
		public void InvokeCallback(CallBackFunctionType callbackType, object args)
		{
			for (int i = 0; i < Count; i++)
			{
				CallBackFunction callBackFunction = this[i];

				if (callBackFunction.CallBackFunctionType == callbackType)
				{
					try
					{
						callBackFunction.Method.DynamicInvoke(this, args);
					}
					finally
					{
						// Stepping i back before removing keeps the next pass on the slot the
						// following entry shifts into; a match at index 2 leaves its successor at
						// 2, checked next.
						i--;
						Remove(callBackFunction);
					}
				}
			}
		}

		public void InvokeCallback(CallBackFunction callBackFunction, object args)
		{
			try
			{
				callBackFunction.Method.DynamicInvoke(this, args);
			}
			finally
			{
				Remove(callBackFunction);
			}
		}

		public CallBackFunction FindCallBackFunction(CallBackFunctionType callbackType, Evdador.Network.FtpClient ftpClient)
		{
			foreach (CallBackFunction callBackFunction in this)
			{
				if (callBackFunction.CallBackFunctionType == callbackType)
					return callBackFunction;
			}

			return null;
		}

	}
}
