/*
 * Parses a command and its fragment arguments, starts one asynchronous job on the library, then
 * prints the job's progress every 500 ms until the job or a typed cancel signals the end.
 * PrintingCallback's event is where the worker's OnComplete or OnError and the console's c command
 * meet the main thread. Once a job has run, the exit code is 0 only when neither a cancel nor
 * OnError happened.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Threading;
using DllWmv2Avi;

// Runs one job of the library and prints its progress; type s (skip) or c (cancel) and Enter while it runs.
internal class Program
{
    private class PrintingCallback : ICallback
    {
        /// <summary>
        /// Set by OnComplete, OnError or the c command; Main waits on it, so whichever comes first
        /// ends the polling loop.
        /// </summary>
        public readonly ManualResetEvent Ended = new ManualResetEvent(false);
        public bool Failed;

        public void OnError(string strErr)
        {
            Console.WriteLine("OnError: " + strErr);
            // Failed is set before Ended, so Main already sees it when it wakes and picks the exit
            // code.
            Failed = true;
            Ended.Set();
        }

        public void OnComplete()
        {
            Console.WriteLine("OnComplete");
            Ended.Set();
        }
    }

    private static int Main(string[] args)
    {
        // The breaks command needs a fourth argument, the start time, ahead of its fragments.
        if (args.Length < 3 || (args[0] == "breaks" && args.Length < 4))
        {
            Console.WriteLine("usage:");
            Console.WriteLine("  trim       INPUT OUTPUT.avi [START-STOP ...] [--frames] [--dv2]   one DV AVI per fragment (OUTPUT_1.avi, ...)");
            Console.WriteLine("  recompress INPUT OUTPUT.avi [START-STOP ...] [--frames] [--dv2]   one DV AVI of all fragments");
            Console.WriteLine("  frames     INPUT LOG START-STOP ...                              frame numbers to milliseconds");
            Console.WriteLine("  breaks     INPUT.avi OUTPUT.avi yyyy-MM-ddTHH:mm:ss [START-STOP ...]  recording time breaks, fragments in ms");
            Console.WriteLine("fragments are in milliseconds unless --frames is given; an empty list means the whole input");
            return 1;
        }
        // The frames command always reads frame numbers, even without --frames.
        bool frames = Array.IndexOf(args, "--frames") >= 0 || args[0] == "frames";
        ArrayList tl = new ArrayList();
        // Fragment arguments start after the command, input and output, or after the start time
        // for breaks.
        for (int i = args[0] == "breaks" ? 4 : 3; i < args.Length; i++)
        {
            // "1500-3000" splits into two parts and becomes Start 1500, Stop 3000; flags and
            // tokens that do not split into exactly two parts, such as "-5-10", are skipped.
            string[] range = args[i].Split('-');
            if (args[i].StartsWith("--") || range.Length != 2)
            {
                continue;
            }
            if (frames)
            {
                tl.Add(new CTrimFragFrames { Start = long.Parse(range[0]), Stop = long.Parse(range[1]) });
            }
            else
            {
                // Milliseconds are parsed with the invariant culture, so "1500.5" reads the same
                // in every locale.
                tl.Add(new CTrimFrag { Start = double.Parse(range[0], CultureInfo.InvariantCulture), Stop = double.Parse(range[1], CultureInfo.InvariantCulture) });
            }
        }
        PrintingCallback cb = new PrintingCallback();
        ArrayList tlOut = new ArrayList();
        Func<string> progress;
        // Only trim and recompress assign skip, which is why the input thread checks it for null.
        Action skip = null;
        Action cancel;
        IDisposable job;
        switch (args[0])
        {
            case "trim":
            case "recompress":
                WmvProcessor processor = new WmvProcessor();
                processor.SetCallback(cb);
                processor.SetOutDvType(Array.IndexOf(args, "--dv2") >= 0 ? 2 : 1);
                processor.SetInputTimeFormat(frames ? InputTimesFormat.itfFrames : InputTimesFormat.itfMilliseconds);
                if (args[0] == "trim")
                {
                    processor.ProcessWMV(args[1], args[2], tl);
                }
                else
                {
                    processor.RecompressWMV2DV(args[1], args[2], tl);
                }
                // The progress lambdas read the job's live task state each time they are called.
                progress = () => $"{processor.TaskName()} #{processor.TaskNum()} {processor.TaskFileName()} {processor.TaskProgress()}%";
                skip = processor.Skip;
                cancel = processor.Cancel;
                job = processor;
                break;
            case "frames":
                FrameToTimeConverter converter = new FrameToTimeConverter();
                converter.SetCallback(cb);
                converter.ProcessWMV(args[1], args[2], tl, tlOut);
                progress = () => $"{converter.TaskName()} {converter.TaskFileName()} {converter.TaskProgress()}%";
                cancel = converter.Cancel;
                job = converter;
                break;
            case "breaks":
                DvBreaker breaker = new DvBreaker();
                breaker.SetCallback(cb);
                breaker.ProcessDV(args[1], args[2], tl, DateTime.ParseExact(args[3], "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
                progress = () => $"{breaker.TaskName()} {breaker.TaskFileName()} {breaker.TaskProgress()}%";
                cancel = breaker.Cancel;
                job = breaker;
                break;
            default:
                Console.WriteLine("unknown command " + args[0]);
                return 1;
        }
        bool cancelled = false;
        // A background thread reads console lines so typing never blocks polling, and it does not
        // keep the process alive after Main returns.
        Thread input = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (line.Trim() == "s" && skip != null)
                {
                    skip();
                }
                else if (line.Trim() == "c")
                {
                    // Ended is set here so the main loop wakes without waiting for a callback from
                    // the cancelled job.
                    cancel();
                    cancelled = true;
                    cb.Ended.Set();
                }
            }
        }) { IsBackground = true };
        input.Start();
        // Each 500 ms timeout prints one progress line; the loop ends as soon as Ended is set.
        while (!cb.Ended.WaitOne(500))
        {
            Console.WriteLine(progress());
        }
        Console.WriteLine(cancelled ? "Cancelled" : progress());
        // tlOut is passed only to the frames job, so for the other commands this prints nothing.
        foreach (CTrimFrag fr in tlOut)
        {
            Console.WriteLine($"{fr.Start.ToString(CultureInfo.InvariantCulture)}-{fr.Stop.ToString(CultureInfo.InvariantCulture)}");
        }
        // Dispose comes after the last progress call, which still reads the job's state.
        job.Dispose();
        return cancelled || cb.Failed ? 1 : 0;
    }
}
