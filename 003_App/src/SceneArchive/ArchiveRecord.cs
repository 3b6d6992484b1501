/*
 * Builds an archive record from a ResourceEntry and links its nine section holders. The
 * constructor checks the entry's leading tag, then reads child entries until none remain, sending
 * each to one holder chosen by its name; an unknown name throws InvalidDataException. After
 * reading, fixed linking steps pass results forward: the header list loads the secondary clips,
 * then the secondary atlas, page records, primary clips and primary atlas, and finally segment
 * ranges. The public getters and ToString read the linked segments, page records and headers. The
 * static helpers cast their object arguments and make one call each.
 */
using System.IO;
using System.Reflection.Emit;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using App.Bootstrap;
using App.Embedded;
using App.Records;
using App.Segments;
using App.Serialization.Core;
using App.Serialization.Formatters;
using App.Generators;
using Archive.Lookup;
using Pages.Codec;
using ResourceArchive;
using Trees.Codec;
using Trees.Model;
using App.Instruments;
using App.Hashing;
using App.Zones;

namespace SceneArchive
{
    internal partial class ArchiveRecord
    {
        /// <summary>
        /// Filled from its named section, then given ranges from the primary atlas zones in the
        /// last linking step.
        /// </summary>
        private SegmentSerializer segments;

        /// <summary>
        /// Loaded from the primary tree nodes and the primary clip generators; its zones feed the
        /// segment ranges.
        /// </summary>
        private AtlasLoader primaryAtlas;

        private TreeNodeSerializer primaryTree;

        /// <summary>
        /// Loaded from the page records, so it can only be linked after the pages have been filled.
        /// </summary>
        private ClipList primaryClips;

        /// <summary>
        /// Filled from the secondary atlas zones; its records load the primary clips and are
        /// returned by GetLayers.
        /// </summary>
        private PageRecordSerializer pages;

        /// <summary>
        /// Loaded from the secondary tree nodes and the secondary clip generators; its zones fill
        /// the page records.
        /// </summary>
        private AtlasLoader secondaryAtlas;

        private TreeNodeSerializer secondaryTree;

        /// <summary>
        /// Loaded from the header list, which makes it the first holder linked after reading.
        /// </summary>
        private ClipList secondaryClips;

        /// <summary>
        /// Its record list starts the linking chain, and RemoveLast is called on it after all other
        /// links are done.
        /// </summary>
        private RecordFormatter headers;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ArchiveRecord(ResourceEntry reader)
        {
            InitializeDefaults();
            segments = new SegmentSerializer();
            primaryAtlas = new AtlasLoader();
            primaryTree = new TreeNodeSerializer();
            primaryClips = new ClipList();
            pages = new PageRecordSerializer();
            secondaryAtlas = new AtlasLoader();
            secondaryTree = new TreeNodeSerializer();
            secondaryClips = new ClipList();
            headers = new RecordFormatter();
            // InitializeInstance runs only after all nine section holders exist, so it sees none
            // of them as null.
            InitializeInstance(this);

            // The tag read from the reader must equal the expected text exactly, and a mismatch
            // puts the found tag in the message.
            string tag = (string)ReadSource(reader);
            if (IsDifferent(tag, LookupText(19594)))
            {
                throw new InvalidDataException((string)FormatMessage(LookupText(19606), tag));
            }

            ResourceEntry entry;
            // ReadNext returning null ends the loop; with no child entries, every holder stays as
            // the constructor left it before linking.
            while ((entry = (ResourceEntry)ReadRecord(reader)) != null)
            {
                string name = (string)ReadText(entry);
                // Each section accepts either of two names, and the comparison is ordinal and
                // case-sensitive. If a name repeats, the same holder receives ReadRecords again.
                if (IsSameText(name, LookupText(19718)) || IsSameText(name, LookupText(19730)))
                {
                    entry.ReadRecords(primaryTree);
                }
                else if (IsSameText(name, LookupText(19814)) || IsSameText(name, LookupText(19826)))
                {
                    entry.ReadRecords(secondaryTree);
                }
                else if (IsSameText(name, LookupText(19778)) || IsSameText(name, LookupText(19766)))
                {
                    entry.ReadRecords(pages);
                }
                else if (IsSameText(name, LookupText(19670)) || IsSameText(name, LookupText(19682)))
                {
                    entry.ReadRecords(segments);
                }
                else if (IsSameText(name, LookupText(19838)) || IsSameText(name, LookupText(19850)))
                {
                    entry.ReadRecords(secondaryClips);
                }
                else if (IsSameText(name, LookupText(19742)) || IsSameText(name, LookupText(19754)))
                {
                    entry.ReadRecords(primaryClips);
                }
                else if (IsSameText(name, LookupText(19802)) || IsSameText(name, LookupText(19790)))
                {
                    entry.ReadRecords(secondaryAtlas);
                }
                else if (IsSameText(name, LookupText(19694)) || IsSameText(name, LookupText(19706)))
                {
                    entry.ReadRecords(primaryAtlas);
                }
                else if (IsSameText(name, LookupText(19874)) || IsSameText(name, LookupText(19862)))
                {
                    entry.ReadRecords(headers);
                }
                else
                {
                    // An unmatched name stops construction, so no partly read record is returned.
                    throw new InvalidDataException((string)FormatMessage(LookupText(18780), ReadText(entry)));
                }
            }

            // Each step reads what an earlier step produced. Headers load the secondary clips, and
            // those clips' generators go into the secondary atlas. The atlas zones fill the pages,
            // the pages load the primary clips, and the primary atlas zones set the segment
            // ranges. Moving a step ahead of its input would link it to holders that have not yet
            // been loaded.
            LoadClips(secondaryClips, ReadEntryList(headers));
            LoadAtlas(secondaryAtlas, ReadHeaders(secondaryTree), ReadClips(secondaryClips));
            ApplyLabels(pages, ReadAtlas(secondaryAtlas));
            LoadLayers(primaryClips, ReadLabels(pages));
            LoadAtlas(primaryAtlas, ReadHeaders(primaryTree), ReadClips(primaryClips));
            ApplySections(segments, ReadAtlas(primaryAtlas));
            // Runs after the header list has already been handed to the secondary clips, so only
            // later readers such as GetEntries see the list after RemoveLast.
            FinishEntries(headers);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Segment[] GetSections()
        {
            // Gives the segments after BuildRanges has run in the constructor.
            return (Segment[])ReadSections(segments);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ResourceNode[] GetLayers()
        {
            // Returns the page records, the data the primary clip list was loaded from.
            return (ResourceNode[])ReadLabels(pages);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RecordHeader[] GetEntries()
        {
            // Reads the header list after RemoveLast was applied in the constructor.
            return (RecordHeader[])ReadEntryList(headers);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Writes one heading, each segment with a shared format text, a second heading and
            // then each page record. Empty arrays leave only the two headings.
            AppendText(stringBuilder, LookupText(19886));
            Segment[] array = (Segment[])ReadSections(segments);
            for (int num = 0; num < array.Length; num++)
            {
                AppendFormatted(stringBuilder, LookupText(4060), array[num]);
            }
            AppendText(stringBuilder, LookupText(19924));
            ResourceNode[] array2 = (ResourceNode[])ReadLabels(pages);
            for (int num2 = 0; num2 < array2.Length; num2++)
            {
                AppendFormatted(stringBuilder, LookupText(4060), array2[num2]);
            }
            return stringBuilder.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static ArchiveRecord()
        {
            // Runs EmbeddedAssemblyLoader.EnsureInitialized before any constructor or static
            // helper of this class is used.
            InitializeTables();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeDefaults()
        {
            Bootstrapper.NoOp();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadSource(object entry)
        {
            return ((ResourceEntry)entry).ReadTag();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LookupText(int id)
        {
            // Every text this class compares or formats comes from CryptoHelper.DecryptString by
            // numeric id.
            return CryptoHelper.DecryptString(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsDifferent(object e, object o)
        {
            // String inequality by value; two nulls count as equal, and null differs from any
            // non-null string.
            return (string)e != (string)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatMessage(object format, object arg0)
        {
            // The found value is placed into the looked-up format, so that format must contain a
            // {0} item or string.Format ignores the value.
            return string.Format((string)format, arg0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadText(object entry)
        {
            return ((ResourceEntry)entry).Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static uint HashName(object s)
        {
            return HashUtil.ComputeStringHash((string)s);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsSameText(object b, object n)
        {
            // Ordinal, case-sensitive equality, so two names that differ only in case do not
            // match.
            return (string)b == (string)n;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadRecord(object entry)
        {
            return ((ResourceEntry)entry).ReadNext();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadEntryList(object formatter)
        {
            // Like the other helpers, it casts its argument, so passing the wrong holder type
            // throws InvalidCastException.
            return ((RecordFormatter)formatter).GetRecords();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LoadClips(object clipList, object recordHeaders)
        {
            ((ClipList)clipList).Load((RecordHeader[])recordHeaders);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadHeaders(object treeSerializer)
        {
            return ((TreeNodeSerializer)treeSerializer).Nodes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadClips(object clipList)
        {
            // The generators are passed to LoadAtlas as BindingInfo[], so the cast there must
            // hold.
            return ((ClipList)clipList).GetGenerators();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LoadAtlas(object atlasLoader, object nodes, object bindings)
        {
            ((AtlasLoader)atlasLoader).Load((TreeNode[])nodes, (BindingInfo[])bindings);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadAtlas(object atlasLoader)
        {
            // The zones are cast to VersionInfo[] by both ApplyLabels and ApplySections.
            return ((AtlasLoader)atlasLoader).GetZones();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyLabels(object pageSerializer, object versions)
        {
            ((PageRecordSerializer)pageSerializer).FillChunks((VersionInfo[])versions);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadLabels(object pageSerializer)
        {
            return ((PageRecordSerializer)pageSerializer).Records;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LoadLayers(object clipList, object nodes)
        {
            ((ClipList)clipList).Load((ResourceNode[])nodes);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplySections(object segmentSerializer, object versions)
        {
            ((SegmentSerializer)segmentSerializer).BuildRanges((VersionInfo[])versions);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FinishEntries(object e)
        {
            ((RecordFormatter)e).RemoveLast();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadSections(object segmentSerializer)
        {
            return ((SegmentSerializer)segmentSerializer).GetSegments();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AppendText(object builder, object value)
        {
            return ((StringBuilder)builder).Append((string)value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AppendFormatted(object builder, object format, object arg0)
        {
            // Unlike AppendText, this passes the value through a format, so each item is written
            // using the format text's placeholders.
            return ((StringBuilder)builder).AppendFormat((string)format, arg0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeTables()
        {
            EmbeddedAssemblyLoader.EnsureInitialized();
        }
    }
}
