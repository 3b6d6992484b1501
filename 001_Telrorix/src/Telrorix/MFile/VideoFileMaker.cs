using BinaryFrameWriting;
using System;
using System.Drawing;
using SampleStorage;

namespace Telrorix.MFile
{
    /// <summary>
    /// 视频文件生成器，创建mpeg视频或audio/video视频。
    /// 禁止调用任何非视频文件生成相关的函数或属性。
    /// 开发前请务必浏览《VideoMakerDemo：视频生成器Demo》
    /// </summary>
    public class VideoFileMaker : BaseMaker
    {
        /// <summary>
        /// True (the default): the maker disposes each frame once it is encoded or dropped.
        /// </summary>
        public bool AutoDisposeVideoFrame
        {
            get { return autoDisposeVideoFrame; }
            set
            {
                autoDisposeVideoFrame = value;
                if (Target != null)
                {
                    Target.AutoDispose = value;
                }
            }
        }

        /// <summary>
        /// 初始化视频文件（MPEGCODEC + PCM)
        /// </summary>
        /// <param name="filePath">目标文件路径</param>
        /// <param name="videoWidth">视频画面的宽</param>
        /// <param name="videoHeight">视频画面的高</param>
        /// <param name="videoFrameRate">视频的帧率</param>
        /// <param name="videoQuality">视频的画质</param>
        /// <param name="audioSampleRate">音频采样率</param>
        /// <param name="audioChannelCount">音频通道数</param>
        public void Initialize(String filePath, int videoWidth, int videoHeight, int videoFrameRate, VideoQuality videoQuality, int audioSampleRate, int audioChannelCount)
        {
            // This overload fixes the codec pair to MPEG4 with PcmWav and always turns audio sync
            // on.
            Initialize(filePath, VideoCodecType.MPEG4, videoWidth, videoHeight, videoFrameRate, videoQuality, AudioCodecType.PcmWav, audioSampleRate, audioChannelCount, true);
        }

        /// <summary>
        /// 初始化视频文件（MPEG4_30 + PCM）
        /// </summary>
        /// <param name="filePath">目标文件路径</param>
        /// <param name="videoWidth">视频画面的宽</param>
        /// <param name="videoHeight">视频画面的高</param>
        /// <param name="videoFrameRate">视频的帧率</param>
        /// <param name="audioSampleRate">音频采样率</param>
        /// <param name="audioChannelCount">音频通道数</param>
        public void Initialize(String filePath, int videoWidth, int videoHeight, int videoFrameRate, int audioSampleRate, int audioChannelCount)
        {
            // This overload uses the same codecs as the one above, adds High, and keeps
            // audio sync on.
            Initialize(filePath, VideoCodecType.MPEG4, videoWidth, videoHeight, videoFrameRate, VideoQuality.High, AudioCodecType.PcmWav, audioSampleRate : audioSampleRate, audioChannelCount:audioChannelCount, autoSyncToAudio:true);
        }

        /// <summary>
        /// 初始化视频文件（Microsoft MPEG-C + MPEG4_30 + PCM）
        /// </summary>
        /// <param name="filePath">目标文件路径</param>
        /// <param name="videoWidth">视频画面的宽</param>
        /// <param name="videoHeight">视频画面的高</param>
        /// <param name="videoFrameRate">视频的帧率</param>
        /// <param name="videoQuality">视频的画质</param>
        /// <param name="audioSampleRate">音频采样率</param>
        /// <param name="audioChannelCount">音频通道数</param>
        /// <param name="autoSyncToAudio">视频画面根据音频进度尽可能地自动同步</param>
        public void Initialize(String filePath, int videoWidth, int videoHeight, int videoFrameRate, VideoQuality videoQuality, int audioSampleRate, int audioChannelCount, bool autoSyncToAudio)
        {
            // The same as the first overload, except that the caller decides whether the picture
            // follows the audio.
            Initialize(filePath, VideoCodecType.MPEG4, videoWidth, videoHeight, videoFrameRate, videoQuality, AudioCodecType.PcmWav, audioSampleRate, audioChannelCount, autoSyncToAudio);
        }

         /// <summary>
        /// 初始化视频文件
        /// </summary>
        /// <param name="filePath">目标文件路径</param>
        /// <param name="videoCodec">视频编码器类型</param>
        /// <param name="videoWidth">视频画面的宽</param>
        /// <param name="videoHeight">视频画面的高</param>
        /// <param name="videoFrameRate">视频的帧率</param>
        /// <param name="videoQuality">视频的画质</param>
        /// <param name="audioCodec">音频编码器类型</param>
        /// <param name="audioSampleRate">音频采样率</param>
        /// <param name="audioChannelCount">音频通道数</param>
        /// <param name="autoSyncToAudio">视频画面根据音频进度尽可能地自动同步</param>
        public void Initialize(String filePath, VideoCodecType videoCodec, int videoWidth, int videoHeight, int videoFrameRate, VideoQuality videoQuality, AudioCodecType audioCodec, int audioSampleRate, int audioChannelCount, bool autoSyncToAudio)
        {
            // This is filled only by CreatePreInitialize, through its out parameter.
            VideoFileMakerInfo vfmkinfo ;

            // Size, frame rate, sample rate and channel count are passed by ref, so the values
            // given to base.Initialize are those left after this call, which may differ from the
            // caller's. It must run first, because vfmkinfo has no value until it returns.
            CreatePreInitialize(filePath, ref videoWidth, ref videoHeight, ref videoFrameRate,videoQuality, ref audioSampleRate, ref audioChannelCount, out vfmkinfo, autoSyncToAudio: autoSyncToAudio);

            // The codec choices go straight to the base class and are not carried in vfmkinfo.
            base.Initialize(vfmkinfo, videoCodec, audioCodec); 
        }

        /// <summary>
        /// 添加视频帧
        /// </summary>
        public  void AddVideoFrame(Bitmap frame)
        {
            // A null timestamp leaves the timing of this frame to the base class, for example the
            // frame rate or audio sync chosen at initialization.
            base.AddVideoFrame(frame, null);
        }

        /// <summary>
        /// 添加视频帧
        /// </summary>
        /// <param name="timeStamp">画面在原视频中的offset时间偏移</param>
        public void AddVideoFrame(Bitmap frame, TimeSpan timeStamp)
        {
            // The timestamp is the frame's offset in the source video, not a wall-clock time.
            base.AddVideoFrame(frame, timeStamp);
        }
        /// <summary>
        /// 添加音频数据（由VideoCapture.AudioSampleCaptured事件获得）
        /// </summary>
        public  void AddAudioFrame(byte[] audioframe)
        {
            // The block is passed on as raw bytes, so it has to match the sample rate and channel
            // count given at initialization.
            base.AddAudioFrame(audioframe);
        }

        /// <summary>
        /// 完成视频文件的导出（剩余的数据全部导出）
        /// </summary>
        public void Flush()
        {
            // Call this once after the last frame and audio block, so that any data still held is
            // written out to the file.
            base.Flush();
        }
    }
}
