// Stand-in for the online text-to-speech service (not available here): speech from espeak-ng,
// audio and video work by ffmpeg.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace TtsService
{
    public static class Media
    {
        /// <summary>espeak-ng speaks 16-bit mono PCM at this rate.</summary>
        public const int Rate = 22050;

        /// <summary>Runs a program to its end and gives what it printed, standard output first;
        /// throws when it fails.</summary>
        public static string Run(string program, params string[] args)
        {
            var start = new ProcessStartInfo(program) { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var arg in args)
            {
                start.ArgumentList.Add(arg);
            }
            using var process = Process.Start(start);
            var error = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            if (process.ExitCode != 0)
            {
                throw new InvalidOperationException(program + " failed: " + error.Result);
            }
            return output + error.Result;
        }

        public static void Ffmpeg(params string[] args)
        {
            var all = new string[args.Length + 3];
            all[0] = "-y";
            all[1] = "-v";
            all[2] = "error";
            args.CopyTo(all, 3);
            Run("ffmpeg", all);
        }

        public static double Duration(string path)
        {
            return double.Parse(Run("ffprobe", "-v", "error", "-show_entries", "format=duration", "-of", "csv=p=0", path).Trim(), CultureInfo.InvariantCulture);
        }

        /// <summary>The PCM of one sentence in the anchor's voice. speed -50..50; an emotion style
        /// moves pitch and pace.</summary>
        public static byte[] Speak(string text, Anchor anchor, int speed, string style)
        {
            string language = anchor.Lg switch { "en" => "en", "yue" => "yue", "ja" => "ja", _ => "cmn" };
            int pitch = anchor.Gender == "3" ? 85 : 50;
            int pace = 175 + 2 * speed;
            switch (style)
            {
                case "happy": pitch += 15; pace += 20; break;
                case "sad": pitch -= 15; pace -= 30; break;
                case "angry": pitch += 5; pace += 30; break;
                case "calm": pace -= 15; break;
            }
            string wav = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".wav");
            try
            {
                Run("espeak-ng", "-v", language + (anchor.Gender == "1" ? "+m3" : "+f3"), "-s", pace.ToString(), "-p", pitch.ToString(), "-w", wav, text);
                return Pcm(wav);
            }
            finally
            {
                File.Delete(wav);
            }
        }

        public static byte[] Silence(double seconds) => new byte[2 * (int)Math.Round(Math.Max(0, seconds) * Rate)];

        public static double Seconds(long pcmBytes) => pcmBytes / (2.0 * Rate);

        /// <summary>The samples of a WAV file's data chunk.</summary>
        public static byte[] Pcm(string wavPath)
        {
            byte[] wav = File.ReadAllBytes(wavPath);
            int at = 12;
            while (at + 8 <= wav.Length)
            {
                int size = BitConverter.ToInt32(wav, at + 4);
                if (Encoding.ASCII.GetString(wav, at, 4) == "data")
                {
                    return wav.AsSpan(at + 8, Math.Min(size, wav.Length - at - 8)).ToArray();
                }
                at += 8 + size;
            }
            return new byte[0];
        }

        public static void WriteWav(string path, byte[] pcm)
        {
            using var writer = new BinaryWriter(File.Create(path));
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(36 + pcm.Length);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(Rate);
            writer.Write(2 * Rate);
            writer.Write((short)2);
            writer.Write((short)16);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(pcm.Length);
            writer.Write(pcm);
        }
    }
}
