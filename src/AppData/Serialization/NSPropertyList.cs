/*
 * Parses a property-list file into NSDictionary, NSArray and plain values. FromFile looks at the
 * first 8 bytes and takes the binary path for "bplist00"; any other content goes to the XML path.
 * The binary path reads the trailer and loads the offset table into offsets, then walks the object
 * graph recursively from the top object. It seeks the shared reader to each object's offset, and
 * reader, offsets and objectRefSize are instance state that ReadBinary sets before any helper
 * runs. The XML path is a static recursive walk over elements. Only a dictionary root is kept.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace ZALRELIN.AppData.Serialization
{
    /// <summary>
    /// Reads a property list in the binary ("bplist00") or the XML format. Strings come back as
    /// string, integers as long, reals as double, data as byte[], dates as UTC DateTime, and an
    /// NSKeyedArchiver UID as ulong.
    /// </summary>
    public class NSPropertyList
    {
        /// <summary>
        /// Binary dates are 8-byte doubles counting seconds from this UTC instant; for example, 0.0
        /// gives 2001-01-01 00:00 UTC.
        /// </summary>
        private static readonly DateTime Epoch2001 = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Set once by FromFile; it stays null when the root is an array or a scalar.
        /// </summary>
        private NSDictionary contentDict;

        /// <summary>
        /// Open only inside ReadBinary's using block; after that it refers to a disposed reader.
        /// </summary>
        private BEBinaryReader reader;
        /// <summary>
        /// offsets[i] is the byte position of object i, taken from the offset table.
        /// </summary>
        private long[] offsets;
        /// <summary>
        /// Width in bytes of each object reference inside array and dictionary bodies, taken from
        /// the trailer.
        /// </summary>
        private int objectRefSize;

        /// <summary>
        /// The root dictionary; null when the root is not a dictionary.
        /// </summary>
        public NSDictionary ContentDict
        {
            get { return contentDict; }
        }

        public static NSPropertyList FromFile(string path)
        {
            NSPropertyList plist = new NSPropertyList();
            // The whole file is read into memory, and both formats parse from this array.
            byte[] bytes = File.ReadAllBytes(path);
            object root;
            // Files shorter than 8 bytes always take the XML path.
            if (bytes.Length >= 8 && Encoding.ASCII.GetString(bytes, 0, 8) == "bplist00")
            {
                root = plist.ReadBinary(bytes);
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, Load does not fetch the external DTD or any external entities
                // that a DOCTYPE names.
                doc.XmlResolver = null;
                doc.Load(new MemoryStream(bytes));
                XmlElement top = doc.DocumentElement;
                // A plist element wraps the real root, so its first child element is parsed. Any
                // other document element is parsed as the root itself.
                root = ReadXml(top.Name == "plist" ? FirstElement(top) : top);
            }
            // The as-cast turns a non-dictionary root into null instead of throwing.
            plist.contentDict = root as NSDictionary;
            return plist;
        }

        #region Binary

        private object ReadBinary(byte[] bytes)
        {
            using (reader = new BEBinaryReader(new MemoryStream(bytes)))
            {
                // Trailer: 6 unused bytes, offset size, object ref size, object count, top object,
                // offset table position.
                reader.BaseStream.Position = bytes.Length - 26;
                // The trailer sits in the last 32 bytes. For a 100-byte file, the offset size is
                // at byte 74 and the reference size at byte 75. The count is at bytes 76 to 83,
                // the top index at 84 to 91, and the table position at 92 to 99.
                int offsetSize = reader.ReadByte();
                objectRefSize = reader.ReadByte();
                // The count and the top index are 8-byte big-endian numbers.
                long count = reader.ReadInt64();
                long top = reader.ReadInt64();
                // The third 8-byte value is the offset table's position, so the stream jumps
                // straight there.
                reader.BaseStream.Position = reader.ReadInt64();
                offsets = new long[count];
                for (long i = 0; i < count; i++)
                    offsets[i] = ReadSized(offsetSize);
                // top is an object index into offsets, not a byte position.
                return ReadObject(top);
            }
        }

        /// <summary>
        /// Reads a big-endian unsigned number of size bytes; a 16-byte integer keeps its low 8 bytes.
        /// </summary>
        private long ReadSized(int size)
        {
            // Each byte shifts the total left by 8. For example, bytes 01 02 03 give 0x010203,
            // which is 66051. An 8-byte value with the top bit set comes out negative.
            long value = 0;
            foreach (byte b in reader.ReadBytes(size))
                value = (value << 8) | b;
            return value;
        }

        private int ReadLength(int info)
        {
            // Info 0 to 14 is the length itself. The value 0x0F means an integer object follows
            // and holds the length.
            if (info != 0x0F)
                return info;
            int marker = reader.ReadByte();
            // The low nibble n of that integer's marker gives 2^n bytes. For example, marker 0x11
            // followed by 01 2C gives a length of 300.
            return (int)ReadSized(1 << (marker & 0x0F));
        }

        private object ReadObject(long index)
        {
            // Every read begins by seeking to its own offset, so a child read may move the stream
            // freely.
            reader.BaseStream.Position = offsets[index];
            byte marker = reader.ReadByte();
            // The high nibble selects the type, and the low nibble carries its size or length.
            int info = marker & 0x0F;
            switch ((PListDataType)(marker & (byte)PListDataType.Mask))
            {
                case PListDataType.Null:
                    // The Null type nibble also encodes booleans. Any other info value throws.
                    if (info == (int)PListDataType.True)
                        return true;
                    if (info == (int)PListDataType.False)
                        return false;
                    throw new InvalidDataException("Unsupported property-list marker " + marker);
                case PListDataType.Integer:
                    // The integer is 2^info bytes long; for example, info 3 reads 8 bytes.
                    return ReadSized(1 << info);
                case PListDataType.Real:
                    // A 4-byte real comes back as a boxed float, and any other size is read as a
                    // double.
                    return info == (int)PListDataType.Bit32 ? reader.ReadSingle() : reader.ReadDouble();
                case PListDataType.Date:
                    return Epoch2001.AddSeconds(reader.ReadDouble());
                case PListDataType.Data:
                    return reader.ReadBytes(ReadLength(info));
                case PListDataType.String:
                    return Encoding.ASCII.GetString(reader.ReadBytes(ReadLength(info)));
                case PListDataType.UnicodeString:
                    // The length counts UTF-16 code units, so twice as many bytes are read; a
                    // length of 5 reads 10 bytes.
                    return Encoding.BigEndianUnicode.GetString(reader.ReadBytes(ReadLength(info) * 2));
                case PListDataType.UID:
                    // A UID is info + 1 bytes long, so info 0 reads one byte.
                    return (ulong)ReadSized(info + 1);
                case PListDataType.Array:
                // Sets also become an NSArray and keep their file order.
                case PListDataType.Set:
                    {
                        // All references are read before any child is read, because each
                        // ReadObject call moves the stream.
                        long[] refs = ReadRefs(ReadLength(info));
                        NSArray array = new NSArray();
                        foreach (long item in refs)
                            array.Add(ReadObject(item));
                        return array;
                    }
                case PListDataType.Dict:
                    {
                        int length = ReadLength(info);
                        // The body holds all key references first and then all value references,
                        // length of each.
                        long[] keys = ReadRefs(length);
                        long[] values = ReadRefs(length);
                        NSDictionary dict = new NSDictionary();
                        for (int i = 0; i < length; i++)
                            dict[(string)ReadObject(keys[i])] = ReadObject(values[i]);
                        return dict;
                    }
                default:
                    throw new InvalidDataException("Unsupported property-list marker " + marker);
            }
        }

        /// <summary>
        /// Reads count references of objectRefSize bytes each, starting at the current position.
        /// </summary>
        private long[] ReadRefs(int count)
        {
            long[] refs = new long[count];
            for (int i = 0; i < count; i++)
                refs[i] = ReadSized(objectRefSize);
            return refs;
        }

        #endregion

        #region XML

        /// <summary>
        /// Skips whitespace and comment nodes; returns null when the node has no element child.
        /// </summary>
        private static XmlElement FirstElement(XmlNode node)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child is XmlElement)
                    return (XmlElement)child;
            }
            return null;
        }

        private static object ReadXml(XmlElement element)
        {
            switch (element.Name)
            {
                case "dict":
                    {
                        NSDictionary dict = new NSDictionary();
                        // A key element sets the current key, and the next non-key element is
                        // stored under it. A value before any key makes dict[null] throw
                        // ArgumentNullException.
                        string key = null;
                        foreach (XmlNode child in element.ChildNodes)
                        {
                            if (!(child is XmlElement))
                                continue;
                            if (child.Name == "key")
                                key = child.InnerText;
                            else
                                dict[key] = ReadXml((XmlElement)child);
                        }
                        return dict;
                    }
                case "array":
                    {
                        NSArray array = new NSArray();
                        foreach (XmlNode child in element.ChildNodes)
                        {
                            if (child is XmlElement)
                                array.Add(ReadXml((XmlElement)child));
                        }
                        return array;
                    }
                case "string":
                    // Strings keep their whitespace, while integer, real and date text is trimmed
                    // first.
                    return element.InnerText;
                case "integer":
                    return long.Parse(element.InnerText.Trim());
                case "real":
                    return XmlConvert.ToDouble(element.InnerText.Trim());
                case "true":
                    return true;
                case "false":
                    return false;
                case "date":
                    // The parsed time is converted to a UTC DateTime.
                    return XmlConvert.ToDateTime(element.InnerText.Trim(), XmlDateTimeSerializationMode.Utc);
                case "data":
                    // Line breaks inside the element are ignored by the Base64 decoder.
                    return Convert.FromBase64String(element.InnerText);
                default:
                    throw new InvalidDataException("Unsupported property-list element " + element.Name);
            }
        }

        #endregion
    }
}
