// Stand-in for the Windows Media Format SDK's reader (wmvcore.dll: WMCreateReader with IWMReader,
// IWMReaderAdvanced, IWMProfile, IWMHeaderInfo). It reads the file with ffprobe and, on a thread of its
// own, reports WMT_OPENED/WMT_STARTED/WMT_EOF to IWMReaderCallback::OnStatus and hands the compressed
// samples in time order to IWMReaderCallbackAdvanced::OnStreamSample (streams set to receive stream
// samples) or IWMReaderCallback::OnSample (the others), up to the time given to DeliverTime when the
// clock is the user's, calling OnTime after each DeliverTime.
using System;
using System.Collections.Generic;
using System.Threading;

internal unsafe class WMReader : ComObject
{
    private const int WMT_ERROR = 0, WMT_OPENED = 1, WMT_EOF = 4, WMT_STARTED = 11, WMT_STOPPED = 12, WMT_CLOSED = 13;
    private Ffmpeg.Media m_media;
    private List<Ffmpeg.Packet> m_packets;
    private void* m_callback;
    private void* m_advanced;
    private void* m_context;
    private bool m_userClock;
    private readonly HashSet<int> m_streamSamples = new HashSet<int>();
    private long m_deliverUntil;
    private readonly object m_lock = new object();
    private Thread m_thread;
    private bool m_stop;

    protected override bool Has(_GUID* riid) => Is(riid, Module1.IID_IWMReader) || Is(riid, Module1.IID_IWMReaderAdvanced)
        || Is(riid, Module1.IID_IWMProfile) || Is(riid, Module1.IID_IWMHeaderInfo);

    private void OnStatus(int status, int hr) =>
        ((delegate*<void*, int, int, int, byte*, void*, int>)Slot(m_callback, 3))(m_callback, status, hr, 0, null, m_context);

    public int Open(char* pwszURL, IWMReaderCallback* pCallback, void* pvContext)
    {
        string file = new string(pwszURL);
        m_callback = pCallback;
        m_context = pvContext;
        int adv = 0;
        _GUID iid = Module1.IID_IWMReaderCallbackAdvanced;
        if (((delegate*<void*, _GUID*, void**, int>)Slot(pCallback, 0))(pCallback, &iid, (void**)&adv) >= 0)
        {
            m_advanced = (void*)adv;
        }
        Run(() =>
        {
            m_media = Ffmpeg.Probe(file);
            if (m_media != null)
            {
                m_packets = Ffmpeg.Packets(file, m_media.Start);
                m_packets.Sort((a, b) => a.Time.CompareTo(b.Time));
            }
            // NS_E_FILE_NOT_FOUND, NS_E_INVALID_DATA
            OnStatus(WMT_OPENED, m_media == null ? (System.IO.File.Exists(file) ? unchecked((int)0xC00D002F) : unchecked((int)0xC00D001A)) : 0);
        });
        return 0;
    }

    private void Run(Action work)
    {
        Join();
        m_stop = false;
        m_thread = new Thread(() => work()) { IsBackground = true };
        m_thread.Start();
    }

    private void Join()
    {
        lock (m_lock)
        {
            m_stop = true;
            Monitor.PulseAll(m_lock);
        }
        if (m_thread != null && m_thread != Thread.CurrentThread)
        {
            m_thread.Join();
        }
    }

    public int Start(ulong cnsStart, ulong cnsDuration, float fRate, void* pvContext)
    {
        if (m_media == null)
        {
            return unchecked((int)0xC00D0053); // NS_E_INVALID_REQUEST
        }
        m_context = pvContext;
        m_deliverUntil = m_userClock ? -1 : long.MaxValue;
        // fRate is ignored: samples go out as soon as the clock allows, whatever the rate, unlike
        // the SDK reader, which paces delivery to the requested rate.
        Run(() => Deliver((long)cnsStart, cnsDuration == 0 ? long.MaxValue : (long)(cnsStart + cnsDuration)));
        return 0;
    }

    private void Deliver(long start, long end)
    {
        OnStatus(WMT_STARTED, 0);
        int next = m_packets.FindIndex(p => p.Time >= start);
        next = next < 0 ? m_packets.Count : next;
        while (true)
        {
            long until;
            lock (m_lock)
            {
                while (!m_stop && m_deliverUntil < 0)
                {
                    Monitor.Wait(m_lock);
                }
                if (m_stop)
                {
                    return;
                }
                until = m_deliverUntil;
            }
            for (; next < m_packets.Count && m_packets[next].Time <= until && m_packets[next].Time < end && !m_stop; next++)
            {
                Ffmpeg.Packet p = m_packets[next];
                ushort number = (ushort)(p.Stream + 1);
                // Both callbacks get a null INSSBuffer, so no sample bytes reach the caller,
                // unlike the SDK, which passes a buffer holding each sample; only the stream
                // number or index, time, duration and key-frame flag carry values.
                if (m_streamSamples.Contains(number) && m_advanced != null)
                {
                    ((delegate*<void*, ushort, ulong, ulong, uint, INSSBuffer*, void*, int>)Slot(m_advanced, 3))(m_advanced, number, (ulong)p.Time, (ulong)p.Duration, p.Key ? 1u : 0u, null, m_context);
                }
                else
                {
                    ((delegate*<void*, uint, ulong, ulong, uint, INSSBuffer*, void*, int>)Slot(m_callback, 4))(m_callback, (uint)p.Stream, (ulong)p.Time, (ulong)p.Duration, p.Key ? 1u : 0u, null, m_context);
                }
            }
            if (m_stop)
            {
                return;
            }
            if (next >= m_packets.Count || m_packets[next].Time >= end)
            {
                OnStatus(WMT_EOF, 0);
                return;
            }
            lock (m_lock)
            {
                if (m_deliverUntil == until)
                {
                    m_deliverUntil = -1;
                }
            }
            if (m_advanced != null && until != long.MaxValue)
            {
                ((delegate*<void*, ulong, void*, int>)Slot(m_advanced, 4))(m_advanced, (ulong)until, m_context);
            }
        }
    }

    public int Stop()
    {
        Join();
        OnStatus(WMT_STOPPED, 0);
        return 0;
    }

    public int Close()
    {
        Join();
        m_media = null;
        OnStatus(WMT_CLOSED, 0);
        return 0;
    }

    public int SetUserProvidedClock(int fUserClock)
    {
        m_userClock = fUserClock != 0;
        return 0;
    }

    public int DeliverTime(ulong cnsTime)
    {
        if (!m_userClock)
        {
            return unchecked((int)0xC00D0053);
        }
        lock (m_lock)
        {
            m_deliverUntil = (long)Math.Min(cnsTime, long.MaxValue);
            Monitor.PulseAll(m_lock);
        }
        return 0;
    }

    public int SetReceiveStreamSamples(ushort wStreamNum, int fReceiveStreamSamples)
    {
        if (m_media == null || wStreamNum == 0 || wStreamNum > m_media.Streams.Count)
        {
            return unchecked((int)0xC00D0053);
        }
        if (fReceiveStreamSamples != 0)
        {
            m_streamSamples.Add(wStreamNum);
        }
        else
        {
            m_streamSamples.Remove(wStreamNum);
        }
        return 0;
    }

    public int GetStreamCount(uint* pcStreams)
    {
        *pcStreams = (uint)(m_media?.Streams.Count ?? 0);
        return 0;
    }

    public int GetStream(uint dwStreamIndex, IWMStreamConfig** ppConfig)
    {
        if (m_media == null || dwStreamIndex >= m_media.Streams.Count)
        {
            return unchecked((int)0x80070057);
        }
        *(int*)ppConfig = (int)new WMStreamConfig((ushort)(dwStreamIndex + 1), m_media.Streams[(int)dwStreamIndex].Type).Block;
        return 0;
    }

    public int GetAttributeByName(ushort* pwStreamNum, char* pszName, int* pType, byte* pValue, ushort* pcbLength)
    {
        // Only the Duration attribute exists here and the stream number is not read, so any other
        // name gives ASF_E_NOTFOUND, whereas the SDK also reports the file's other header
        // attributes.
        if (m_media == null || new string(pszName) != "Duration")
        {
            return unchecked((int)0xC00D07F0); // ASF_E_NOTFOUND
        }
        *pType = 4; // WMT_TYPE_QWORD
        if (pValue != null)
        {
            if (*pcbLength < 8)
            {
                return unchecked((int)0xC00D0BBF); // NS_E_SDK_BUFFERTOOSMALL
            }
            *(long*)pValue = m_media.Duration;
        }
        *pcbLength = 8;
        return 0;
    }

    protected override void Final() => Join();
}

internal unsafe class WMStreamConfig : ComObject
{
    private readonly ushort m_number;
    private readonly string m_type;

    public WMStreamConfig(ushort number, string type)
    {
        m_number = number;
        m_type = type;
    }

    protected override bool Has(_GUID* riid) => Is(riid, Module1.IID_IWMStreamConfig);

    /// <summary>
    /// Streams that are neither video nor audio report an all-zero GUID here, where the SDK gives
    /// their own major type, such as script.
    /// </summary>
    public int GetStreamType(_GUID* pguidStreamType)
    {
        *pguidStreamType = m_type == "video" ? Module1.MEDIATYPE_Video : m_type == "audio" ? Module1.MEDIATYPE_Audio : default;
        return 0;
    }

    public int GetStreamNumber(ushort* pwStreamNum)
    {
        *pwStreamNum = m_number;
        return 0;
    }
}

internal unsafe partial class Module1
{
    public static partial int WMCreateReader(IUnknown* param1, uint dwRights, IWMReader** ppReader)
    {
        *(int*)ppReader = (int)new WMReader().Block;
        return 0;
    }
}
