/*
 * Turns frame-number fragments into millisecond fragments by reading the input's frame timing.
 * ProcessWMV fills a native frame list and starts a timer. Each OnTimer tick then moves
 * m_CurTask.Type on: first it starts the parser, MPEG or WMV as chosen by the file name; then it
 * polls that parser; finally it converts every fragment, appending one CTrimFrag per fragment to
 * the caller's list before OnComplete. m_Timer doubles as the lock shared by Cancel, Fail and the
 * ticks. A global logger opened for each job records every step until CloseLog.
 */
using System;
using System.Collections;
using System.Threading;

namespace DllWmv2Avi
{
    internal enum MediatorConverterWorkMode
    {
        cwmIdle,
        cwmWorking
    }

    internal partial class MediatorConverter
    {
        public unsafe void ProcessWMV(string strInput, string strOutput, ArrayList tlIn, ArrayList tlOut)
        {
            // Any running job is stopped first so its timer and parser do not touch the buffers
            // overwritten below.
            Cancel();
            m_strInput = strInput;
            m_strOutName = strOutput;
            // GetDirectoryName can return null, so the fixed block falls back to an empty string.
            m_strOutDirName = System.IO.Path.GetDirectoryName(strOutput);
            m_tlOut = tlOut;
            fixed (char* input = strInput, output = strOutput, dir = m_strOutDirName ?? "")
            {
                // lstrcpynW's count of 261 includes the terminator, so at most 260 characters are
                // copied and longer paths are cut.
                Module1.lstrcpynW(m_wszInput, input, 261);
                Module1.lstrcpynW(m_wszOutName, output, 261);
                Module1.lstrcpynW(m_wszOutDirName, dir, 261);
            }
            m_bStreamType = Module1.IsMpegFileName(strInput);
            Module1.ClearTrimFragmentList(m_pTrimList);
            Module1.ClearTrimFragmentMsList(m_pTrimList_ms);
            // Every item must be a CTrimFragFrames or the cast throws; each becomes a 16-byte
            // entry of two longs, start then stop.
            foreach (CTrimFragFrames fr in tlIn)
            {
                long* frag = (long*)Module1.VectorPushBack(m_pTrimList, 16u);
                frag[0] = fr.Start;
                frag[1] = fr.Stop;
            }
            m_TaskCount = tlIn.Count;
            // g_pLogger is a static of Module1, so a logger left by any earlier job is deleted
            // before this job opens its own, named after the output.
            CloseLog();
            Module1.g_pLogger = Module1.OpenLogger(m_wszOutName);
            strLastErr = null;
            m_CurTask.Type = TaskType.ttNextParseWmv;
            m_CurTask.Num = 0;
            m_CurTask.Progress = 0;
            m_CurTask.strFileName = strInput;
            m_CurTask.dwTimeStart = Module1.GetTickCount();
            m_bStopped = false;
            // The timer starts last, so its first tick sees the task and flags fully set.
            m_WorkMode = MediatorConverterWorkMode.cwmWorking;
            TimerStart();
        }

        public void Cancel()
        {
            // The timer is stopped outside the lock; a tick already running finishes first,
            // because the lock below waits for it.
            TimerStop();
            lock (m_Timer)
            {
                m_bStopped = true;
                m_WorkMode = MediatorConverterWorkMode.cwmIdle;
                StopAll(true);
                // ttNothing is kept, so a converter that was never started does not report done.
                if (m_CurTask.Type != TaskType.ttNothing)
                {
                    m_CurTask.Type = TaskType.ttDone;
                }
            }
        }

        private unsafe void OnTimer()
        {
            // TryEnter drops a tick while Cancel, Fail or another tick holds the lock; the next
            // interval tries again.
            if (!Monitor.TryEnter(m_Timer))
            {
                return;
            }
            try
            {
                // m_bStopped catches a tick that was already queued when the job ended.
                if (m_bStopped)
                {
                    return;
                }
                int hr;
                switch (m_CurTask.Type)
                {
                    case TaskType.ttNextParseWmv:
                        Module1.Log("Parsing " + m_strInput);
                        if (m_bStreamType)
                        {
                            m_pFrameConverter = Module1.StartMpegParse(m_wszInput, m_pFramesInfo, &hr);
                        }
                        else
                        {
                            m_pWmvFrameCounter = Module1.StartWmvParse(m_wszInput, &hr);
                        }
                        // The state moves on before hr is checked; on failure Fail then overwrites
                        // it with ttDone.
                        m_CurTask.Type = TaskType.ttParseWmv;
                        if (hr < 0)
                        {
                            Fail($"Cannot read {m_strInput} (0x{hr:X8})");
                        }
                        break;
                    case TaskType.ttParseWmv:
                        int progress;
                        hr = Module1.CheckFrameParse(m_pFramesInfo, m_pWmvFrameCounter, m_pFrameConverter, &progress);
                        SetProgress(progress);
                        // A negative hr is a failure and zero means parsing finished; a positive
                        // value keeps the state so the next tick polls again.
                        if (hr < 0)
                        {
                            Fail($"Cannot read {m_strInput} (0x{hr:X8})");
                        }
                        else if (hr == 0)
                        {
                            // FrameToMs of long.MaxValue is stored as the input's length in ms and
                            // logged with the frame count.
                            m_dblLen_ms = Module1.FrameToMs(m_pFramesInfo, long.MaxValue);
                            Module1.Log($"{Module1.FrameInfoListSize((std.FrameInfoList*)m_pFramesInfo)} frames, {m_dblLen_ms} ms");
                            StopAll(false);
                            m_CurTask.Type = TaskType.ttIntermediate;
                            SetProgress(0);
                        }
                        break;
                    case TaskType.ttIntermediate:
                        // FramesToMs fills the ms list in the same order as the frame list, so
                        // index i of one matches index i of the other.
                        Module1.FramesToMs(m_pFramesInfo, m_pTrimList, m_pTrimList_ms);
                        for (uint i = 0; i < Module1.GetVectorCount(m_pTrimList); i++)
                        {
                            long* frag = (long*)Module1.TrimFragmentAt(m_pTrimList, i);
                            double* ms = (double*)Module1.TrimFragmentMsAt(m_pTrimList_ms, i);
                            // tlOut is not cleared; results are appended after whatever the
                            // caller's list already holds.
                            m_tlOut.Add(new CTrimFrag { Start = ms[0], Stop = ms[1] });
                            Module1.Log($"Frames {frag[0]}-{frag[1]} -> {ms[0]}-{ms[1]} ms");
                        }
                        TimerStop();
                        m_bStopped = true;
                        m_WorkMode = MediatorConverterWorkMode.cwmIdle;
                        m_CurTask.Type = TaskType.ttDone;
                        SetProgress(100);
                        // The job stops itself before OnComplete, so the callback sees it idle.
                        OnComplete();
                        break;
                }
            }
            finally
            {
                Monitor.Exit(m_Timer);
            }
        }

        private unsafe void Fail(string strErr)
        {
            strLastErr = strErr;
            // The error is logged before CloseLog, so it is the last entry in the job's log.
            Module1.Log(strErr);
            TimerStop();
            m_bStopped = true;
            m_WorkMode = MediatorConverterWorkMode.cwmIdle;
            StopAll(true);
            m_CurTask.Type = TaskType.ttDone;
            CloseLog();
            // OnError is skipped when no callback was set; the message stays in strLastErr.
            m_pCB?.OnError(strLastErr);
        }

        private static unsafe void CloseLog()
        {
            if (Module1.g_pLogger != null)
            {
                Module1.DeleteLogger(Module1.g_pLogger, 1u);
                Module1.g_pLogger = null;
            }
        }

        private unsafe void xdispose()
        {
            // Cancel runs first so no tick can reach the native lists and buffers freed below.
            Cancel();
            m_Timer.Dispose();
            CloseLog();
            Module1.DestroyFrameInfoList((std.FrameInfoList*)m_pFramesInfo);
            Module1.delete(m_pFramesInfo);
            Module1.DeleteTrimFragmentList(m_pTrimList, 1u);
            Module1.DeleteTrimFragmentListDouble(m_pTrimList_ms, 1u);
            Module1.delete(m_wszInput);
            Module1.delete(m_wszOutName);
            Module1.delete(m_wszOutDirName);
            Module1.CoUninitialize();
        }

        private unsafe void ParseWmvStop()
        {
            Module1.StopFrameParse(m_pWmvFrameCounter, null);
            m_pWmvFrameCounter = null;
        }

        private unsafe void ParseMPEGStop()
        {
            Module1.StopFrameParse(null, m_pFrameConverter);
            m_pFrameConverter = null;
        }
    }
}
