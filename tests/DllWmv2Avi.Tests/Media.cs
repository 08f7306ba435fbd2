/*
 * Gives the tests a private temp folder with ffmpeg-made inputs, a way to run ffmpeg and ffprobe
 * and get their output, and a callback that a test can block on. Frame times read with ffprobe are
 * the reference values the converter tests compare against.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DllWmv2Avi;

// Media made with ffmpeg in a temp folder, ffprobe read-outs, and a callback to wait on.
public sealed class Media : IDisposable
{
    /// <summary>
    /// Each Media instance gets its own new folder, so tests can run side by side without sharing
    /// files.
    /// </summary>
    public readonly string Dir = Directory.CreateTempSubdirectory("dllwmv2avi").FullName;

    public string Path(string name) => System.IO.Path.Combine(Dir, name);

    /// <summary>
    /// Passes each argument through ArgumentList, so paths with spaces need no quoting. A non-zero
    /// exit code throws with ffmpeg's or ffprobe's stderr in the message.
    /// </summary>
    public static string Run(string tool, params string[] args)
    {
        ProcessStartInfo psi = new ProcessStartInfo(tool) { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (string a in args)
        {
            psi.ArgumentList.Add(a);
        }
        using Process p = Process.Start(psi);
        string output = p.StandardOutput.ReadToEnd();
        string error = p.StandardError.ReadToEnd();
        p.WaitForExit();
        if (p.ExitCode != 0)
        {
            throw new InvalidOperationException(tool + " failed: " + error);
        }
        return output;
    }

    // A 25 fps test picture with a tone, in the container and codecs the name's extension implies.
    public string Make(string name, double seconds)
    {
        string file = Path(name);
        // Any name that does not end in ".wmv" gets MPEG-2 video with MP2 audio in an MPEG program
        // stream.
        string[] codecs = name.EndsWith(".wmv") ? new[] { "-c:v", "wmv2", "-c:a", "wmav2" } : new[] { "-c:v", "mpeg2video", "-c:a", "mp2", "-f", "mpeg" };
        // The duration is written with the invariant culture so that the decimal separator is
        // always a dot.
        Run("ffmpeg", new[] { "-v", "error", "-y", "-f", "lavfi", "-i", "testsrc=size=160x120:rate=25", "-f", "lavfi", "-i", "sine=frequency=440:sample_rate=48000",
            "-t", seconds.ToString(CultureInfo.InvariantCulture) }.Concat(codecs).Append(file).ToArray());
        return file;
    }

    public static double Seconds(string text) => double.Parse(text, CultureInfo.InvariantCulture);

    // The presentation times of the video frames in ms from the start of the file.
    public static List<double> FrameTimes(string file)
    {
        // The container start time is subtracted from each frame time, so the first frame of a
        // stream that does not start at zero still maps near 0 ms.
        double start = Seconds(Run("ffprobe", "-v", "error", "-show_entries", "format=start_time", "-of", "csv=p=0", file).Trim());
        // Lines that do not parse, such as a trailing empty line, become NaN and are dropped. The
        // rest are sorted so that index i is the i-th frame by time.
        return Run("ffprobe", "-v", "error", "-select_streams", "v:0", "-show_entries", "frame=best_effort_timestamp_time", "-of", "csv=p=0", file)
            .Split('\n').Select(l => double.TryParse(l.Split(',')[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double t) ? (t - start) * 1000 : double.NaN)
            .Where(t => !double.IsNaN(t)).OrderBy(t => t).ToList();
    }

    public void Dispose() => Directory.Delete(Dir, true);
}

/// <summary>
/// Either callback sets one event, so Wait returns on completion or error alike. Error stays null
/// unless OnError ran, and Completed counts how often OnComplete ran.
/// </summary>
public sealed class Callback : ICallback
{
    private readonly ManualResetEventSlim m_ended = new ManualResetEventSlim();
    public string Error;
    public int Completed;

    public void OnError(string strErr)
    {
        Error = strErr;
        m_ended.Set();
    }

    public void OnComplete()
    {
        Completed++;
        m_ended.Set();
    }

    /// <summary>
    /// Returns false if neither callback arrives within the given number of seconds.
    /// </summary>
    public bool Wait(int seconds = 120) => m_ended.Wait(TimeSpan.FromSeconds(seconds));
}
