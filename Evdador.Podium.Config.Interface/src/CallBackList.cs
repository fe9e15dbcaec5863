/*
 * Holds pending callbacks and runs each of them once: an invocation passes the list itself and the
 * caller's args, and the callback is removed afterwards even if it throws.
 */
using System.Collections.Generic;

namespace Evdador.Podium.Config.Interface
{
    class CallBackList : System.Collections.Generic.List<CallBackFunction>
    {
        public void InvokeCallback(CallBackFunctionType callbackType, object args)
        {
            for (int i=0;i<this.Count;i++)
            {
                CallBackFunction callback = this[i];
                if (callback.CallBackFunctionType == callbackType)
                {
                    try
                    {
                        callback.Method.DynamicInvoke(new object[] { this, args });
                    }
                    finally
                    {
                        // Step back before removing so the loop's i++ lands on the item that
                        // shifts into this slot. For example, with [A, B] both matching, A runs, i
                        // becomes -1, A is removed, i returns to 0 and B runs next. A throwing
                        // callback is still removed, and then the loop ends.
                        i--;
                        this.Remove(callback);
                    }
                }
            }
        }

        public void InvokeCallback(CallBackFunction callBackFunction, object args)
        {
            try
            {
                callBackFunction.Method.DynamicInvoke(new object[] { this, args });
            }
            finally
            {
                this.Remove(callBackFunction);
            }
        }

        /// <summary>
        /// Returns the first callback of the given type, or null if there is none.
        /// </summary>
        public CallBackFunction FindCallBackFunction(CallBackFunctionType callbackType, Evdador.Network.FtpClient ftpClient)
        {
            foreach (CallBackFunction callback in this)
            {
                if (callback.CallBackFunctionType == callbackType)
                {
                    return callback;
                }
            }

            return null;
        }
    }
}
