using System;
using Telrorix.MPlayer;

// Reads a wave file and plays it, printing what it found or why it was refused.
// Usage: mono MPlayerExample.exe in.wav
class Program
{
    static void Main(string[] args)
    {
        try
        {
            AudioInformation info = PlayerFactory.ParseWaveFile(args[0]);
            Console.WriteLine(info.SampleRate + " Hz, " + info.ChannelCount + " channels, " + info.BitsNumber + " bits, " + info.GetTimeInMsecs() + " ms");
            using (IAudioPlayer player = PlayerFactory.CreateAudioPlayer(0, info.SampleRate, info.ChannelCount))
            {
                player.Play(info.AudioData);
                Console.WriteLine(player.FrameCountInQueue + " frames queued");
            }
        }
        catch (Exception refusal)
        {
            Console.WriteLine("refused: " + refusal.GetType().Name + ": " + refusal.Message);
        }
    }
}
