using System;
using System.Collections;

namespace DllWmv2Avi
{
    internal partial class MediatorConverter
    {
        public void ProcessWMV(string strInput, string strOutput, ArrayList tlIn, ArrayList tlOut) => throw new NotImplementedException();

        public void Cancel() => throw new NotImplementedException();

        private void OnTimer() => throw new NotImplementedException();

        private void xdispose()
        {
        }

        private void ParseWmvStop()
        {
        }

        private void ParseMPEGStop()
        {
        }
    }
}
