/*
 * Plays a short sound through an Android MediaPlayer, using either the bundled alarm resource or a
 * tone built on the fly. The tone constructor writes a complete 8-bit mono PCM WAV file into a
 * MemoryStream. It wraps that stream in StreamMediaDataSource so the player reads it by byte
 * offset, then prepares the player synchronously. Play and PlayAlarm start the prepared player and
 * do nothing once Dispose has released it.
 */
using System;
using System.IO;
using System.Threading;
using Android.Media;
using Android.Runtime;
using Android.App;

namespace Cyrinor.sound
{
    public class Beep : IDisposable
    {
        private MediaPlayer player;
        /// <summary>
        /// Loads the raw alarm resource; MediaPlayer.Create returns a player that is already
        /// prepared, so Play can start it without a Prepare call.
        /// </summary>
        public  Beep()
        {
            MemoryStream stream = new MemoryStream();
            player = new MediaPlayer();
           player = MediaPlayer.Create(global::Android.App.Application.Context,Cyrinor.Resource.Raw.alarm);
        }

        /// <summary>
        /// Prepare runs synchronously here, so the player is ready to Start as soon as the
        /// constructor returns.
        /// </summary>
        public Beep(double freq, uint tenthseconds)
        {
            MemoryStream stream = new MemoryStream();
            Syntetize(stream, freq, tenthseconds);
            player = new MediaPlayer();
            player.SetDataSource(new StreamMediaDataSource(stream));
            player.Prepare();
        }   

        private void Syntetize(MemoryStream audioStream, double freq, uint tenthseconds) 
        {
            // Creates the corresponding 'wav' audio data 
            // with a tone of freq Hz and duration of tenthseconds/10 seconds
            string chunkID = "RIFF";
            uint fileSize = 0;
            string riffType = "WAVE";

            // WAVE HEADER
            string fmtID = "fmt ";
            uint fmtSize = 16;              // 16 for PCM
            ushort fmtCode = 1;             // 1 for PCM
            ushort channels = 1;            // 1 channel
            uint sampleRate = 14000;        // sample rate in hz = 14000
            ushort bitDepth = 8;           // bits per sample
            // With one channel and 8 bits, a frame is 1 byte, so bytePerSec equals the sample
            // rate, 14000.
            ushort fmtBlockAlign = (ushort)(channels * (bitDepth / 8));
            uint bytePerSec = sampleRate * fmtBlockAlign;

            // DATA
            string dataID = "data";
            uint wav_size;
            byte[] wav_sample;            // containing the wav data

            // One byte per sample: tenthseconds 5 gives 14000*1*5/10 = 7000 samples, half a
            // second; the multiplication comes before the division, so truncation happens only at
            // the end.
            uint nPts = sampleRate * channels * tenthseconds / 10;
            wav_sample = new byte[nPts];

            int amp = 127;          // Ampiezza dell'oscillazione
            int off = 128;          // Offset dell'ampienzza

            // Phase step in radians per sample: freq 1000 gives k = 2π·1000/14000 ≈ 0.449, about
            // 14 samples per cycle.
            double k = 6.283185307179586 * freq / (sampleRate * channels);

            double cos;
            uint j = 0;
            while (j < nPts - 1)
            {
                // The amplitude falls linearly from 127 at the first sample toward 0 at the end,
                // so the tone fades out instead of cutting off.
                cos = (double)amp * (nPts - j) / nPts;
                for(int i = 0;i<channels;i++)
                    wav_sample[j + i] = Convert.ToByte(cos * Math.Sin((double) j * k) + off);
                j += channels;
            }

            wav_size = (uint)(wav_sample.Length * (bitDepth / 8));
            // The RIFF size counts everything after its own field: 4 for 'WAVE', 8+16 for the fmt
            // chunk and 8 plus the data; 7000 samples give 7036.
            fileSize = 4 + (8 + fmtSize) + (8 + wav_size);

            // Scrive il wav; the stream stays open for the player to read
            using (BinaryWriter writer = new BinaryWriter(audioStream, System.Text.Encoding.ASCII, true))
            {
                // RIFF header: container per tutti i chunk
                writer.Write(chunkID.ToCharArray());
                writer.Write(fileSize); // non viene usato, puo essere 0
                writer.Write(riffType.ToCharArray());
                // WAVE header: indica il formato dei dati
                writer.Write(fmtID.ToCharArray());
                // BinaryWriter writes every number little-endian as WAV requires, and with ASCII
                // encoding each four-character ID takes exactly four bytes.
                writer.Write(fmtSize);
                writer.Write(fmtCode);
                writer.Write(channels);
                writer.Write(sampleRate);
                writer.Write(bytePerSec);       // Ora viene calcolato, ma può essere fisso
                writer.Write(fmtBlockAlign);
                writer.Write(bitDepth);
                    // DATA chunk
                writer.Write(dataID.ToCharArray());
                writer.Write(wav_size);
                foreach (byte dpt in wav_sample)
                    writer.Write(dpt);
            }
        }

        /// <summary>
        /// Clears the field before releasing, so a second call, such as the finalizer after an
        /// explicit Dispose, finds null and does nothing.
        /// </summary>
        public void Dispose()
        {
            MediaPlayer player = this.player;
            this.player = null;
            player?.Release();
        }

        ~Beep()
        {
            this.Dispose();
        }

        [System.Reflection.Obfuscation(Feature = "all", Exclude = true)]
        public void PlayAlarm()
        {
            if (player == null)
                return;

            this.Play();
        }
        
        [System.Reflection.Obfuscation(Feature = "all", Exclude = true)]
        public void Play() 
        {
            if (player == null)
                return;
            player.Start();
        }

        /// <summary>
        /// Loops the sound and blocks the calling thread for 500 ms, then stops it, so the output
        /// lasts half a second whatever the clip length.
        /// </summary>
        private void PlayTone() 
        {
            player.Looping = true;
            player.Start();
            Thread.Sleep(500);
            player.Looping = false;
            player.Stop();
        }
    }
    /// <summary>
    /// Gives MediaPlayer access to a seekable stream, from which it pulls bytes by absolute
    /// position.
    /// </summary>
    public class StreamMediaDataSource : MediaDataSource
    {
        private Stream data;

        public StreamMediaDataSource(Stream Data)
        {
            this.data = Data;
        }

        public override long Size => data.Length;

        /// <summary>
        /// Seeks before every read, so the stream position left at the end by Syntetize does not
        /// matter; returns the count that Stream.Read reports.
        /// </summary>
        public override int ReadAt(long position, byte[] buffer, int offset, int size)
        {
            data.Seek(position, SeekOrigin.Begin);
            return data.Read(buffer, offset, size);
        }

        /// <summary>
        /// Close and Dispose both release the stream and null the field, so whichever runs second
        /// does nothing.
        /// </summary>
        public override void Close()
        {
            if (data != null)
            {
                data.Dispose();
                data = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (data != null)
            {
                data.Dispose();
                data = null;
            }
        }
    }
}
