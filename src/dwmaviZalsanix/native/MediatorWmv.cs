using System;
using System.Collections;

namespace DllWmv2Avi
{
    internal partial class MediatorWmv
    {
        public void ProcessWMV(string strInput, string strOutput, ArrayList tl) => throw new NotImplementedException();

        public void Skip() => throw new NotImplementedException();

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

        private void TrimWMVStop(bool bCancel)
        {
        }
    }
}
