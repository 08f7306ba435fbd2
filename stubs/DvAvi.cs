// What the AVI Mux stand-in writes when a DV Mux feeds it: a type-1 DV AVI, one interleaved 'iavs'
// stream of whole DIF frames (ffmpeg writes only type 2), and how it tells the two types apart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

internal static partial class Ffmpeg
{
    // A DIF frame is 12 sequences of 12000 bytes at 625/50 (the DSF bit of its header block), else 10.
    public static int DvFrameSize(byte[] header) => (header[3] & 0x80) != 0 ? 144000 : 120000;

    public static bool IsDvType1(string file)
    {
        byte[] head = new byte[Math.Min(65536, new FileInfo(file).Length)];
        using (FileStream fs = File.OpenRead(file))
        {
            fs.ReadExactly(head);
        }
        for (int i = 0; i + 12 <= head.Length; i++)
        {
            if (head[i] == 's' && head[i + 1] == 't' && head[i + 2] == 'r' && head[i + 3] == 'h')
            {
                return Encoding.ASCII.GetString(head, i + 8, 4) == "iavs";
            }
        }
        return false;
    }

    // Writes the DIF frames read from dv as a type-1 DV AVI.
    public static void WriteType1Avi(System.IO.Stream dv, string file)
    {
        using FileStream fs = File.Create(file);
        using BinaryWriter w = new BinaryWriter(fs);
        byte[] header = new byte[80];
        int got = dv.ReadAtLeast(header, 80, false);
        int size = got == 80 ? DvFrameSize(header) : 144000;
        bool pal = size == 144000;
        void Tag(string s) => w.Write(Encoding.ASCII.GetBytes(s));
        Tag("RIFF");
        w.Write(0);
        Tag("AVI LIST");
        w.Write(4 + 64 + 12 + 64 + 40);
        Tag("hdrlavih");
        w.Write(56);
        w.Write(pal ? 40000 : 33367);
        w.Write(size * (pal ? 25 : 30));
        w.Write(0);
        w.Write(0x110); // AVIF_HASINDEX | AVIF_ISINTERLEAVED
        long totalFrames = fs.Position;
        w.Write(0);
        w.Write(0);
        w.Write(1);
        w.Write(size);
        w.Write(720);
        w.Write(pal ? 576 : 480);
        w.Write(new byte[16]);
        Tag("LIST");
        w.Write(4 + 64 + 40);
        Tag("strlstrh");
        w.Write(56);
        Tag("iavsdvsd");
        w.Write(new byte[12]);
        w.Write(pal ? 1 : 1001);
        w.Write(pal ? 25 : 30000);
        w.Write(0);
        long length = fs.Position;
        w.Write(0);
        w.Write(size);
        w.Write(-1);
        w.Write(0);
        w.Write((short)0);
        w.Write((short)0);
        w.Write((short)720);
        w.Write((short)(pal ? 576 : 480));
        Tag("strf");
        w.Write(32);
        // The 32-byte DVINFO is left all zero, whereas DirectShow's muxers fill it from the
        // stream's audio and video auxiliary packs.
        w.Write(new byte[32]);
        Tag("LIST");
        long movi = fs.Position;
        w.Write(0);
        Tag("movi");
        List<uint> offsets = new List<uint>();
        byte[] frame = new byte[size];
        Array.Copy(header, frame, got);
        while (got > 0 && (got += dv.ReadAtLeast(frame.AsSpan(got), size - got, false)) == size)
        {
            offsets.Add((uint)(fs.Position - movi - 4));
            Tag("00dc");
            w.Write(size);
            w.Write(frame);
            got = dv.ReadAtLeast(frame, 1, false);
        }
        long end = fs.Position;
        // Only the idx1 index is written, with none of the OpenDML index or extra RIFF chunks that
        // the AVI Mux writes for large files, so every size here must fit in 32 bits.
        Tag("idx1");
        w.Write(offsets.Count * 16);
        foreach (uint offset in offsets)
        {
            Tag("00dc");
            w.Write(0x10);
            w.Write(offset);
            w.Write(size);
        }
        fs.Position = 4;
        w.Write((int)(fs.Length - 8));
        fs.Position = totalFrames;
        w.Write(offsets.Count);
        fs.Position = length;
        w.Write(offsets.Count);
        fs.Position = movi;
        w.Write((int)(end - movi - 4));
    }
}
