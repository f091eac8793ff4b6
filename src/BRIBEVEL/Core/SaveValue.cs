/*
 * Holds save values that write themselves to a binary stream and read themselves back. Inside a
 * document, each entry is its key (passed through the KeyStore), a one-byte type code, then the
 * value's own bytes; on reading, Instantiate turns that code into an empty value, which then reads
 * its bytes. ToRawBytes writes a document through a SaveStream and appends the stream's CRC, and
 * FromRawBytes checks that CRC after reading the document back. The operators convert between
 * plain numbers and SaveNumber.
 */
using System.Collections.Generic;
using System.IO;

namespace BRIBEVEL.Core
{
    /// <summary>
    /// Written as one byte before each value.
    /// </summary>
    public enum SaveValueType : byte
    {
        /// <summary>
        /// The members' order fixes the written codes (Bool 0, Number 1, String 2, Array 3,
        /// Dictionary 4), so reordering them changes how saved bytes are read.
        /// </summary>
        Bool,
        Number,
        String,
        Array,
        Dictionary
    }

    public interface IBinarizable
    {
        void WriteBinary(BinaryWriter writer, KeyStore keyStore);
        void ReadBinary(BinaryReader reader, KeyStore keyStore);
    }

    public abstract class SaveValue
    {
        protected SaveValue()
        {
        }

        public abstract SaveValueType GetSaveValueType();

        /// <summary>
        /// An empty value of the written type code, ready for ReadBinary; null for an unknown code.
        /// </summary>
        public static SaveValue Instantiate(byte type)
        {
            switch ((SaveValueType)type)
            {
                case SaveValueType.Bool:
                    return new SaveBool();
                case SaveValueType.Number:
                    return new SaveNumber();
                case SaveValueType.String:
                    return new SaveString();
                case SaveValueType.Array:
                    return new SaveArray();
                case SaveValueType.Dictionary:
                    return new SaveDocument();
            }

            return null;
        }

        /// <summary>
        /// An int widens to a double exactly, so (int) on the result gives back the same int.
        /// </summary>
        public static implicit operator SaveValue(int val)
        {
            return new SaveNumber(val);
        }

        public static implicit operator SaveValue(float val)
        {
            return new SaveNumber(val);
        }

        /// <summary>
        /// The cast to SaveNumber throws InvalidCastException for any other kind of value, and the
        /// double is truncated toward zero, so 2.9 gives 2.
        /// </summary>
        public static explicit operator int(SaveValue val)
        {
            return (int)((SaveNumber)val).Value;
        }

        public static explicit operator long(SaveValue val)
        {
            return (long)((SaveNumber)val).Value;
        }

        public static explicit operator float(SaveValue val)
        {
            return (float)((SaveNumber)val).Value;
        }
    }

    public class SaveNumber : SaveValue, IBinarizable
    {
        public double Value { get; set; }

        public SaveNumber()
        {
        }

        public SaveNumber(double val)
        {
            Value = val;
        }

        public override SaveValueType GetSaveValueType()
        {
            return SaveValueType.Number;
        }

        public void WriteBinary(BinaryWriter writer, KeyStore keyStore)
        {
            // BinaryWriter writes the double as 8 bytes, which ReadDouble reads back.
            writer.Write(Value);
        }

        public void ReadBinary(BinaryReader reader, KeyStore keyStore)
        {
            Value = reader.ReadDouble();
        }
    }

    public class SaveString : SaveValue, IBinarizable
    {
        public string Value { get; set; } = string.Empty;

        public SaveString()
        {
        }

        public SaveString(string val)
        {
            Value = val;
        }

        public override SaveValueType GetSaveValueType()
        {
            return SaveValueType.String;
        }

        public static explicit operator string(SaveString val)
        {
            return val.Value;
        }

        public void WriteBinary(BinaryWriter writer, KeyStore keyStore)
        {
            // BinaryWriter puts a 7-bit encoded length before the UTF-8 bytes, which matches
            // ReadString.
            writer.Write(Value);
        }

        public void ReadBinary(BinaryReader reader, KeyStore keyStore)
        {
            Value = reader.ReadString();
        }
    }

    /// <summary>
    /// Named values; its keys are written through the KeyStore, so a repeated key costs a short
    /// reference. Raw bytes are the document followed by the CRC32 of its bytes.
    /// </summary>
    public class SaveDocument : SaveValue, IBinarizable
    {
        private Dictionary<string, SaveValue> _values = new Dictionary<string, SaveValue>();

        public override SaveValueType GetSaveValueType()
        {
            return SaveValueType.Dictionary;
        }

        public void WriteBinary(BinaryWriter writer, KeyStore keyStore)
        {
            // The count comes first, so ReadBinary knows how many entries follow.
            writer.Write(_values.Count);
            foreach (var pair in _values)
            {
                writer.Write(keyStore.Add(pair.Key));
                writer.Write((byte)pair.Value.GetSaveValueType());
                ((IBinarizable)pair.Value).WriteBinary(writer, keyStore);
            }
        }

        public void ReadBinary(BinaryReader reader, KeyStore keyStore)
        {
            var count = reader.ReadInt32();
            for (var i = 0; i < count; ++i)
            {
                // Keys must reach the KeyStore in the order they were written; both sides start
                // from a new KeyStore and go through the entries in that order.
                var key = keyStore.Get(reader.ReadString());
                var item = SaveValue.Instantiate(reader.ReadByte());
                ((IBinarizable)item).ReadBinary(reader, keyStore);
                // The indexer is used, so a key read twice keeps its last value.
                _values[key] = item;
            }
        }

        public byte[] ToRawBytes()
        {
            var memory = new MemoryStream();
            var stream = new SaveStream(memory);
            var writer = new BinaryWriter(stream);
            WriteBinary(writer, new KeyStore());
            // The flush pushes the writer's buffered bytes through the SaveStream before its Crc
            // is read. The CRC is then written straight to memory, outside the stream, so it
            // doesn't count toward itself.
            writer.Flush();
            new BinaryWriter(memory).Write(stream.Crc);
            return memory.ToArray();
        }

        /// <summary>
        /// No bytes give an empty document; bytes whose CRC doesn't match throw.
        /// </summary>
        public static SaveDocument FromRawBytes(byte[] data)
        {
            var document = new SaveDocument();
            if (data == null || data.Length == 0)
            {
                return document;
            }

            // The last four bytes hold the CRC, so the stream covers only the document. For 20
            // bytes of data, it reads bytes 0 to 15, and bytes 16 to 19 hold the CRC.
            var stream = new SaveStream(new MemoryStream(data, 0, data.Length - sizeof(uint)));
            document.ReadBinary(new BinaryReader(stream), new KeyStore());
            // The comparison happens only after the whole document has been read, so the CRC
            // covers every byte consumed.
            if (stream.Crc != new BinaryReader(new MemoryStream(data, data.Length - sizeof(uint), sizeof(uint))).ReadUInt32())
            {
                throw new InvalidDataException("SaveDocument: CRC mismatch");
            }

            return document;
        }
    }
}
