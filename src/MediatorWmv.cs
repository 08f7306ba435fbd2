/*
 * Cuts fragments of a WMV or MPEG input into DV AVI output, either one file per fragment or all
 * fragments in one file. Millisecond fragments go straight to the ms list. Frame fragments go to
 * the frame list and are mapped to milliseconds after a parse pass. OnTimer then moves through
 * ttParseWmv, ttIntermediate, ttTrimWMV and ttNext, one file at a time, until NextFile sets ttDone
 * and calls OnComplete. Skip, Cancel, Fail and the ticks all take m_Timer, and each output file
 * gets its own trimmer graph, WMV or MPEG.
 */
using System;
using System.Collections;
using System.Threading;

namespace DllWmv2Avi
{
    internal enum MediatorWmv_newWorkMode
    {
        wmIdle,
        wmWorking
    }

    internal partial class MediatorWmv
    {
        // The stop of a fragment that runs to the end of the input, in ms.
        private const double WholeFile = 1e12;

        public unsafe void ProcessWMV(string strInput, string strOutput, ArrayList tl)
        {
            Cancel();
            m_strInput = strInput;
            m_strOutName = strOutput;
            char* drive = stackalloc char[261];
            char* dir = stackalloc char[261];
            char* ext = stackalloc char[261];
            fixed (char* input = strInput, output = strOutput)
            {
                Module1.lstrcpynW(m_wszInput, input, 261);
                Module1.lstrcpynW(m_wszOutName, output, 261);
            }
            // For "D:\clips\out.avi", the name part "out" goes to m_wszOnlyOutName, and the drive
            // plus directory, "D:\clips\", are rebuilt into m_wszOutDirName.
            Module1._wsplitpath_s(m_wszOutName, drive, 261u, dir, 261u, m_wszOnlyOutName, 261u, ext, 261u);
            Module1._wmakepath_s(m_wszOutDirName, 261u, drive, dir, null, null);
            m_strOnlyOutName = new string(m_wszOnlyOutName);
            m_strOutDirName = new string(m_wszOutDirName);
            m_bStreamType = Module1.IsMpegFileName(strInput);
            Module1.ClearTrimFragmentList(m_pTrimList);
            Module1.ClearTrimFragmentMsList(m_pTrimListDbl);
            foreach (object fr in tl)
            {
                // m_InputTimesFormat decides the cast, so a list whose items do not match the
                // format throws.
                if (m_InputTimesFormat == InputTimesFormat.itfFrames)
                {
                    long* frag = (long*)Module1.VectorPushBack(m_pTrimList, 16u);
                    frag[0] = ((CTrimFragFrames)fr).Start;
                    frag[1] = ((CTrimFragFrames)fr).Stop;
                }
                else
                {
                    double* ms = (double*)Module1.VectorPushBack(m_pTrimListDbl, 16u);
                    ms[0] = ((CTrimFrag)fr).Start;
                    ms[1] = ((CTrimFrag)fr).Stop;
                }
            }
            // An empty list becomes one fragment from 0 to WholeFile in the ms list, which needs
            // no parse even in frames format.
            if (tl.Count == 0)
            {
                double* ms = (double*)Module1.VectorPushBack(m_pTrimListDbl, 16u);
                ms[0] = 0.0;
                // 1e12 ms times 10,000 is 1e16 100-ns units, well inside long's range when the
                // trimmers convert it.
                ms[1] = WholeFile;
            }
            strLastErr = null;
            // Parsing is needed only when there are frame fragments; with ms fragments, or none,
            // the first tick goes straight to ttIntermediate.
            m_CurTask.Type = Module1.GetVectorCount(m_pTrimList) != 0u ? TaskType.ttParseWmv : TaskType.ttIntermediate;
            m_CurTask.Num = 0;
            m_CurTask.Progress = 0;
            m_CurTask.strFileName = strInput;
            m_CurTask.dwTimeStart = Module1.GetTickCount();
            m_bStopped = false;
            m_WorkMode = MediatorWmv_newWorkMode.wmWorking;
            TimerStart();
        }

        public void Skip()
        {
            lock (m_Timer)
            {
                // Skip acts only while a file is being written; the unfinished file is deleted and
                // the next one, if any, is queued.
                if (!m_bStopped && m_CurTask.Type == TaskType.ttTrimWMV)
                {
                    TrimWMVStop(true);
                    NextFile();
                }
            }
        }

        public void Cancel()
        {
            // The timer is stopped before taking the lock, which waits for any running tick to
            // finish.
            TimerStop();
            lock (m_Timer)
            {
                m_bStopped = true;
                m_WorkMode = MediatorWmv_newWorkMode.wmIdle;
                StopAll(true);
                if (m_CurTask.Type != TaskType.ttNothing)
                {
                    m_CurTask.Type = TaskType.ttDone;
                }
            }
        }

        private unsafe void OnTimer()
        {
            if (!Monitor.TryEnter(m_Timer))
            {
                return;
            }
            try
            {
                if (m_bStopped)
                {
                    return;
                }
                int hr;
                switch (m_CurTask.Type)
                {
                    case TaskType.ttParseWmv:
                        // Both parser pointers null means no parser runs yet, so this tick starts
                        // one; ParseWmvStop and ParseMPEGStop clear them again.
                        if (m_pWmvFrameCounter == null && m_pFrameConverter == null)
                        {
                            if (m_bStreamType)
                            {
                                m_pFrameConverter = Module1.StartMpegParse(m_wszInput, m_pFramesInfo, &hr);
                            }
                            else
                            {
                                m_pWmvFrameCounter = Module1.StartWmvParse(m_wszInput, &hr);
                            }
                        }
                        else
                        {
                            int progress;
                            hr = Module1.CheckFrameParse(m_pFramesInfo, m_pWmvFrameCounter, m_pFrameConverter, &progress);
                            SetProgress(progress);
                            // Zero means parsing finished; FramesToMs then fills the ms list from
                            // the frame list, entry by entry.
                            if (hr == 0)
                            {
                                Module1.FramesToMs(m_pFramesInfo, m_pTrimList, m_pTrimListDbl);
                                m_dblLen_ms = Module1.FrameToMs(m_pFramesInfo, long.MaxValue);
                                StopAll(false);
                                m_CurTask.Type = TaskType.ttIntermediate;
                            }
                        }
                        // A negative hr, whether from starting or from polling the parser, ends
                        // the job.
                        if (hr < 0)
                        {
                            Fail($"Cannot read {m_strInput} (0x{hr:X8})");
                        }
                        break;
                    case TaskType.ttIntermediate:
                        // One file for all fragments, or one per fragment: with 3 fragments and
                        // m_bOnlyFile false, files _1 to _3 are written.
                        m_TaskCount = m_bOnlyFile ? 1 : (int)Module1.TrimFragmentMsListSize(m_pTrimListDbl);
                        m_CurTask.Num = 0;
                        StartTrim();
                        break;
                    case TaskType.ttNext:
                        StartTrim();
                        break;
                    case TaskType.ttTrimWMV:
                        // The WMV flag picks the graph in use; otherwise the MPEG trimmer is
                        // polled.
                        DshowGraph* graph = m_bTrimmerWmvCreated ? (DshowGraph*)m_pTrimmerWMV : (DshowGraph*)m_pTrimmerMPEG2;
                        SetProgress(Module1.UpdateGraphPosition(graph));
                        hr = Module1.GetGraphStatus(graph);
                        if (hr < 0)
                        {
                            FailGraph(graph);
                        }
                        else if (hr == 0)
                        {
                            // A zero status means the file is complete, so the graph is released
                            // without deleting it.
                            TrimWMVStop(false);
                            NextFile();
                        }
                        break;
                }
            }
            finally
            {
                Monitor.Exit(m_Timer);
            }
        }

        // Starts writing file Num: fragment Num + 1 into out_<Num + 1>, or every fragment into the output.
        private unsafe void StartTrim()
        {
            uint count = Module1.TrimFragmentMsListSize(m_pTrimListDbl);
            // In one-file mode the output name is used as it is.
            string file = m_strOutName;
            if (!m_bOnlyFile)
            {
                char* drive = stackalloc char[261];
                char* dir = stackalloc char[261];
                char* ext = stackalloc char[261];
                // For Num 0 and output "D:\clips\out.avi", this builds "D:\clips\out_1.avi".
                Module1._wsplitpath_s(m_wszOutName, drive, 261u, dir, 261u, null, 0u, ext, 261u);
                fixed (char* name = m_strOnlyOutName + "_" + (m_CurTask.Num + 1))
                {
                    Module1._wmakepath_s(m_wszTempAVI, 261u, drive, dir, name, ext);
                }
                file = new string(m_wszTempAVI);
            }
            // m_strTempAVI is the path TrimWMVStop deletes when a file is cancelled.
            m_strTempAVI = file;
            m_CurTask.strFileName = file;
            m_CurTask.Type = TaskType.ttTrimWMV;
            m_CurTask.Progress = 0;
            m_CurTask.dwTimeStart = Module1.GetTickCount();
            bool ok;
            fixed (char* output = file)
            {
                // The MPEG trimmer takes one range, so it is used only per fragment or when a
                // single fragment goes into the one file; all other cases use the timeline
                // trimmer, even for MPEG input.
                if (m_bStreamType && (!m_bOnlyFile || count == 1u))
                {
                    double* ms = (double*)Module1.TrimFragmentMsAt(m_pTrimListDbl, m_bOnlyFile ? 0u : (uint)m_CurTask.Num);
                    // 2080 bytes is the size of both TrimmerMPEG and TrimmerWMV.
                    m_pTrimmerMPEG2 = Module1.ConstructTrimmerMpeg((TrimmerMPEG*)Module1.@new(2080u));
                    // The flag is set before the start, so TrimWMVStop frees the trimmer even when
                    // the start fails.
                    m_bTrimmerMpegCreated = true;
                    ok = Module1.StartTrimmerMpeg(m_pTrimmerMPEG2, m_wszInput, ms[0], ms[1], m_DvType, output);
                }
                else
                {
                    m_pTrimmerWMV = Module1.ConstructTrimmerWmv((TrimmerWMV*)Module1.@new(2080u));
                    m_bTrimmerWmvCreated = true;
                    // In one-file mode every fragment from index 0 goes into one timeline;
                    // otherwise only fragment Num does.
                    ok = Module1.StartTrimmerWmv(m_pTrimmerWMV, m_wszInput, m_pTrimListDbl, m_bOnlyFile ? 0u : (uint)m_CurTask.Num, m_bOnlyFile ? count : 1u, m_DvType, output);
                }
            }
            if (!ok)
            {
                FailGraph(m_bTrimmerWmvCreated ? (DshowGraph*)m_pTrimmerWMV : (DshowGraph*)m_pTrimmerMPEG2);
            }
        }

        private void NextFile()
        {
            m_CurTask.Num++;
            m_CurTask.Progress = 0;
            if (m_CurTask.Num < m_TaskCount)
            {
                // ttNext makes the next tick call StartTrim; Skip reaches the next file by this
                // path as well.
                m_CurTask.Type = TaskType.ttNext;
                return;
            }
            // After the last file the job stops itself before OnComplete.
            TimerStop();
            m_bStopped = true;
            m_WorkMode = MediatorWmv_newWorkMode.wmIdle;
            m_CurTask.Type = TaskType.ttDone;
            OnComplete();
        }

        private unsafe void FailGraph(DshowGraph* graph)
        {
            char* text = stackalloc char[1000];
            *text = '\0';
            Module1.GetGraphErrorText(graph, text);
            // The graph's text is read before Fail, whose StopAll may release the graph; an empty
            // text falls back to TrimWMVError.
            Fail(*text != '\0' ? new string(text) : TrimWMVError());
        }

        private void Fail(string strErr)
        {
            strLastErr = strErr;
            TimerStop();
            m_bStopped = true;
            m_WorkMode = MediatorWmv_newWorkMode.wmIdle;
            StopAll(true);
            m_CurTask.Type = TaskType.ttDone;
            // OnError is skipped when no callback is set; strLastErr keeps the message.
            m_pCB?.OnError(strLastErr);
        }

        private unsafe void xdispose()
        {
            // Cancel runs first so no tick uses the buffers and lists freed below.
            Cancel();
            m_Timer.Dispose();
            Module1.DestroyFrameInfoList((std.FrameInfoList*)m_pFramesInfo);
            Module1.delete(m_pFramesInfo);
            Module1.DeleteTrimFragmentList(m_pTrimList, 1u);
            Module1.DeleteTrimFragmentListDouble(m_pTrimListDbl, 1u);
            Module1.delete(m_wszInput);
            Module1.delete(m_wszTempWMV);
            Module1.delete(m_wszTempAVI);
            Module1.delete(m_wszOutName);
            Module1.delete(m_wszOnlyOutName);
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

        // Stops the file being written; bCancel removes it, unfinished.
        private unsafe void TrimWMVStop(bool bCancel)
        {
            // WMV is checked first; StartTrim creates only one of the two trimmers for each file.
            if (m_bTrimmerWmvCreated)
            {
                Module1.DestructTrimmerWmv(m_pTrimmerWMV);
                Module1.delete(m_pTrimmerWMV);
                m_pTrimmerWMV = null;
                m_bTrimmerWmvCreated = false;
            }
            else if (m_bTrimmerMpegCreated)
            {
                Module1.DestructTrimmerMpeg(m_pTrimmerMPEG2);
                Module1.delete(m_pTrimmerMPEG2);
                m_pTrimmerMPEG2 = null;
                m_bTrimmerMpegCreated = false;
            }
            else
            {
                // With no trimmer created, nothing is deleted, even when bCancel is set.
                return;
            }
            if (bCancel)
            {
                // File.Delete does not throw when the file does not exist.
                System.IO.File.Delete(m_strTempAVI);
            }
        }
    }
}
