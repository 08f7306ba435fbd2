/*
 * Writes a DV file while a native timestamp graph stamps it with recording times, starting at a
 * given local time and breaking at each listed fragment. ProcessDV builds and starts the graph
 * under m_Timer's lock, and OnTimer then polls the graph's events and status. StopAll releases the
 * graph and deletes the output unless the graph finished. Both failure and completion go through
 * StopAll before the callback.
 */
using System;
using System.Collections;
using System.Threading;

namespace DllWmv2Avi
{
    internal partial class MediatorDvBreaker
    {
        // starttime is a boxed DateTime in local time; tl holds the fragments (CTrimFrag, ms of their source)
        // that the DV file holds back to back.
        public unsafe void ProcessDV(string strInput, string strOutput, ArrayList tl, ValueType starttime)
        {
            Cancel();
            m_strInput = strInput;
            m_strOutName = strOutput;
            DateTime start = (DateTime)starttime;
            // tm_year counts from 1900 and tm_mon from 0; a tm_isdst of -1 lets _mktime64 decide
            // daylight saving time.
            tm t = default;
            t.tm_year = start.Year - 1900;
            t.tm_mon = start.Month - 1;
            t.tm_mday = start.Day;
            t.tm_hour = start.Hour;
            t.tm_min = start.Minute;
            t.tm_sec = start.Second;
            t.tm_isdst = -1;
            // _mktime64 gives seconds, which times 10,000,000 become 100-ns units; a millisecond
            // part of 250 adds 2,500,000.
            long llStart = Module1._mktime64(&t) * 10000000L + start.Millisecond * 10000L;
            // The graph is built under the lock so a tick cannot see it half set up.
            lock (m_Timer)
            {
                // 2104 bytes is the size of TimestampGraph.
                m_pTimestampGraph = Module1.ConstructTimestampGraph((TimestampGraph*)Module1.@new(2104u), llStart);
                foreach (CTrimFrag fr in tl)
                {
                    Module1.AddTimestampFragment(m_pTimestampGraph, fr.Start, fr.Stop);
                }
                strLastErr = null;
                m_CurTask.Type = TaskType.ttSetBreaks;
                m_CurTask.Progress = 0;
                m_CurTask.strFileName = strOutput;
                m_CurTask.dwTimeStart = Module1.GetTickCount();
                bool ok;
                fixed (char* input = strInput, output = strOutput)
                {
                    ok = Module1.StartTimestampGraph(m_pTimestampGraph, input, output);
                }
                // On failure the timer is never started; Fail reads the graph's error text, and
                // StopAll deletes the partial output.
                if (!ok)
                {
                    Fail();
                    return;
                }
                TimerStart();
            }
        }

        // Releases the graph; a file it has not finished is removed.
        private unsafe void StopAll()
        {
            lock (m_Timer)
            {
                TimestampGraph* graph = m_pTimestampGraph;
                if (graph == null)
                {
                    return;
                }
                // The field is cleared before the release, so a second StopAll returns early.
                m_pTimestampGraph = null;
                // Status is read before the reference is released; 1 (running) or a failure counts
                // as unfinished.
                bool unfinished = Module1.GetGraphStatus((DshowGraph*)graph) != 0;
                Module1.ReleaseTimestampRef(graph);
                if (unfinished)
                {
                    System.IO.File.Delete(m_strOutName);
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
                DshowGraph* graph = (DshowGraph*)m_pTimestampGraph;
                // Ticks after StopAll, or outside ttSetBreaks, do nothing.
                if (graph == null || m_CurTask.Type != TaskType.ttSetBreaks)
                {
                    return;
                }
                Module1.HandleGraphEvents(graph);
                SetProgress(Module1.UpdateGraphPosition(graph));
                int status = Module1.GetGraphStatus(graph);
                if (status < 0)
                {
                    Fail();
                }
                else if (status == 0)
                {
                    TimerStop();
                    StopAll();
                    m_CurTask.Type = TaskType.ttDone;
                    SetProgress(100);
                    OnComplete();
                }
            }
            finally
            {
                Monitor.Exit(m_Timer);
            }
        }

        private unsafe void Fail()
        {
            char* text = stackalloc char[1000];
            *text = '\0';
            Module1.GetGraphErrorText((DshowGraph*)m_pTimestampGraph, text);
            // The buffer starts empty, so a graph with no error text reports "Error".
            strLastErr = *text != '\0' ? new string(text) : "Error";
            TimerStop();
            StopAll();
            m_CurTask.Type = TaskType.ttDone;
            m_pCB?.OnError(strLastErr);
        }
    }
}
