// Stand-in for the mDCM DICOM library: only the members that Form1 calls.
// Reading the file, the tag names and the UID names are handed on to GDCM's C# binding (gdcm-sharp).
using System.Collections.Generic;

namespace Dicom
{
    /// <summary>
    /// Imitates mDCM's reading classes on top of GDCM: Load reads the file with a gdcm.Reader and
    /// wraps its data set in a DcmDataset, which turns each top-level element into a DcmItem whose
    /// kind Create picks from the element's VR, taking the dictionary's VR when the file gives
    /// none. An item sequence builds a nested DcmDataset for each item, and these share the
    /// parent's StringFilter and Reader. Every value read as text comes from the filter, with
    /// trailing spaces and NULs trimmed.
    /// </summary>
    public enum DicomUidType { Unknown, Known }

    public class DicomUID
    {
        public readonly string UID;
        public readonly string Description;
        public readonly DicomUidType Type;

        public DicomUID(string uid)
        {
            UID = uid;
            gdcm.UIDs names = new gdcm.UIDs();
            Type = names.SetFromUID(uid) ? DicomUidType.Known : DicomUidType.Unknown;
            Description = Type == DicomUidType.Known ? names.GetName() : "";
        }
    }
}

namespace Dicom.Data
{
    public enum DicomReadOptions { Default }

    public class DicomFileFormat
    {
        public DcmDataset Dataset;

        // A file that GDCM can't read as DICOM leaves an empty data set.
        public void Load(string path, DicomReadOptions options)
        {
            gdcm.Reader reader = new gdcm.Reader();
            reader.SetFileName(path);
            gdcm.StringFilter filter = new gdcm.StringFilter();
            filter.SetFile(reader.GetFile());
            Dataset = new DcmDataset(reader.Read() ? reader.GetFile().GetDataSet() : new gdcm.DataSet(), filter, reader);
        }
    }

    public class DcmDataset
    {
        private readonly gdcm.DataSet dataset;
        private readonly gdcm.StringFilter filter;
        private readonly gdcm.Reader reader; // keeps GDCM's file, which the elements point into, alive
        public readonly List<DcmItem> Elements = new List<DcmItem>();

        internal DcmDataset(gdcm.DataSet dataset, gdcm.StringFilter filter, gdcm.Reader reader)
        {
            this.dataset = dataset;
            this.filter = filter;
            this.reader = reader;
            gdcm.CSharpDataSet cursor = new gdcm.CSharpDataSet(dataset);
            for (cursor.Start(); !cursor.IsAtEnd(); cursor.Next())
            {
                Elements.Add(DcmItem.Create(new gdcm.DataElement(cursor.GetCurrent()), this));
            }
        }

        public string GetString(DicomTag tag, string defaultValue)
        {
            gdcm.Tag t = new gdcm.Tag(tag.Group, tag.Element);
            return dataset.FindDataElement(t) ? Text(dataset.GetDataElement(t)) : defaultValue;
        }

        // The value as text, without DICOM's trailing padding.
        internal string Text(gdcm.DataElement de)
        {
            return filter.ToString(de).TrimEnd(' ', '\0');
        }

        internal DcmDataset Nested(gdcm.DataSet nested)
        {
            return new DcmDataset(nested, filter, reader);
        }
    }

    public static class DicomTags
    {
        public static readonly DicomTag Modality = new DicomTag(0x0008, 0x0060);
        public static readonly DicomTag PatientID = new DicomTag(0x0010, 0x0020);
        public static readonly DicomTag PatientsName = new DicomTag(0x0010, 0x0010);
        public static readonly DicomTag StudyDate = new DicomTag(0x0008, 0x0020);
        public static readonly DicomTag StudyTime = new DicomTag(0x0008, 0x0030);
        public static readonly DicomTag AcquisitionDeviceProcessingDescription = new DicomTag(0x0018, 0x1400);
        public static readonly DicomTag BodyPartExamined = new DicomTag(0x0018, 0x0015);
    }

    public class DicomTag
    {
        public readonly ushort Group;
        public readonly ushort Element;

        public DicomTag(ushort group, ushort element)
        {
            Group = group;
            Element = element;
        }

        public DicomDictionaryEntry Entry
        {
            get { return new DicomDictionaryEntry(Dictionary(new gdcm.Tag(Group, Element)).GetName() ?? ""); }
        }

        internal static gdcm.DictEntry Dictionary(gdcm.Tag tag)
        {
            return gdcm.Global.GetInstance().GetDicts().GetDictEntry(tag);
        }
    }

    public class DicomDictionaryEntry
    {
        public readonly string Name;

        public DicomDictionaryEntry(string name)
        {
            Name = name;
        }
    }

    public sealed class DicomVR
    {
        public static readonly DicomVR OB = new DicomVR("OB");
        public static readonly DicomVR OW = new DicomVR("OW");
        public readonly string VR;

        private DicomVR(string vr)
        {
            VR = vr;
        }

        internal static DicomVR Lookup(string vr)
        {
            return vr == "OB" ? OB : vr == "OW" ? OW : new DicomVR(vr);
        }
    }

    public class DcmItem
    {
        public readonly DicomTag Tag;
        protected readonly gdcm.DataElement element;
        protected readonly DcmDataset owner;

        protected DcmItem(gdcm.DataElement element, DcmDataset owner)
        {
            this.element = element;
            this.owner = owner;
            gdcm.Tag t = element.GetTag();
            Tag = new DicomTag(t.GetGroup(), t.GetElement());
        }

        internal static DcmItem Create(gdcm.DataElement de, DcmDataset owner)
        {
            gdcm.VR.VRType vr = de.GetVR();
            if (vr == gdcm.VR.VRType.INVALID) // implicit VR: the dictionary's
                vr = DicomTag.Dictionary(de.GetTag()).GetVR();
            if (de.GetSequenceOfFragments() != null)
                return new DcmFragmentSequence(de, owner);
            if (vr == gdcm.VR.VRType.SQ)
                return new DcmItemSequence(de, owner);
            if (vr == gdcm.VR.VRType.UI)
                return new DcmUniqueIdentifier(de, owner, vr);
            return new DcmElement(de, owner, vr);
        }
    }

    public class DcmElement : DcmItem
    {
        public readonly DicomVR VR;

        internal DcmElement(gdcm.DataElement element, DcmDataset owner, gdcm.VR.VRType vr) : base(element, owner)
        {
            VR = DicomVR.Lookup(gdcm.VR.GetVRString(vr));
        }

        public uint Length
        {
            get { return element.GetVL(); }
        }

        public string GetValueString()
        {
            return owner.Text(element);
        }
    }

    public class DcmUniqueIdentifier : DcmElement
    {
        internal DcmUniqueIdentifier(gdcm.DataElement element, DcmDataset owner, gdcm.VR.VRType vr) : base(element, owner, vr) { }

        public DicomUID GetUID()
        {
            return new DicomUID(GetValueString());
        }
    }

    public class DcmItemSequenceItem
    {
        public readonly DcmDataset Dataset;

        internal DcmItemSequenceItem(DcmDataset dataset)
        {
            Dataset = dataset;
        }
    }

    public class DcmItemSequence : DcmItem
    {
        public readonly List<DcmItemSequenceItem> SequenceItems = new List<DcmItemSequenceItem>();

        internal DcmItemSequence(gdcm.DataElement element, DcmDataset owner) : base(element, owner)
        {
            gdcm.SequenceOfItems sq = element.GetValueAsSQ().GetPointer();
            for (uint i = 1; sq != null && i <= sq.GetNumberOfItems(); i++)
            {
                SequenceItems.Add(new DcmItemSequenceItem(owner.Nested(sq.GetItem(i).GetNestedDataSet())));
            }
        }
    }

    public class DcmFragmentSequence : DcmItem
    {
        internal DcmFragmentSequence(gdcm.DataElement element, DcmDataset owner) : base(element, owner) { }

        // Copied from GDCM only when asked for, not at each Load.
        public List<byte[]> Fragments
        {
            get
            {
                List<byte[]> list = new List<byte[]>();
                gdcm.SequenceOfFragments fragments = element.GetSequenceOfFragments();
                for (uint i = 0; i < fragments.GetNumberOfFragments(); i++)
                {
                    gdcm.ByteValue value = fragments.GetFragment(i).GetByteValue();
                    byte[] data = new byte[(uint)value.GetLength()];
                    value.GetBuffer(data, (uint)data.Length);
                    list.Add(data);
                }
                return list;
            }
        }
    }
}
