// The hooks that these partial classes call on each new instance from their constructors, and
// the start-up hooks that the static constructors call. None of them has any work to do.
namespace App.Bootstrap
{
    /// <summary>
    /// These hooks are kept as empty bodies because the constructors and static constructors call
    /// them. Removing one breaks its caller.
    /// </summary>
    internal static class Bootstrapper
    {
        internal static void NoOp() { }
    }
}

namespace App.Embedded
{
    internal static class EmbeddedAssemblyLoader
    {
        /// <summary>
        /// Called from static constructors. It has nothing to set up.
        /// </summary>
        internal static void EnsureInitialized() { }
    }
}

namespace ResourceReaders
{
    partial class EntryPayload
    {
        /// <summary>
        /// Each class's hook takes the new instance as object and ignores it. Most are named
        /// InitializeInstance.
        /// </summary>
        static void InitializeInstance(object instance) { }
    }
}

namespace AudioSampleConversion
{
    partial class SampleConverter
    {
        static void InitializeInstance(object instance) { }
    }
}

namespace AudioChannelModel
{
    partial class AudioChannelInfo
    {
        static void InitializeInstance(object instance) { }
    }
}

namespace ComInteropSampling
{
    partial class SampleReader
    {
        static void InitializeInstance(object instance) { }
    }
}

namespace SceneArchive
{
    partial class ArchiveRecord
    {
        static void InitializeInstance(object instance) { }
    }
}

namespace Audio.Playback
{
    partial class AudioPlayer
    {
        static void InitializeInstance(object instance) { }
    }
}

namespace App.Events
{
    partial class ExceptionEventArgs
    {
        /// <summary>
        /// Named Register here, unlike the others, and it does nothing either.
        /// </summary>
        static void Register(object instance) { }
    }
}

namespace App.Sorting
{
    partial class KeyComparer
    {
        static void InitializeInstance(object instance) { }
    }
}

namespace App.Diagnostics
{
    partial class AssertHelper
    {
        static void InitializeInstance(object instance) { }
    }
}

namespace App.Serialization.Pairs
{
    partial class ShortPair
    {
        static void InitializeInstance(object instance) { }
    }
}

namespace App.Serialization.PairFormatters
{
    partial class ShortPairFormatter
    {
        static void InitializeInstance(object instance) { }
    }
}

namespace App.Serialization.Formatters
{
    partial class RecordFormatter
    {
        static void InitializeInstance(object instance) { }
    }
}

namespace ResourceArchive
{
    partial class ResourceEntry
    {
        static void InitializeInstance(object instance) { }
    }
}

namespace App.Records
{
    partial class RecordHeader
    {
        static void InitializeInstance(object instance) { }
    }
}

namespace ComObjectWrapping
{
    partial class ComObjectHandle
    {
        static void InitializeInstance(object instance) { }
    }
}

namespace Tagging.Id3v2
{
    partial class Id3v2Tag
    {
        /// <summary>
        /// Named AttachInstance, with the same empty body as the rest.
        /// </summary>
        static void AttachInstance(object instance) { }
    }
}
