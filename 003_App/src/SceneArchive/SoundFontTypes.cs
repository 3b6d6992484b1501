using System;
using System.Collections.Generic;
using System.IO;
using App.Records;
using App.Serialization.Core;
using Trees.Model;

namespace App.Serialization.Core
{
    /// <summary>
    /// A codec of fixed-size records; what Read gives is kept in items.
    /// </summary>
    internal abstract class RecordCodec<T>
    {
        protected List<T> items = new List<T>();

        public abstract T Read(BinaryReader reader);

        public abstract void Write(BinaryWriter writer, T item);

        /// <summary>The byte length of one record.</summary>
        public abstract int Length { get; }
    }
}

namespace App.Zones
{
    /// <summary>A zone: its first generator and modulator, and those it ends up holding.</summary>
    internal class VersionInfo
    {
        internal ushort generatorIndex;
        internal ushort modulatorIndex;
        public App.Generators.BindingInfo[] Generators;
        public TreeNode[] Modulators;
    }
}

namespace App.Instruments
{
    /// <summary>An instrument: its name, first zone (kind), last zone (index) and its zones.</summary>
    internal class ResourceNode
    {
        private App.Zones.VersionInfo[] children;
        internal ushort kind;
        internal ushort index;

        public string Name { get; set; }

        public void SetChildren(App.Zones.VersionInfo[] zones)
        {
            children = zones;
        }

        public App.Zones.VersionInfo[] GetChildren()
        {
            return children;
        }
    }
}

namespace App.Generators
{
    /// <summary>A generator: its kind and 16-bit amount, and the sample or instrument it names.</summary>
    internal class BindingInfo
    {
        public ushort Kind;
        public ushort Amount;
        public object Target;
    }

    /// <summary>The generator records (4 bytes each), then the samples and instruments they name.</summary>
    internal class ClipList : RecordCodec<BindingInfo>
    {
        // Generator kinds whose amount is an instrument index and a sample index.
        private const ushort InstrumentKind = 41;
        private const ushort SampleKind = 53;

        public override int Length => 4;

        public override BindingInfo Read(BinaryReader reader)
        {
            BindingInfo binding = new BindingInfo { Kind = reader.ReadUInt16(), Amount = reader.ReadUInt16() };
            items.Add(binding);
            return binding;
        }

        public override void Write(BinaryWriter writer, BindingInfo item)
        {
        }

        public void Load(RecordHeader[] samples)
        {
            Link(SampleKind, samples);
        }

        public void Load(App.Instruments.ResourceNode[] instruments)
        {
            Link(InstrumentKind, instruments);
        }

        private void Link(ushort kind, Array targets)
        {
            foreach (BindingInfo binding in items)
            {
                if (binding.Kind == kind && binding.Amount < targets.Length)
                {
                    binding.Target = targets.GetValue(binding.Amount);
                }
            }
        }

        /// <summary>The generators, the closing record left out.</summary>
        public BindingInfo[] GetGenerators()
        {
            return items.GetRange(0, Math.Max(0, items.Count - 1)).ToArray();
        }
    }
}

namespace App.Zones
{
    /// <summary>The zone records (4 bytes each), then each zone's generators and modulators.</summary>
    internal class AtlasLoader : RecordCodec<App.Zones.VersionInfo>
    {
        public override int Length => 4;

        public override App.Zones.VersionInfo Read(BinaryReader reader)
        {
            App.Zones.VersionInfo zone = new App.Zones.VersionInfo { generatorIndex = reader.ReadUInt16(), modulatorIndex = reader.ReadUInt16() };
            items.Add(zone);
            return zone;
        }

        public override void Write(BinaryWriter writer, App.Zones.VersionInfo item)
        {
        }

        /// <summary>Each zone takes the modulators and generators from its own up to the next zone's.</summary>
        public void Load(TreeNode[] modulators, App.Generators.BindingInfo[] generators)
        {
            for (int i = 0; i + 1 < items.Count; i++)
            {
                items[i].Modulators = Slice(modulators, items[i].modulatorIndex, items[i + 1].modulatorIndex);
                items[i].Generators = Slice(generators, items[i].generatorIndex, items[i + 1].generatorIndex);
            }
        }

        private static T[] Slice<T>(T[] all, int start, int end)
        {
            end = Math.Min(end, all.Length);
            T[] part = new T[Math.Max(0, end - start)];
            Array.Copy(all, start, part, 0, part.Length);
            return part;
        }

        /// <summary>The zones, the closing record left out.</summary>
        public App.Zones.VersionInfo[] GetZones()
        {
            return items.GetRange(0, Math.Max(0, items.Count - 1)).ToArray();
        }
    }
}

namespace App.Segments
{
    /// <summary>A preset: name, number, bank and its zones.</summary>
    internal class Segment
    {
        public string Name;
        public ushort Number;
        public ushort Bank;
        internal ushort zoneIndex;
        public App.Zones.VersionInfo[] Zones;

        public override string ToString() => Bank + "-" + Number + " " + Name;
    }

    /// <summary>The preset header records (38 bytes each), then each preset's zones.</summary>
    internal class SegmentSerializer : RecordCodec<Segment>
    {
        public override int Length => 38;

        public override Segment Read(BinaryReader reader)
        {
            Segment segment = new Segment { Name = NAudio.Utils.ByteEncoding.Instance.GetString(reader.ReadBytes(20)).TrimEnd('\0') };
            segment.Number = reader.ReadUInt16();
            segment.Bank = reader.ReadUInt16();
            segment.zoneIndex = reader.ReadUInt16();
            reader.ReadBytes(12);
            items.Add(segment);
            return segment;
        }

        public override void Write(BinaryWriter writer, Segment item)
        {
        }

        /// <summary>Each preset takes the zones from its own index up to the next preset's.</summary>
        public void BuildRanges(App.Zones.VersionInfo[] zones)
        {
            for (int i = 0; i + 1 < items.Count; i++)
            {
                int end = Math.Min(items[i + 1].zoneIndex, zones.Length);
                items[i].Zones = new App.Zones.VersionInfo[Math.Max(0, end - items[i].zoneIndex)];
                Array.Copy(zones, items[i].zoneIndex, items[i].Zones, 0, items[i].Zones.Length);
            }
        }

        /// <summary>The presets, the closing record left out.</summary>
        public Segment[] GetSegments()
        {
            return items.GetRange(0, Math.Max(0, items.Count - 1)).ToArray();
        }
    }
}

namespace App.Hashing
{
    internal static class HashUtil
    {
        /// <summary>FNV-1a over the string's characters, as a string switch hashes its labels.</summary>
        internal static uint ComputeStringHash(string s)
        {
            uint hash = 2166136261;
            foreach (char c in s ?? "")
            {
                hash = (c ^ hash) * 16777619;
            }
            return hash;
        }
    }
}

namespace App.Packing
{
    /// <summary>A modulator source: its 16 bits.</summary>
    internal class PackedHeader
    {
        public readonly ushort Raw;

        public PackedHeader(ushort raw)
        {
            Raw = raw;
        }
    }
}
