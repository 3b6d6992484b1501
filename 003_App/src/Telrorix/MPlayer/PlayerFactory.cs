/*
 * Creates audio players and reads wave files by handing the arguments to
 * Audio.Playback.AudioPlayer and WaveIO.WaveFile. The static constructor calls
 * EmbeddedAssemblyLoader.EnsureInitialized before any member of the class is first used, so that
 * call comes before every player creation and every parse. The three-argument overload fills in
 * fixed format values.
 */
using RegistryTrial;



namespace Telrorix.MPlayer
{
    public static class PlayerFactory
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static IAudioPlayer CreateAudioPlayer(int speakerIndex, int sampleRate, int channelCount)
        {
            // Fixes 16 bits per sample and a 10-second buffer; callers that need other values use
            // the five-argument overload.
            return new global::Audio.Playback.AudioPlayer(speakerIndex, sampleRate, channelCount, 16, 10);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static IAudioPlayer CreateAudioPlayer(int speakerIndex, int sampleRate, int channelCount, int bitsNumber, int bufferSizeInSecs)
        {
            return new global::Audio.Playback.AudioPlayer(speakerIndex, sampleRate, channelCount, bitsNumber, bufferSizeInSecs);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static AudioInformation ParseWaveFile(string filePath) 
        {

            // ReadWaveFile returns object, so this cast throws InvalidCastException if
            // WaveFile.ToAudioInformation yields anything other than an AudioInformation.
            return (AudioInformation)ReadWaveFile(filePath);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static PlayerFactory()
        {
            // The runtime runs this once per application domain, before the first call to any of
            // the class's methods.
            RunShutdownHook();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ReadWaveFile(object filePath)
        {
            return global::WaveIO.WaveFile.ToAudioInformation(filePath);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RunShutdownHook()
        {
            global::App.Embedded.EmbeddedAssemblyLoader.EnsureInitialized();
        }
    }
}
