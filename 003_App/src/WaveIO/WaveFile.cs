/*
 * Reads a RIFF/WAVE file's header and 16-bit samples into byte-array fields, and writes them back
 * out in the same order. Each header field has a get and set pair that converts with BitConverter
 * or Encoding.Default. The constructor that takes a path fills every field from the file. The
 * parameterless constructor leaves them null, so each header setter must be called before Save or
 * before the matching getter. ExtractSamples copies an inclusive range of samples, and the static
 * ToAudioInformation loads a file and repacks its samples as bytes for an AudioInformation.
 */
using System;
using System.Text;
using System.IO;
using Telrorix.MPlayer;
using ESBasic;
using Archive.Lookup;
using TrialGuard;
namespace WaveIO
{
    internal class WaveFile
    {
        #region ------------------Wave文件头结构体定义------------------------
        /// <summary>
        /// Each header field keeps the raw bytes as read, in file order, and the getters decode
        /// them on every call. A field cut short by a truncated file makes its getter throw.
        /// </summary>
        private byte[] FRIFF;
        //FRIFF标记
        private byte[] FFileLength;
        //文件长度
        private byte[] FWAVE;
        //WAVE标记
        private byte[] FFmt;
        //Fmt
        private byte[] FBlockLen1;
        //后面格式段长度
        private byte[] FFormatTag;
        //编码格式代号 
        private byte[] FChannels;
        //通道数 
        private byte[] FSamplesPerSec;
        //采样率 
        private byte[] FAvgBytesPerSec;
        //传输速率 
        private byte[] FBlockAlign;
        //数据块校准值 
        private byte[] FBitsPerSample;
        //采样位数 
        private byte[] FExStyle;
        /// <summary>
        /// Holds the id of the chunk just before the samples. When the first id read after the
        /// format block matches the string checked in the constructor, the id read further on
        /// replaces it.
        /// </summary>
        private byte[] FDATA;
        //DATA标记
        private byte[] FDataSize;
        //后面数据长度
        #endregion

        //音频数据
        private short[] FData;
        /// <summary>
        /// Set only by the reading constructor; it stays null after the parameterless one.
        /// </summary>
        private string FFilePath;

        #region 属性
        public string GetFilePath()
        {
            return this.FFilePath;
        }

        /// <summary>
        /// Returns the text after the last occurrence of the string from
        /// CryptoHelper.DecryptString(352). When that string is absent, LastIndexOf gives -1 and
        /// the whole path comes back.
        /// </summary>
        public string GetFileName()
        {
            int index = this.GetFilePath().LastIndexOf((string)CryptoHelper.DecryptString(352));
            return this.GetFilePath().Substring(index + 1);
        }

        /// <summary>
        /// Returns and stores the array itself, so a caller's changes show up in later Save and
        /// ExtractSamples calls.
        /// </summary>
        public short[] GetSamples()
        {
            return this.FData;
        }

        public void SetSamples(short[] value)
        {
            this.FData = value;
        }

        public string GetChunkId()
        {
            return Encoding.Default.GetString(this.FRIFF);
        }

        public void SetChunkId(string value)
        {
            this.FRIFF = Encoding.Default.GetBytes(value);
        }

        public uint GetRiffSize()
        {
            return BitConverter.ToUInt32(this.FFileLength, 0);
        }

        public void SetRiffSize(uint value)
        {
            this.FFileLength = BitConverter.GetBytes(value);
        }

        public string GetWaveId()
        {
            return Encoding.Default.GetString(this.FWAVE);
        }

        public void SetWaveId(string value)
        {
            this.FWAVE = Encoding.Default.GetBytes(value);
        }

        public string GetFmtId()
        {
            return Encoding.Default.GetString(this.FFmt);
        }

        public void SetFmtId(string value)
        {
            this.FFmt = Encoding.Default.GetBytes(value);
        }

        public int GetFormatSize()
        {
            return BitConverter.ToInt32(this.FBlockLen1, 0);
        }

        public void SetFormatSize(int value)
        {
            this.FBlockLen1 = BitConverter.GetBytes(value);
        }

        public short GetAudioFormat()
        {
            return BitConverter.ToInt16(this.FFormatTag, 0);
        }

        public void SetAudioFormat(short value)
        {
            this.FFormatTag = BitConverter.GetBytes(value);
        }

        public ushort GetChannels()
        {
            return BitConverter.ToUInt16(this.FChannels, 0);
        }

        public void SetChannels(ushort value)
        {
            this.FChannels = BitConverter.GetBytes(value);
        }

        public uint GetSampleRate()
        {
            return BitConverter.ToUInt32(this.FSamplesPerSec, 0);
        }

        public void SetSampleRate(uint value)
        {
            this.FSamplesPerSec = BitConverter.GetBytes(value);
        }

        public uint GetByteRate()
        {
            return BitConverter.ToUInt32(this.FAvgBytesPerSec, 0);
        }

        public void SetByteRate(uint value)
        {
            this.FAvgBytesPerSec = BitConverter.GetBytes(value);
        }

        public ushort GetBlockAlign()
        {
            return BitConverter.ToUInt16(this.FBlockAlign, 0);
        }

        public void SetBlockAlign(ushort value)
        {
            this.FBlockAlign = BitConverter.GetBytes(value);
        }

        public ushort GetBitsPerSample()
        {
            return BitConverter.ToUInt16(this.FBitsPerSample, 0);
        }

        public void SetBitsPerSample(ushort value)
        {
            this.FBitsPerSample = BitConverter.GetBytes(value);
        }

        /// <summary>
        /// Returns 1 only when FExStyle was never set, as after the parameterless constructor. The
        /// reading constructor pre-fills two zero bytes, so a file whose format block is not 18
        /// bytes reports 0 here.
        /// </summary>
        public ushort Unknown
        {
            get
            {
                if (this.FExStyle == null)
                {
                    return 1;
                }
                else
                {
                    return BitConverter.ToUInt16(this.FExStyle, 0);
                }
            }
            set
            {
                this.FExStyle = BitConverter.GetBytes(value);
            }
        }

        public string GetDataId()
        {
            return Encoding.Default.GetString(this.FDATA);
        }

        public void SetDataId(string value)
        {
            this.FDATA = Encoding.Default.GetBytes(value);
        }

        public uint GetDataSize()
        {
            return BitConverter.ToUInt32(this.FDataSize, 0);
        }

        public void SetDataSize(uint value)
        {
            this.FDataSize = BitConverter.GetBytes(value);
        }
        #endregion

        public WaveFile()
        {
        }

        /// <summary>
        /// Reads the fields in the fixed header order. Any read or decode failure writes the
        /// message to the console and rethrows, and the finally block closes the reader and stream.
        /// </summary>
        public WaveFile(string fileType)
        {
            FileStream ws = null;
            BinaryReader mr = null;

            try
            {
                FRIFF = new byte[4];
                FFileLength = new byte[4];
                FWAVE = new byte[4];
                FFmt = new byte[4];
                FBlockLen1 = new byte[4];
                FFormatTag = new byte[2];
                FChannels = new byte[2];
                FSamplesPerSec = new byte[4];
                FAvgBytesPerSec = new byte[4];
                FBlockAlign = new byte[2];
                FBitsPerSample = new byte[2];
                FExStyle = new byte[2];
                FDATA = new byte[4];
                FDataSize = new byte[4];
                FFilePath = fileType;

                ws = new FileStream(fileType, FileMode.Open, FileAccess.Read);
                mr = new BinaryReader(ws);

                FRIFF = mr.ReadBytes(4);
                FFileLength = mr.ReadBytes(4);
                FWAVE = mr.ReadBytes(4);
                FFmt = mr.ReadBytes(4);
                FBlockLen1 = mr.ReadBytes(4);
                FFormatTag = mr.ReadBytes(2);
                FChannels = mr.ReadBytes(2);
                FSamplesPerSec = mr.ReadBytes(4);
                FAvgBytesPerSec = mr.ReadBytes(4);
                FBlockAlign = mr.ReadBytes(2);
                FBitsPerSample = mr.ReadBytes(2);
                // Only a format size of exactly 18 reads the two extra bytes; any other size goes
                // straight on to the next chunk id.
                if (GetFormatSize() == 18)
                {
                    FExStyle = mr.ReadBytes(2);
                }
                FDATA = mr.ReadBytes(4);
                // On a match, eight bytes are read and discarded, and the next four bytes become
                // the data id. Only this second id is kept for Save.
                if (GetDataId() == (string)CryptoHelper.DecryptString(358))
                {
                    mr.ReadBytes(4);
                    mr.ReadBytes(4);
                    FDATA = mr.ReadBytes(4);
                }
                FDataSize = mr.ReadBytes(4);

                // Sample count is the data size halved, capped by the bytes actually left. For
                // example, a data size of 1000 with 600 bytes remaining gives 300 samples. An odd
                // size of 1001 gives 500, dropping the last byte.
                uint count = GetDataSize() / 2u;
                long available = (ws.Length - ws.Position) / 2;
                if (count > available)
                {
                    count = (uint)available;
                }
                FData = new short[count];
                int i = 0;
                while (i < count)
                {
                    FData[i] = mr.ReadInt16();
                    i++;
                }
                ws.Close();
                mr.Close();
            }
            catch (Exception lbl)
            {
                Console.Write(lbl.Message);
                throw;
            }
            finally
            {
                // Closed here too when reading fails; closing twice does nothing.
                mr?.Close();
                ws?.Close();
            }
        }

        /// <summary>
        /// Deletes any existing file at the path, then creates it anew. The header is written in
        /// the order the constructor reads it, followed by every stored sample.
        /// </summary>
        public bool Save(string text15)
        {
            FileStream ms = null;
            BinaryWriter mw = null;

            try
            {
                FileInfo fi = new FileInfo(text15);
                if (fi.Exists)
                {
                    fi.Delete();
                }
                ms = new FileStream(text15, FileMode.CreateNew);
                mw = new BinaryWriter(ms);
                mw.Seek(0, SeekOrigin.Begin);

                mw.Write(Encoding.Default.GetBytes(GetChunkId()));
                // Both size fields are written as stored, not recomputed from the sample array.
                // After SetSamples with a different length, call SetRiffSize and SetDataSize as
                // well, or the header will disagree with the samples.
                mw.Write(GetRiffSize());
                mw.Write(Encoding.Default.GetBytes(GetWaveId()));
                mw.Write(Encoding.Default.GetBytes(GetFmtId()));
                mw.Write(GetFormatSize());
                mw.Write(GetAudioFormat());
                mw.Write(GetChannels());
                mw.Write(GetSampleRate());
                mw.Write(GetByteRate());
                mw.Write(GetBlockAlign());
                mw.Write(GetBitsPerSample());
                // The two extra format bytes go out whenever the format block is 18 bytes, as they
                // were read, even when they are zero.
                if (GetFormatSize() == 18)
                {
                    mw.Write(Unknown);
                }
                mw.Write(Encoding.Default.GetBytes(GetDataId()));
                mw.Write(GetDataSize());

                int i = 0;
                while (i < GetSamples().Length)
                {
                    // BinaryWriter writes each short as two little-endian bytes.
                    mw.Write(GetSamples()[i]);
                    i++;
                }
                mw.Flush();
                ms.Close();
                mw.Close();
                return true;
            }
            catch (Exception lbl)
            {
                // Any failure, including a header field left null, is reported on the console and
                // returns false instead of throwing.
                Console.Write(lbl.Message);
                return false;
            }
            finally
            {
                ms?.Close();
            }
        }

        /// <summary>
        /// Both bounds are sample indices and the range includes both ends.
        /// </summary>
        public short[] ExtractSamples(uint starttime, uint endtime)
        {
            short[] newdata;

            // When the span is at least the array length, the stored array itself is returned
            // rather than a copy.
            if ((endtime - starttime) >= GetSamples().Length)
                return GetSamples();

            // For example, starttime 10 and endtime 19 give 10 samples, taken from indices 10
            // through 19.
            uint count = endtime - starttime + 1;
            newdata = new short[count];

            uint u = starttime;
            int i = 0;
            while (i < count)
            {
                newdata[i] = GetSamples()[u];
                u++;
                i++;
            }
            return newdata;
        }

        /// <summary>
        /// The path arrives as an object and is cast to string, so any other type throws
        /// InvalidCastException.
        /// </summary>
        public static AudioInformation ToAudioInformation(object filePath)
        {
            // Called before the file is opened, so nothing is read if this call throws.
            TrialChecker.EnforceExpiry();
            WaveFile wave = new WaveFile((string)filePath);
            // Each sample becomes two bytes in BitConverter's byte order, low byte first on
            // little-endian machines. For example, 300 samples fill 600 bytes.
            byte[] data = new byte[wave.GetSamples().Length * 2];
            for (int i = 0; i < wave.GetSamples().Length; i++)
            {
                byte[] temp = BitConverter.GetBytes(wave.GetSamples()[i]);
                data[2 * i] = temp[0];
                data[2 * i + 1] = temp[1];
            }

            // Channels, sample rate, bits per sample and format code are widened to int and passed
            // along with the packed bytes.
            return new AudioInformation((int)wave.GetChannels(), (int)wave.GetSampleRate(), (int)wave.GetBitsPerSample(), data, (int)wave.GetAudioFormat());
        }
    }
}
