/*
 * Tests FrameToTimeConverter, which turns fragments given as frame numbers into fragments in
 * milliseconds, filling the output list it is given and writing a log. Expected times come from
 * ffprobe's frame timestamps of the same file, for both a WMV and an MPEG program stream input.
 * The tests also check that a missing input is reported through OnError and that Cancel ends the
 * job without any callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DllWmv2Avi;
using Xunit;

public class FrameToTimeConverterTests
{
    /// <summary>
    /// Reads the frame numbers as start and stop pairs, runs the conversion, and returns the output
    /// list, which ProcessWMV fills while the test waits on the callback.
    /// </summary>
    private static (ArrayList tlOut, Callback cb, FrameToTimeConverter converter) Convert(string input, string log, params long[] frames)
    {
        ArrayList tlIn = new ArrayList();
        for (int i = 0; i < frames.Length; i += 2)
        {
            tlIn.Add(new CTrimFragFrames { Start = frames[i], Stop = frames[i + 1] });
        }
        ArrayList tlOut = new ArrayList();
        Callback cb = new Callback();
        FrameToTimeConverter converter = new FrameToTimeConverter();
        converter.SetCallback(cb);
        converter.ProcessWMV(input, log, tlIn, tlOut);
        return (tlOut, cb, converter);
    }

    [Theory]
    [InlineData("in.wmv")]
    [InlineData("in.mpg")]
    public void FrameNumbersBecomeTheTimesOfThoseFrames(string name)
    {
        using Media media = new Media();
        string input = media.Make(name, 4);
        List<double> times = Media.FrameTimes(input);
        (ArrayList tlOut, Callback cb, FrameToTimeConverter converter) = Convert(input, media.Path("log.txt"), 0, 25, 50, times.Count);
        Assert.True(cb.Wait());
        Assert.Null(cb.Error);
        Assert.Equal("Finished", converter.TaskName());
        Assert.Equal(2, tlOut.Count);
        CTrimFrag first = (CTrimFrag)tlOut[0];
        CTrimFrag second = (CTrimFrag)tlOut[1];
        // Precision 1 compares the milliseconds rounded to one decimal place.
        Assert.Equal(times[0], first.Start, 1);
        Assert.Equal(times[25], first.Stop, 1);
        Assert.Equal(times[50], second.Start, 1);
        // With no frame at the stop index, the converted stop only has to lie beyond the time of
        // the last real frame.
        Assert.True(second.Stop > times[times.Count - 1]);
        converter.Dispose();
        string log = File.ReadAllText(media.Path("log.txt"));
        Assert.Contains("Parsing " + input, log);
        Assert.Contains(times.Count + " frames", log);
        // The log must name the input, the frame count it found, and each fragment in the "Frames
        // start-stop -> " form.
        Assert.Contains("Frames 0-25 -> ", log);
    }

    [Fact]
    public void MissingInputReachesOnError()
    {
        using Media media = new Media();
        (ArrayList tlOut, Callback cb, FrameToTimeConverter converter) = Convert(media.Path("none.wmv"), media.Path("log.txt"), 0, 1);
        Assert.True(cb.Wait());
        // The error text must name the file that could not be opened.
        Assert.Contains("none.wmv", cb.Error);
        Assert.Empty(tlOut);
        converter.Dispose();
    }

    [Fact]
    public void CancelEndsWithoutCallback()
    {
        using Media media = new Media();
        string input = media.Make("in.wmv", 2);
        (ArrayList tlOut, Callback cb, FrameToTimeConverter converter) = Convert(input, media.Path("log.txt"), 0, 1);
        converter.Cancel();
        // Cancel must end the job without OnComplete or OnError, so the wait is expected to time
        // out after 2 s.
        Assert.False(cb.Wait(2));
        Assert.Equal("Finished", converter.TaskName());
        Assert.Empty(tlOut);
        converter.Dispose();
    }
}
