using System;
using System.Collections;

namespace DllWmv2Avi
{
    internal partial class MediatorDvBreaker
    {
        public void ProcessDV(string strInput, string strOutput, ArrayList tl, ValueType starttime) => throw new NotImplementedException();

        private void StopAll()
        {
        }

        private void OnTimer() => throw new NotImplementedException();
    }
}
