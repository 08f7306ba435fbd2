/*
 * Wraps three conversion jobs in public facades: WmvProcessor, DvBreaker and FrameToTimeConverter.
 * Each facade creates one internal mediator in its constructor, forwards work and settings calls
 * to it, and disposes it along with itself. A caller sets a callback and options, starts a job
 * with ProcessWMV or ProcessDV, then polls TaskProgress, TaskName, TaskNum and TaskFileName. Those
 * polling methods all read the mediator's one Task record. Each mediator also owns a
 * System.Timers.Timer whose Elapsed handler calls OnTimer every 200 ms, and calls the caller's
 * ICallback when work completes.
 */
using System;
using System.Collections;
using System.Timers;

namespace DllWmv2Avi
{
/// <summary>
/// Receives job outcomes; the mediators' OnComplete methods call OnComplete on it only when a
/// callback has been set, and do nothing otherwise.
/// </summary>
public interface ICallback
{
	void OnError(string strErr);
	void OnComplete();
}

internal class Fragment
    {
        public long llStart;
        public long llStop;
    }

    /// <summary>
    /// Chooses how the trim times in the caller's ArrayList are read; WmvProcessor starts with
    /// itfMilliseconds and copies its choice into the mediator at the start of every run.
    /// </summary>
    public enum InputTimesFormat
    {
        itfFrames,
        itfMilliseconds,
    }

/// <summary>
/// Mutable status record that a mediator updates and its facade reads while polling; the facades
/// clamp Progress on read, so values outside 0..100 may be stored here.
/// </summary>
internal class Task
    {
        /// <summary>
        /// Zero-based position; WmvProcessor.TaskNum reports it plus one.
        /// </summary>
        public int Num;
        public TaskType Type;
        public int Progress;
        public int ProgressTotal;
        public long AskDuration;
        public long llFactDur;
        public string strFileName;
        public bool bFull;
        public uint dwTimeStart;
        public uint dwTimeWasted;
        public uint dwTimeEstimated;
    }

    /// <summary>
    /// Each facade's TaskName maps only some of these values to text, and any value it does not map
    /// yields an empty string.
    /// </summary>
    public enum TaskType
    {
        ttParseWmv = 10,
        ttNextParseWmv = 9,
        ttSetBreaks = 8,
        ttNothing = 7,
        ttIntermediate = 6,
        ttDone = 5,
        ttTrimAVI = 4,
        ttConvert2 = 3,
        ttConvert1 = 2,
        ttTrimWMV = 1,
        ttNext = 0,
    }

    /// <summary>
    /// Fragment boundaries held as doubles; the copy constructor reads both fields of fr, so
    /// passing null throws NullReferenceException.
    /// </summary>
    public class CTrimFrag
    {
        public double Start;
        public double Stop;

        public CTrimFrag(CTrimFrag fr)
        {
            Start = fr.Start;
            Stop = fr.Stop;
        }

        public CTrimFrag()
        {
            Start = 0d;
            Stop = 0d;
        }
    }

    /// <summary>
    /// Fragment boundaries held as long counts; the default constructor starts both at zero, and
    /// the copy constructor, like CTrimFrag's, needs a non-null source.
    /// </summary>
    public class CTrimFragFrames
    {
        public long Start;
        public long Stop;

        public CTrimFragFrames(CTrimFragFrames fr)
        {
            Start = fr.Start;
            Stop = fr.Stop;
        }

        public CTrimFragFrames()
        {
            Start = 0L;
            Stop = 0L;
        }
    }

    /// <summary>
    /// Facade over MediatorWmv; its time-format setting is stored here and reaches the mediator
    /// only when ProcessWMV or RecompressWMV2DV is called, so changing it affects the next run.
    /// </summary>
    public class WmvProcessor : IDisposable
    {
        // Methods
        public WmvProcessor()
        {
            m_pMediator = new MediatorWmv();
            m_InputTimesFormat = InputTimesFormat.itfMilliseconds;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the managed path releases anything; with disposing false the method does nothing,
        /// as the class declares no finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                IDisposable mediator = m_pMediator;
                if (mediator != null)
                {
                    mediator.Dispose();
                }
            }
        }

        public void SetOutDvType(int DvType)
        {
            // The mediator accepts only 1 or 2 and silently ignores any other value.
            m_pMediator.SetOutDvType(DvType);
        }
        
        public void ProcessWMV(string strInput, string strOutput, ArrayList tl)
        {
            // ProcessWMV and RecompressWMV2DV run the same mediator call and differ only in this
            // flag, false here and true there.
            m_pMediator.SetOnlyFile(false);
            // The format must be pushed before ProcessWMV so the mediator reads the caller's times
            // with the current setting.
            m_pMediator.SetInputTimeFormat(m_InputTimesFormat);
            m_pMediator.ProcessWMV(strInput, strOutput, tl);
        }
        
        public void RecompressWMV2DV(string strInput, string strOutput, ArrayList tl)
        {
            m_pMediator.SetOnlyFile(true);
            m_pMediator.SetInputTimeFormat(m_InputTimesFormat);
            m_pMediator.ProcessWMV(strInput, strOutput, tl);
        }

        public void Skip()
        {
            MediatorWmv mediator = m_pMediator;
            if (mediator != null)
            {
                mediator.Skip();
            }
        }

        public void Cancel()
        {
            MediatorWmv mediator = m_pMediator;
            if (mediator != null)
            {
                mediator.Cancel();
            }
        }

        public int TaskProgress()
        {
            // Clamps the reported value without touching the Task: a stored 130 reads as 100 and
            // -5 reads as 0.
            int progress = m_pMediator.CurTask().Progress;
            if (progress < 0)
            {
                progress = 0;
            }
            else if (progress > 100)
            {
                progress = 100;
            }
            return progress;
        }

        public string TaskName()
        {
            MediatorWmv mediator = m_pMediator;
            // Five values get text here: ttDone, ttTrimWMV, ttNext, ttIntermediate and ttParseWmv.
            // ttNothing and the five unmapped values (ttConvert1, ttConvert2, ttTrimAVI,
            // ttSetBreaks, ttNextParseWmv) all return an empty string.
            if (mediator.CurTask().Type == TaskType.ttDone)
            {
                return "Finished";
            }
            if (mediator.CurTask().Type == TaskType.ttTrimWMV)
            {
                return "Trimming WMV";
            }
            if (mediator.CurTask().Type == TaskType.ttNext)
            {
                return "Preparing for next file";
            }
            if (mediator.CurTask().Type == TaskType.ttIntermediate)
            {
                return "Preparing for next stage";
            }
            if (mediator.CurTask().Type == TaskType.ttNothing)
            {
                return "";
            }
            if (mediator.CurTask().Type == TaskType.ttParseWmv)
            {
                return "Parsing WMV";
            }
            return "";
        }

        public int TaskNum()
        {
            MediatorWmv mediator = m_pMediator;
            // Idle (ttNothing) and finished (ttDone) report 0; otherwise the zero-based Num is
            // shown one-based, so Num 2 reads as 3.
            if (mediator.CurTask().Type != TaskType.ttNothing && mediator.CurTask().Type != TaskType.ttDone)
            {
                return mediator.CurTask().Num + 1;
            }
            return 0;
        }

        public string TaskFileName()
        {
            // Returns the empty string the mediator stores at construction until a file name is
            // set.
            return m_pMediator.CurTask().strFileName;
        }

        public void SetCallback(ICallback pCB)
        {
            m_pMediator.SetCallback(pCB);
        }

        public void SetInputTimeFormat(InputTimesFormat itf)
        {
            m_InputTimesFormat = itf;
        }

        // Fields
        private MediatorWmv m_pMediator;
        private InputTimesFormat m_InputTimesFormat;
    }

    /// <summary>
    /// Facade over MediatorDvBreaker; it has no time-format or DV-type options, and ProcessDV hands
    /// the boxed start time to the mediator unchanged.
    /// </summary>
    public class DvBreaker : IDisposable
    {
        // Methods
        public DvBreaker()
        {
            m_pMediator = new MediatorDvBreaker();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                IDisposable mediator = m_pMediator;
                if (mediator != null)
                {
                    mediator.Dispose();
                }
            }
        }
        
        public void ProcessDV(string strInput, string strOutput, ArrayList tl, ValueType starttime)
        {
            m_pMediator.ProcessDV(strInput, strOutput, tl, starttime);
        }

        public void Cancel()
        {
            MediatorDvBreaker mediator = m_pMediator;
            if (mediator != null)
            {
                mediator.Cancel();
            }
        }

        public int TaskProgress()
        {
            int progress = m_pMediator.CurTask().Progress;
            if (progress < 0)
            {
                progress = 0;
            }
            else if (progress > 100)
            {
                progress = 100;
            }
            return progress;
        }

        public string TaskName()
        {
            MediatorDvBreaker mediator = m_pMediator;
            // Only ttSetBreaks and ttDone have text here; every other type, ttNothing included,
            // gives an empty string.
            if (mediator.CurTask().Type == TaskType.ttSetBreaks)
            {
                return "Setting breaks into DV AVI";
            }
            if (mediator.CurTask().Type == TaskType.ttDone)
            {
                return "Finished";
            }
            if (mediator.CurTask().Type == TaskType.ttNothing)
            {
                return "";
            }
            return "";
        }

        public string TaskFileName()
        {
            return m_pMediator.CurTask().strFileName;
        }

        public void SetCallback(ICallback pCB)
        {
            m_pMediator.SetCallback(pCB);
        }

        // Fields
        private MediatorDvBreaker m_pMediator;
    }

    /// <summary>
    /// Facade over MediatorConverter; ProcessWMV takes separate input and output lists, tlIn and
    /// tlOut, and passes both to the mediator as given.
    /// </summary>
    public class FrameToTimeConverter : IDisposable
    {
        // Methods
        public FrameToTimeConverter()
        {
            m_pMediator = new MediatorConverter();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                IDisposable mediator = m_pMediator;
                if (mediator != null)
                {
                    mediator.Dispose();
                }
            }
        }

        public void ProcessWMV(string strInput, string strOutput, ArrayList tlIn, ArrayList tlOut)
        {
            m_pMediator.ProcessWMV(strInput, strOutput, tlIn, tlOut);
        }

        public void Cancel()
        {
            m_pMediator.Cancel();
        }

        public int TaskProgress()
        {
            int progress = m_pMediator.CurTask().Progress;
            if (progress < 0)
            {
                progress = 0;
            }
            else if (progress > 100)
            {
                progress = 100;
            }
            return progress;
        }

        public string TaskName()
        {
            MediatorConverter mediator = m_pMediator;
            // Maps ttDone, ttNextParseWmv, ttIntermediate and ttParseWmv to text; trimming and
            // conversion types fall through to an empty string.
            if (mediator.CurTask().Type == TaskType.ttDone)
            {
                return "Finished";
            }
            if (mediator.CurTask().Type == TaskType.ttNextParseWmv)
            {
                return "Preparing for parsing WMV";
            }
            if (mediator.CurTask().Type == TaskType.ttIntermediate)
            {
                return "Preparing for next stage";
            }
            if (mediator.CurTask().Type == TaskType.ttNothing)
            {
                return "";
            }
            if (mediator.CurTask().Type == TaskType.ttParseWmv)
            {
                return "Parsing WMV";
            }
            return "";
        }

        public string TaskFileName()
        {
            return m_pMediator.CurTask().strFileName;
        }

        public void SetCallback(ICallback pCB)
        {
            m_pMediator.SetCallback(pCB);
        }

        // Fields
        private MediatorConverter m_pMediator;
    }

    internal partial class MediatorWmv : IDisposable
    {
        // Methods
        public unsafe MediatorWmv()
        {
            // Each mediator initialises COM for itself in its constructor, before any other setup.
            Module1.CoInitialize(null);
            m_CurTask = new Task();
            m_CurTask.Num = 0;
            m_CurTask.Progress = 0;
            // Starting at ttNothing makes the facades report an empty name and TaskNum 0 until
            // work begins.
            m_CurTask.Type = TaskType.ttNothing;
            m_CurTask.ProgressTotal = 0;
            m_CurTask.strFileName = "";
            m_CurTask.AskDuration = 0L;
            m_CurTask.llFactDur = 0L;
            m_CurTask.dwTimeStart = 0u;
            m_CurTask.dwTimeWasted = 0u;
            m_CurTask.dwTimeEstimated = 0u;
            // Default output DV type; SetOutDvType can replace it only with 1 or 2.
            m_DvType = 1;
            // A new System.Timers.Timer starts disabled, so OnTimedEvent fires every 200 ms only
            // after TimerStart enables it. With no synchronizing object, Elapsed runs on a
            // thread-pool thread, concurrently with calls from the caller.
            m_Timer = new Timer();
            m_Timer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            m_Timer.Interval = 200d;
            m_bTrimmerWmvCreated = false;
            m_pTrimmerWMV = null;
            m_bTrimmerMpegCreated = false;
            m_pTrimmerMPEG2 = null;
            m_pFrameConverter = null;
            m_bStopped = true;
            // False makes StopAll call ParseWmvStop rather than ParseMPEGStop.
            m_bStreamType = false;
            m_InputTimesFormat = InputTimesFormat.itfMilliseconds;
            // Six raw buffers used as wide-character strings; each 522-byte block holds 261
            // two-byte chars.
            m_wszInput = (char*)Module1.AllocateRawMemory(522u);
            m_wszTempWMV = (char*)Module1.AllocateRawMemory(522u);
            m_wszTempAVI = (char*)Module1.AllocateRawMemory(522u);
            m_wszOutName = (char*)Module1.AllocateRawMemory(522u);
            m_wszOnlyOutName = (char*)Module1.AllocateRawMemory(522u);
            m_wszOutDirName = (char*)Module1.AllocateRawMemory(522u);

            // The 32-byte block is constructed in place. If construction throws, the block is
            // deleted before the exception is rethrown. A null allocation leaves m_pFramesInfo
            // null.
            FramesInfo* framesInfo = (FramesInfo*)Module1.@new(32u);
            try
            {
                m_pFramesInfo = framesInfo != null ? Module1.ConstructFramesInfo(framesInfo) : null;
            }
            catch
            {
                Module1.delete(framesInfo);
                throw;
            }

            // Of the 16-byte list header, the second, third and fourth 32-bit words are set to
            // zero and the first is left as allocated; a null allocation is stored as null.
            std.TrimFragmentList* trimList = (std.TrimFragmentList*)Module1.@new(16u);
            if (trimList != null)
            {
                int* words = (int*)trimList;
                words[1] = 0;
                words[2] = 0;
                words[3] = 0;
            }
            m_pTrimList = trimList;

            // Same 16-byte header setup as above, applied to the double-valued fragment list.
            std.TrimFragmentListDouble* trimListDbl = (std.TrimFragmentListDouble*)Module1.@new(16u);
            if (trimListDbl != null)
            {
                int* words = (int*)trimListDbl;
                words[1] = 0;
                words[2] = 0;
                words[3] = 0;
            }
            m_pTrimListDbl = trimListDbl;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                xdispose();
            }
        }
        
        /// <summary>
        /// Stops the parser that m_bStreamType selects (MPEG when true, WMV when false), then
        /// always stops trimming, passing bCancel through.
        /// </summary>
        private void StopAll(bool bCancel)
        {
            if (m_bStreamType)
            {
                ParseMPEGStop();
            }
            else
            {
                ParseWmvStop();
            }
            TrimWMVStop(bCancel);
        }

        /// <summary>
        /// Gives the same text whatever went wrong.
        /// </summary>
        private string TrimWMVError()
        {
            return "Error";
        }

        /// <summary>
        /// Set to true by RecompressWMV2DV and to false by ProcessWMV just before each run.
        /// </summary>
        public void SetOnlyFile(bool bOnlyFile)
        {
            m_bOnlyFile = bOnlyFile;
        }

        public void SetInputTimeFormat(InputTimesFormat itf)
        {
            m_InputTimesFormat = itf;
        }

        /// <summary>
        /// Any other value keeps the current type: SetOutDvType(3) after construction leaves it at
        /// 1.
        /// </summary>
        public void SetOutDvType(int DvType)
        {
            if (DvType == 1 || DvType == 2)
            {
                m_DvType = DvType;
            }
        }

        /// <summary>
        /// Task is a class, so callers get the same live instance that the mediator keeps updating,
        /// not a snapshot.
        /// </summary>
        public Task CurTask()
        {
            return m_CurTask;
        }

        private void SetProgress(int progress)
        {
            m_CurTask.Progress = progress;
        }

        private void TimerStop()
        {
            // Copies the field to a local before the null test and uses that copy for the call.
            Timer timer = m_Timer;
            if (timer != null)
            {
                timer.Enabled = false;
            }
        }

        private void TimerStart()
        {
            Timer timer = m_Timer;
            if (timer != null)
            {
                timer.Enabled = true;
            }
        }

        public void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            OnTimer();
        }

        /// <summary>
        /// Does nothing when no callback has been registered through SetCallback.
        /// </summary>
        private void OnComplete()
        {
            ICallback callback = m_pCB;
            if (callback != null)
            {
                callback.OnComplete();
            }
        }

        public void SetCallback(ICallback pCB)
        {
            m_pCB = pCB;
        }

        // Fields
        private MediatorWmv_newWorkMode m_WorkMode;
        /// <summary>
        /// Frame-based and double-based trim lists, both allocated with zeroed headers in the
        /// constructor.
        /// </summary>
        private unsafe std.TrimFragmentList* m_pTrimList;
        private unsafe std.TrimFragmentListDouble* m_pTrimListDbl;
        private  ICallback m_pCB;
        private unsafe FramesInfo* m_pFramesInfo;
        private unsafe TrimmerWMV* m_pTrimmerWMV;
        private unsafe WmvFrameCounterWrapper* m_pWmvFrameCounter;
        private int m_TaskCount;
        private int m_DvType;
        private bool m_bOnlyFile;
        private Task m_CurTask;
        private bool m_bStreamType;
        private bool m_bTrimmerMpegCreated;
        private unsafe TrimmerMPEG* m_pTrimmerMPEG2;
        private unsafe CCustomMPEGraph* m_pFrameConverter;
        private string m_strInput;
        private string m_strTempWMV;
        private string m_strTempAVI;
        private string m_strOutName;
        private string m_strOnlyOutName;
        private string m_strOutDirName;
        private unsafe char* m_wszInput;
        private unsafe char* m_wszTempWMV;
        private unsafe char* m_wszTempAVI;
        private unsafe char* m_wszOutName;
        private unsafe char* m_wszOnlyOutName;
        private unsafe char* m_wszOutDirName;
        private Timer m_Timer;
        private bool m_bTrimmerWmvCreated;
        private bool m_bStopped;
        private InputTimesFormat m_InputTimesFormat;
        private double m_dblLen_ms;
        public string strLastErr;
    }
    
    internal partial class MediatorDvBreaker : IDisposable
    {
        // Methods
        public unsafe MediatorDvBreaker()
        {
            // Unlike the other two mediators, this constructor leaves the three dwTime fields at
            // their default of zero.
            Module1.CoInitialize(null);
            m_CurTask = new Task();
            m_CurTask.Num = 0;
            m_CurTask.Progress = 0;
            m_CurTask.Type = TaskType.ttNothing;
            m_CurTask.ProgressTotal = 0;
            m_CurTask.strFileName = "";
            m_CurTask.AskDuration = 0L;
            m_CurTask.llFactDur = 0L;
            m_Timer = new Timer();
            m_Timer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            m_Timer.Interval = 200d;
        }

        /// <summary>
        /// Stops work first, then disposes the timer so it raises no more Elapsed events. It
        /// disposes the Task only if it implements IDisposable, and finally calls CoUninitialize to
        /// balance the constructor's CoInitialize.
        /// </summary>
        private void xdispose()
        {
            StopAll();
            IDisposable timer = m_Timer;
            if (timer != null)
            {
                timer.Dispose();
            }
            IDisposable task = m_CurTask as IDisposable;
            if (task != null)
            {
                task.Dispose();
            }
            Module1.CoUninitialize();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                xdispose();
            }
        }

        /// <summary>
        /// Forces ttDone after stopping, so TaskName reads Finished on the next poll.
        /// </summary>
        public void Cancel()
        {
            StopAll();
            m_CurTask.Type = TaskType.ttDone;
        }

        public Task CurTask()
        {
            return m_CurTask;
        }

        private void SetProgress(int progress)
        {
            m_CurTask.Progress = progress;
        }

        private void TimerStop()
        {
            m_Timer.Enabled = false;
        }

        private void TimerStart()
        {
            m_Timer.Enabled = true;
        }

        public void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            OnTimer();
        }

        private void OnComplete()
        {
            ICallback callback = m_pCB;
            if (callback != null)
            {
                callback.OnComplete();
            }
        }

        public void SetCallback(ICallback pCB)
        {
            m_pCB = pCB;
        }

        // Fields
        private  ICallback m_pCB;
        private unsafe TimestampGraph* m_pTimestampGraph;
        private Task m_CurTask;
        private string m_strInput;
        private string m_strOutName;
        private Timer m_Timer;
        public string strLastErr;
    }
    
    internal partial class MediatorConverter : IDisposable
    {
        // Methods
        public unsafe MediatorConverter()
        {
            // Sets up like MediatorWmv but with only three string buffers: input, output name and
            // output directory.
            Module1.CoInitialize(null);
            m_CurTask = new Task();
            m_CurTask.Num = 0;
            m_CurTask.Progress = 0;
            m_CurTask.Type = TaskType.ttNothing;
            m_CurTask.ProgressTotal = 0;
            m_CurTask.strFileName = "";
            m_CurTask.AskDuration = 0L;
            m_CurTask.llFactDur = 0L;
            m_CurTask.dwTimeStart = 0u;
            m_CurTask.dwTimeWasted = 0u;
            m_CurTask.dwTimeEstimated = 0u;
            m_Timer = new Timer();
            m_Timer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            m_Timer.Interval = 200d;
            m_bStopped = true;
            m_pFrameConverter = null;
            m_bStreamType = false;
            m_wszInput = (char*)Module1.AllocateRawMemory(522u);
            m_wszOutName = (char*)Module1.AllocateRawMemory(522u);
            m_wszOutDirName = (char*)Module1.AllocateRawMemory(522u);

            FramesInfo* framesInfo = (FramesInfo*)Module1.@new(32u);
            try
            {
                m_pFramesInfo = framesInfo != null ? Module1.ConstructFramesInfo(framesInfo) : null;
            }
            catch
            {
                Module1.delete(framesInfo);
                throw;
            }

            // Frame-based list header; the second to fourth 32-bit words are zeroed, and a null
            // allocation is stored as null.
            std.TrimFragmentList* trimList = (std.TrimFragmentList*)Module1.@new(16u);
            if (trimList != null)
            {
                int* words = (int*)trimList;
                words[1] = 0;
                words[2] = 0;
                words[3] = 0;
            }
            m_pTrimList = trimList;

            // Millisecond list with the same header setup; it is stored in m_pTrimList_ms
            // alongside the frame-based list.
            std.TrimFragmentListDouble* trimListMs = (std.TrimFragmentListDouble*)Module1.@new(16u);
            if (trimListMs != null)
            {
                int* words = (int*)trimListMs;
                words[1] = 0;
                words[2] = 0;
                words[3] = 0;
            }
            m_pTrimList_ms = trimListMs;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                xdispose();
            }
        }

        /// <summary>
        /// Stops only the parser chosen by m_bStreamType; unlike MediatorWmv, nothing is trimmed
        /// afterwards.
        /// </summary>
        private void StopAll(bool bCancel)
        {
            if (m_bStreamType)
            {
                ParseMPEGStop();
            }
            else
            {
                ParseWmvStop();
            }
        }

        private void SetProgress(int progress)
        {
            m_CurTask.Progress = progress;
        }

        private void TimerStop()
        {
            Timer timer = m_Timer;
            if (timer != null)
            {
                timer.Enabled = false;
            }
        }

        private void TimerStart()
        {
            Timer timer = m_Timer;
            if (timer != null)
            {
                timer.Enabled = true;
            }
        }

        /// <summary>
        /// Before notifying, it closes and frees the global logger if one exists. The first 32-bit
        /// word of the logger object goes to fclose as its file, the object is deleted, and
        /// g_pLogger is cleared so a later OnComplete skips this step.
        /// </summary>
        private unsafe void OnComplete()
        {
            if (Module1.g_pLogger != null)
            {
                MyLogger* logger = Module1.g_pLogger;
                Module1.fclose((_iobuf*)*(int*)logger);
                Module1.delete(logger);
                Module1.g_pLogger = null;
            }
            ICallback callback = m_pCB;
            if (callback != null)
            {
                callback.OnComplete();
            }
        }

        public Task CurTask()
        {
            return m_CurTask;
        }

        public void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            OnTimer();
        }

        public void SetCallback(ICallback pCB)
        {
            m_pCB = pCB;
        }

        // Fields
        private MediatorConverterWorkMode m_WorkMode;
        private unsafe std.TrimFragmentList* m_pTrimList;
        private unsafe std.TrimFragmentListDouble* m_pTrimList_ms;
        private  ICallback m_pCB;
        private unsafe FramesInfo* m_pFramesInfo;
        private unsafe WmvFrameCounterWrapper* m_pWmvFrameCounter;
        private unsafe CCustomMPEGraph* m_pFrameConverter;
        private int m_TaskCount;
        private Task m_CurTask;
        private bool m_bStreamType;
        private string m_strInput;
        private string m_strOutName;
        private string m_strOutDirName;
        private unsafe char* m_wszInput;
        private unsafe char* m_wszOutName;
        private unsafe char* m_wszOutDirName;
        private Timer m_Timer;
        private bool m_bStopped;
        private double m_dblLen_ms;
        private ArrayList m_tlOut;
        public string strLastErr;
    }
}
