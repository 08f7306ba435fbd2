// What the DirectShow and Windows Media stand-ins read media with: ffprobe for streams, packets and frame
// times, ffmpeg for encoding. Times are in 100 ns units from the start of the file.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text.Json;

internal static partial class Ffmpeg
{
    internal class Stream
    {
        public int Index;
        public string Type;
        public string Codec;
        public int Width;
        public int Height;
    }

    internal class Media
    {
        public List<Stream> Streams = new List<Stream>();
        public long Start;
        public long Duration;
        public string FormatName;

        public Stream First(string type) => Streams.Find(s => s.Type == type);
    }

    internal struct Packet
    {
        public int Stream;
        public long Time;
        public long Duration;
        public bool Key;
    }

    public static long Units(string seconds) =>
        double.TryParse(seconds, NumberStyles.Float, CultureInfo.InvariantCulture, out double s) ? (long)Math.Round(s * 1e7) : long.MinValue;

    public static string Seconds(long units) => (units / 1e7).ToString("0.#######", CultureInfo.InvariantCulture);

    public static Process Start(string tool, IEnumerable<string> args)
    {
        ProcessStartInfo psi = new ProcessStartInfo(tool) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        foreach (string a in args)
        {
            psi.ArgumentList.Add(a);
        }
        Process p = Process.Start(psi);
        p.ErrorDataReceived += (s, e) => { };
        p.BeginErrorReadLine();
        return p;
    }

    private static List<string> Lines(params string[] args)
    {
        List<string> lines = new List<string>();
        using Process p = Start("ffprobe", args);
        string line;
        while ((line = p.StandardOutput.ReadLine()) != null)
        {
            lines.Add(line);
        }
        p.WaitForExit();
        return p.ExitCode == 0 ? lines : null;
    }

    // Streams, start and duration of a file; null when ffprobe cannot read it.
    public static Media Probe(string file)
    {
        List<string> lines = Lines("-v", "error", "-show_entries", "stream=index,codec_type,codec_name,width,height:format=start_time,duration,format_name", "-of", "json", file);
        if (lines == null)
        {
            return null;
        }
        using JsonDocument doc = JsonDocument.Parse(string.Join("\n", lines));
        Media m = new Media();
        foreach (JsonElement s in doc.RootElement.GetProperty("streams").EnumerateArray())
        {
            m.Streams.Add(new Stream
            {
                Index = s.GetProperty("index").GetInt32(),
                Type = s.TryGetProperty("codec_type", out JsonElement t) ? t.GetString() : "",
                Codec = s.TryGetProperty("codec_name", out JsonElement c) ? c.GetString() : "",
                Width = s.TryGetProperty("width", out JsonElement w) ? w.GetInt32() : 0,
                Height = s.TryGetProperty("height", out JsonElement h) ? h.GetInt32() : 0,
            });
        }
        JsonElement f = doc.RootElement.GetProperty("format");
        m.Start = f.TryGetProperty("start_time", out JsonElement st) ? Math.Max(0, Units(st.GetString())) : 0;
        m.Duration = f.TryGetProperty("duration", out JsonElement d) ? Units(d.GetString()) : 0;
        m.FormatName = f.GetProperty("format_name").GetString();
        return m;
    }

    // The compressed samples of every stream, in file order.
    public static List<Packet> Packets(string file, long start)
    {
        List<Packet> packets = new List<Packet>();
        foreach (string line in Lines("-v", "error", "-show_entries", "packet=stream_index,pts_time,dts_time,duration_time,flags", "-of", "csv=p=0", file) ?? new List<string>())
        {
            string[] f = line.Split(',');
            if (f.Length < 5)
            {
                continue;
            }
            long t = Units(f[1]);
            packets.Add(new Packet
            {
                Stream = int.Parse(f[0]),
                Time = (t == long.MinValue ? Units(f[2]) : t) - start,
                Duration = Math.Max(0, Units(f[3])),
                Key = f[4].StartsWith("K")
            });
        }
        return packets;
    }

    // The presentation times of the decoded frames of the first video stream.
    public static List<long> VideoFrameTimes(string file, long start)
    {
        List<long> times = new List<long>();
        foreach (string line in Lines("-v", "error", "-select_streams", "v:0", "-show_entries", "frame=best_effort_timestamp_time", "-of", "csv=p=0", file) ?? new List<string>())
        {
            long t = Units(line.Split(',')[0]);
            if (t != long.MinValue)
            {
                times.Add(t - start);
            }
        }
        return times;
    }
}
