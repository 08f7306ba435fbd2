/*
 * Tests WmvProcessor on generated WMV and MPEG inputs. ProcessWMV writes one numbered DV AVI per
 * fragment, named from the output path as out_1.avi, out_2.avi and so on, while RecompressWMV2DV
 * writes all fragments into the single given file. The results are checked with ffprobe for
 * duration and stream tags and by scanning the AVI header for the type-1 marker. Other tests cover
 * the DV type, times given as frames, Skip and Cancel during a long fragment, and a missing input.
 */
using System.Collections;
using System.IO;
using System.Text;
using System.Threading;
using DllWmv2Avi;
using Xunit;

public class WmvProcessorTests
{
    private static double Duration(string file) => Media.Seconds(Media.Run("ffprobe", "-v", "error", "-show_entries", "format=duration", "-of", "csv=p=0", file).Trim());

    /// <summary>
    /// Gives one "codec,tag" pair per stream on a single line, which shows both the codec and how
    /// the AVI tags each stream.
    /// </summary>
    private static string Tags(string file) => Media.Run("ffprobe", "-v", "error", "-show_entries", "stream=codec_name,codec_tag_string", "-of", "csv=p=0", file).Replace("\n", " ").Trim();

    /// <summary>
    /// Only the first 400 bytes are scanned, which covers the AVI header where a type-1 file
    /// declares its "iavs" stream with the "dvsd" handler.
    /// </summary>
    private static bool IsType1(string file) => Encoding.ASCII.GetString(File.ReadAllBytes(file), 0, 400).Contains("iavsdvsd");

    /// <summary>
    /// Pairs the times into fragments in milliseconds, as start and stop values.
    /// </summary>
    private static ArrayList Ms(params double[] times)
    {
        ArrayList tl = new ArrayList();
        for (int i = 0; i < times.Length; i += 2)
        {
            tl.Add(new CTrimFrag { Start = times[i], Stop = times[i + 1] });
        }
        return tl;
    }

    /// <summary>
    /// Defaults to type-1 output with times in milliseconds. The DV type and time format are set
    /// before any Process call.
    /// </summary>
    private static (WmvProcessor processor, Callback cb) Processor(int dvType = 1, InputTimesFormat format = InputTimesFormat.itfMilliseconds)
    {
        WmvProcessor processor = new WmvProcessor();
        Callback cb = new Callback();
        processor.SetCallback(cb);
        processor.SetOutDvType(dvType);
        processor.SetInputTimeFormat(format);
        return (processor, cb);
    }

    [Fact]
    public void MsFragmentsBecomeType1DvFilesOfTheirLengths()
    {
        using Media media = new Media();
        string input = media.Make("in.wmv", 4);
        (WmvProcessor processor, Callback cb) = Processor();
        // Two fragments must give out_1.avi and out_2.avi of one second each, with a single
        // OnComplete for the whole job.
        processor.ProcessWMV(input, media.Path("out.avi"), Ms(0, 1000, 2000, 3000));
        Assert.True(cb.Wait());
        Assert.Null(cb.Error);
        Assert.Equal(1, cb.Completed);
        Assert.Equal("Finished", processor.TaskName());
        foreach (string file in new[] { media.Path("out_1.avi"), media.Path("out_2.avi") })
        {
            Assert.Equal(1.0, Duration(file), 2);
            Assert.True(IsType1(file));
            // In a type-1 file both the video and audio streams carry zero tags.
            Assert.Equal("dvvideo,[0][0][0][0] pcm_s16le,[0][0][0][0]", Tags(file));
        }
        processor.Dispose();
    }

    [Fact]
    public void FrameFragmentsBecomeType2DvFiles()
    {
        using Media media = new Media();
        string input = media.Make("in.wmv", 4);
        (WmvProcessor processor, Callback cb) = Processor(2, InputTimesFormat.itfFrames);
        ArrayList tl = new ArrayList { new CTrimFragFrames { Start = 25, Stop = 75 } };
        processor.ProcessWMV(input, media.Path("out.avi"), tl);
        Assert.True(cb.Wait());
        Assert.Null(cb.Error);
        Assert.Equal(2.0, Duration(media.Path("out_1.avi")), 2);
        Assert.False(IsType1(media.Path("out_1.avi")));
        // A type-2 file tags video as "dvsd" and audio with tag 1, the PCM wave format.
        Assert.Equal("dvvideo,dvsd pcm_s16le,[1][0][0][0]", Tags(media.Path("out_1.avi")));
        // One fragment gives exactly one numbered file.
        Assert.False(File.Exists(media.Path("out_2.avi")));
        processor.Dispose();
    }

    [Fact]
    public void EmptyListIsTheWholeInputAndOtherDvTypesAreIgnored()
    {
        using Media media = new Media();
        string input = media.Make("in.wmv", 2);
        (WmvProcessor processor, Callback cb) = Processor(3);
        processor.ProcessWMV(input, media.Path("out.avi"), new ArrayList());
        Assert.True(cb.Wait());
        Assert.Null(cb.Error);
        // An empty list stands for the whole 2 s input, so at least 2.0 s is expected.
        Assert.True(Duration(media.Path("out_1.avi")) >= 2.0);
        Assert.True(IsType1(media.Path("out_1.avi")));
        processor.Dispose();
    }

    [Theory]
    [InlineData("in.wmv")]
    [InlineData("in.mpg")]
    public void RecompressWritesTheFragmentsBackToBack(string name)
    {
        using Media media = new Media();
        string input = media.Make(name, 4);
        (WmvProcessor processor, Callback cb) = Processor();
        // The two one-second fragments end up back to back in out.avi itself, 2.0 s long, and no
        // numbered files are written.
        processor.RecompressWMV2DV(input, media.Path("out.avi"), Ms(0, 1000, 2000, 3000));
        Assert.True(cb.Wait());
        Assert.Null(cb.Error);
        Assert.Equal(2.0, Duration(media.Path("out.avi")), 2);
        Assert.False(File.Exists(media.Path("out_1.avi")));
        processor.Dispose();
    }

    [Fact]
    public void MpegFragmentBecomesDvFile()
    {
        using Media media = new Media();
        string input = media.Make("in.mpg", 4);
        (WmvProcessor processor, Callback cb) = Processor(2);
        processor.ProcessWMV(input, media.Path("out.avi"), Ms(1000, 3000));
        Assert.True(cb.Wait());
        Assert.Null(cb.Error);
        Assert.Equal(2.0, Duration(media.Path("out_1.avi")), 2);
        processor.Dispose();
    }

    /// <summary>
    /// Polls for up to 600 x 50 ms, 30 s in all, until writing has begun, then waits another 500 ms
    /// so the first file is partly written. If the name never appears, the caller's asserts fail.
    /// </summary>
    private static void WaitForTrimming(WmvProcessor processor)
    {
        for (int i = 0; i < 600 && processor.TaskName() != "Trimming WMV"; i++)
        {
            Thread.Sleep(50);
        }
        Thread.Sleep(500);
    }

    [Fact]
    public void SkipDropsTheFileBeingWrittenAndGoesOn()
    {
        using Media media = new Media();
        // The 60 s first fragment makes sure that Skip arrives while out_1.avi is still being
        // written.
        string input = media.Make("in.wmv", 70);
        (WmvProcessor processor, Callback cb) = Processor();
        processor.ProcessWMV(input, media.Path("out.avi"), Ms(0, 60000, 60000, 61000));
        WaitForTrimming(processor);
        // TaskNum reports 1 while the first fragment is being written.
        Assert.Equal(1, processor.TaskNum());
        processor.Skip();
        Assert.True(cb.Wait());
        Assert.Equal(1, cb.Completed);
        // The skipped fragment's partial file is removed, and the next fragment is still written
        // in full.
        Assert.False(File.Exists(media.Path("out_1.avi")));
        Assert.Equal(1.0, Duration(media.Path("out_2.avi")), 2);
        processor.Dispose();
    }

    [Fact]
    public void CancelStopsAndRemovesTheUnfinishedFile()
    {
        using Media media = new Media();
        string input = media.Make("in.wmv", 70);
        (WmvProcessor processor, Callback cb) = Processor();
        processor.ProcessWMV(input, media.Path("out.avi"), Ms(0, 60000, 60000, 61000));
        WaitForTrimming(processor);
        processor.Cancel();
        // Cancel, like in the converter, must end the job without OnComplete or OnError.
        Assert.False(cb.Wait(2));
        Assert.Equal("Finished", processor.TaskName());
        Assert.False(File.Exists(media.Path("out_1.avi")));
        // The partly written out_1.avi is deleted, and out_2.avi is never started.
        Assert.False(File.Exists(media.Path("out_2.avi")));
        processor.Dispose();
    }

    [Fact]
    public void MissingInputReachesOnError()
    {
        using Media media = new Media();
        (WmvProcessor processor, Callback cb) = Processor();
        processor.ProcessWMV(media.Path("none.wmv"), media.Path("out.avi"), Ms(0, 1000));
        Assert.True(cb.Wait());
        Assert.NotNull(cb.Error);
        // A failed open must not leave an empty numbered file behind.
        Assert.False(File.Exists(media.Path("out_1.avi")));
        processor.Dispose();
    }
}
