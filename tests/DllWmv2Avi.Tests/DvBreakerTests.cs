/*
 * Tests DvBreaker end to end. A DV AVI is made first, either by recompressing WMV fragments with
 * WmvProcessor or directly with ffmpeg, and then ProcessDV rewrites it with a recording start
 * time. The test reads the raw DV frames back through ffmpeg and decodes each frame's recording
 * date and time from two places in the frame. It expects the start time plus the source time of
 * the fragment the frame came from, and it checks the AVI header for the type-1 or type-2 stream
 * tags.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text;
using DllWmv2Avi;
using Xunit;

public class DvBreakerTests
{
    /// <summary>
    /// Bytes per DV frame: 12 DIF sequences of 12000 bytes each, which is the stride RecordingTime
    /// uses to step from frame to frame.
    /// </summary>
    private const int FrameSize = 144000;

    private static byte[] Frames(string file)
    {
        // Copying the first video stream to rawvideo without re-encoding writes the DV frames back
        // to back, so frame n starts at n * FrameSize.
        ProcessStartInfo psi = new ProcessStartInfo("ffmpeg", new[] { "-v", "error", "-i", file, "-map", "0:v:0", "-c", "copy", "-f", "rawvideo", "-" }) { RedirectStandardOutput = true };
        using Process p = Process.Start(psi);
        using MemoryStream frames = new MemoryStream();
        // Stdout is drained before WaitForExit, so ffmpeg cannot block on a full pipe while the
        // test waits for it to exit.
        p.StandardOutput.BaseStream.CopyTo(frames);
        p.WaitForExit();
        return frames.ToArray();
    }

    /// <summary>
    /// Turns one packed-BCD byte into its value, for example 0x59 gives 5 * 10 + 9 = 59.
    /// </summary>
    private static int Bcd(byte b) => (b >> 4) * 10 + (b & 15);

    /// <summary>
    /// Builds a DateTime from a date pack and a time pack. Bytes 2 to 4 of each pack hold day,
    /// month and year, or seconds, minutes and hours, and the masks strip flag bits above the BCD
    /// digits before decoding. The year is taken as 2000 plus two digits.
    /// </summary>
    private static DateTime Packs(byte[] frames, int date, int time)
    {
        // Byte 0 of each pack is its header, checked so that the test fails at a wrong offset
        // instead of decoding some other data.
        Assert.Equal(0x62, frames[date]);
        Assert.Equal(0x63, frames[time]);
        return new DateTime(2000 + Bcd(frames[date + 4]), Bcd((byte)(frames[date + 3] & 0x1F)), Bcd((byte)(frames[date + 2] & 0x3F)),
            Bcd((byte)(frames[time + 4] & 0x3F)), Bcd((byte)(frames[time + 3] & 0x7F)), Bcd((byte)(frames[time + 2] & 0x7F)));
    }

    // The recording date and time of frame n, from the VAUX of its first DIF sequence and from the subcode of
    // its seventh, which must agree.
    private static DateTime RecordingTime(byte[] frames, int n)
    {
        // Offset 3 * 80 is the fourth 80-byte DIF block of the frame's first sequence, and the
        // date and time packs sit 13 and 18 bytes into it.
        DateTime vaux = Packs(frames, n * FrameSize + 3 * 80 + 13, n * FrameSize + 3 * 80 + 18);
        // 6 * 12000 skips six DIF sequences to reach the seventh, and +80 is its second block,
        // where the same date and time are read as a cross-check.
        Assert.Equal(vaux, Packs(frames, n * FrameSize + 6 * 12000 + 80 + 14, n * FrameSize + 6 * 12000 + 80 + 22));
        return vaux;
    }

    /// <summary>
    /// Each test gets a fresh breaker wired to its own Callback, so completion and errors from one
    /// test cannot reach another.
    /// </summary>
    private static (DvBreaker breaker, Callback cb) Breaker()
    {
        DvBreaker breaker = new DvBreaker();
        Callback cb = new Callback();
        breaker.SetCallback(cb);
        return (breaker, cb);
    }

    /// <summary>
    /// Two one-second fragments taken at 1 s and 5 s are joined into a 2 s DV file of 50 frames.
    /// With a start of 10:00:00, frames 0 to 24 must read 10:00:01 and frame 25 must jump to
    /// 10:00:05.
    /// </summary>
    [Fact]
    public void FragmentsGetTheirSourceTimesSoTheTimeJumps()
    {
        using Media media = new Media();
        string input = media.Make("in.wmv", 7);
        ArrayList tl = new ArrayList { new CTrimFrag { Start = 1000, Stop = 2000 }, new CTrimFrag { Start = 5000, Stop = 6000 } };
        WmvProcessor processor = new WmvProcessor();
        Callback recompressed = new Callback();
        processor.SetCallback(recompressed);
        processor.RecompressWMV2DV(input, media.Path("dv.avi"), tl);
        Assert.True(recompressed.Wait());
        processor.Dispose();

        // A start time in summer, in a zone that keeps daylight saving time: the recording time is that local time.
        Environment.SetEnvironmentVariable("TZ", "Europe/Berlin");
        // Clears the cached zone data so that the TZ change takes effect for local-time
        // conversions in this process.
        TimeZoneInfo.ClearCachedData();
        (DvBreaker breaker, Callback cb) = Breaker();
        breaker.ProcessDV(media.Path("dv.avi"), media.Path("out.avi"), tl, new DateTime(2024, 5, 1, 10, 0, 0));
        Assert.True(cb.Wait());
        Assert.Null(cb.Error);
        Assert.Equal("Finished", breaker.TaskName());
        byte[] frames = Frames(media.Path("out.avi"));
        Assert.Equal(50 * FrameSize, frames.Length);
        Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 1), RecordingTime(frames, 0));
        Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 1), RecordingTime(frames, 24));
        Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 5), RecordingTime(frames, 25));
        // "iavs" with the "dvsd" handler in the first 400 bytes marks the output as a type-1 DV
        // AVI.
        Assert.Contains("iavsdvsd", Encoding.ASCII.GetString(File.ReadAllBytes(media.Path("out.avi")), 0, 400));
        breaker.Dispose();
    }

    /// <summary>
    /// With no fragments the time just runs on from the start. Frame 50 is 2 s after 23:59:59 at 25
    /// fps, so it must read 00:00:01 on the next day, across both the day and the year boundary.
    /// </summary>
    [Fact]
    public void EmptyListKeepsTheTimeRunningInAType2File()
    {
        using Media media = new Media();
        string input = media.Path("dv.avi");
        Media.Run("ffmpeg", "-v", "error", "-f", "lavfi", "-i", "testsrc=size=720x576:rate=25", "-f", "lavfi", "-i", "sine=sample_rate=48000",
            "-t", "3", "-pix_fmt", "yuv420p", "-c:v", "dvvideo", "-c:a", "pcm_s16le", "-ac", "2", "-f", "avi", input);
        (DvBreaker breaker, Callback cb) = Breaker();
        breaker.ProcessDV(input, media.Path("out.avi"), new ArrayList(), new DateTime(2023, 12, 31, 23, 59, 59));
        Assert.True(cb.Wait());
        Assert.Null(cb.Error);
        byte[] frames = Frames(media.Path("out.avi"));
        Assert.Equal(new DateTime(2023, 12, 31, 23, 59, 59), RecordingTime(frames, 0));
        Assert.Equal(new DateTime(2024, 1, 1, 0, 0, 1), RecordingTime(frames, 50));
        // A "vids" stream with the "dvsd" handler marks a type-2 file, so ProcessDV keeps the type
        // of its input here.
        Assert.Contains("vidsdvsd", Encoding.ASCII.GetString(File.ReadAllBytes(media.Path("out.avi")), 0, 400));
        breaker.Dispose();
    }

    [Fact]
    public void MissingInputReachesOnError()
    {
        using Media media = new Media();
        (DvBreaker breaker, Callback cb) = Breaker();
        breaker.ProcessDV(media.Path("none.avi"), media.Path("out.avi"), new ArrayList(), DateTime.Now);
        Assert.True(cb.Wait());
        Assert.NotNull(cb.Error);
        // After a failed start no output file may be left behind.
        Assert.False(File.Exists(media.Path("out.avi")));
        breaker.Dispose();
    }
}
