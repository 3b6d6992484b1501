/*
 * Orders MIDI field records by absolute time. When two times tie, binary elements are re-keyed: an
 * end-of-track kind moves to the very end and any other kind to the very front. Records that are
 * not binary elements keep their time, so they sit between these two groups.
 */
using System; using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace App.Sorting {
    internal partial class KeyComparer : IComparer<Midi.Base.FieldRecord> {
        private const NAudio.Midi.MetaEventType TrailingKind = NAudio.Midi.MetaEventType.EndTrack;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(Midi.Base.FieldRecord e, Midi.Base.FieldRecord o) {
            long leftKey = GetKey(e);
            long rightKey = GetKey(o);
            // Example: at time 480, an EndTrack element becomes long.MaxValue and sorts after a
            // plain record still keyed 480. A non-EndTrack element becomes long.MinValue and sorts
            // before it. Two EndTrack elements compare equal.
            if (leftKey == rightKey) {
                var left = e as global::Serialization.Elements.BinaryElement;
                var right = o as global::Serialization.Elements.BinaryElement;
                if (left != null)
                    leftKey = GetTokenKind(left) == TrailingKind ? long.MaxValue : long.MinValue;

                if (right != null)
                    rightKey = GetTokenKind(right) == TrailingKind ? long.MaxValue : long.MinValue;
            }

            return leftKey.CompareTo(rightKey);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public KeyComparer() {
            InitializeDependencies();
            InitializeInstance(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static KeyComparer() {
            InitializeStatics();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static long GetKey(object e) {
            // The cast throws if the argument is not a FieldRecord.
            return ((Midi.Base.FieldRecord)e).GetAbsoluteTime();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static NAudio.Midi.MetaEventType GetTokenKind(object e) {
            // Compare calls this only after its `as` check succeeds.
            return ((global::Serialization.Elements.BinaryElement)e).Kind;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeDependencies() {
            App.Bootstrap.Bootstrapper.NoOp();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeStatics() {
            App.Embedded.EmbeddedAssemblyLoader.EnsureInitialized();
        }
    }
}
