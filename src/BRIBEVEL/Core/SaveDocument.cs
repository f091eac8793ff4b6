/*
 * Turns save values into bytes and back. Typed values write themselves to a BinaryWriter, and
 * SaveArray writes its item count, then a type byte and a payload for each item; on reading it
 * builds each item from that byte before the item reads its own payload. One KeyStore is passed
 * down through every WriteBinary and ReadBinary call so a single key table can serve a whole
 * document. SaveStream wraps the underlying stream, keeps a running CRC-32 and can apply an RC4
 * keystream. SaveUtils maps vectors, enums, dates and time spans onto arrays and strings and back.
 */
using Google.Protobuf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace BRIBEVEL.Core
{
    public class KeyStore
    {
        /// <summary>
        /// Returns a shortened key value.
        /// </summary>
        public string Add(string key)
        {
            // The first sighting of a key stores it and returns it in full; later sightings return
            // "$" plus its index. For example, Add("hp") gives "hp" at index 0, and a second
            // Add("hp") gives "$0".
            var keyIndex = _keys.IndexOf(key);
            if (keyIndex != -1)
            {
                return $"${keyIndex}";
            }

            _keys.Add(key);
            return key;
        }

        /// <summary>
        /// Returns a full key.
        /// </summary>
        public string Get(string key)
        {
            // Mirrors Add on the reading side: "$n" resolves to the nth key seen, and a full key
            // not yet stored is recorded so its index matches the one the writer gave it. Keys
            // must therefore be read in the same order they were written.
            var keyIndex = -1;
            if (key.StartsWith("$") && int.TryParse(key.Substring(1), out keyIndex) && keyIndex != -1)
            {
                return _keys[keyIndex];
            }

            keyIndex = _keys.IndexOf(key);
            if (keyIndex == -1)
            {
                _keys.Add(key);
            }

            return key;
        }

        /// <summary>
        /// Index order is the contract between writer and reader; entries are only appended, never
        /// removed or reordered.
        /// </summary>
        private List<string> _keys = new List<string>();
    }

    public class SaveBool : SaveValue, IBinarizable
    {
        public bool Value { get; set; }

        public SaveBool()
        {
        }

        public SaveBool(bool val)
        {
            Value = val;
        }

        public override SaveValueType GetSaveValueType()
        {
            return SaveValueType.Bool;
        }

        public static implicit operator SaveBool(bool val)
        {
            return new SaveBool(val);
        }

        public static implicit operator bool(SaveBool val)
        {
            return val.Value;
        }

        public void WriteBinary(BinaryWriter writer, KeyStore keyStore)
        {
            // BinaryWriter stores a bool as a single byte.
            writer.Write(Value);
        }

        public void ReadBinary(BinaryReader reader, KeyStore keyStore)
        {
            Value = reader.ReadBoolean();
        }
    }

    public class SaveArray : SaveValue, IEnumerable<SaveValue>, IBinarizable
    {
        private List<SaveValue> _items;

        public SaveArray()
            : base()
        {
            _items = new List<SaveValue>();
        }

        public override SaveValueType GetSaveValueType()
        {
            return SaveValueType.Array;
        }

        public void Add(SaveValue val)
        {
            _items.Add(val);
        }

        public void Add(SaveValue val, string comment)
        {
            _items.Add(val);
        }

        public SaveValue this[int index]
        {
            get { return _items[index]; }
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public IEnumerator<SaveValue> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void WriteBinary(BinaryWriter writer, KeyStore keyStore)
        {
            // Layout is an Int32 count, then for each item one type byte followed by that item's
            // own payload.
            writer.Write(_items.Count);
            foreach (var item in _items)
            {
                IBinarizable binarizable = item as IBinarizable;
                if (binarizable != null)
                {
                    writer.Write((byte)item.GetSaveValueType());
                    binarizable.WriteBinary(writer, keyStore);
                }
            }
        }

        public void ReadBinary(BinaryReader reader, KeyStore keyStore)
        {
            // Each item is rebuilt from its type byte by SaveValue.Instantiate, and then reads the
            // bytes that follow. An item is added only if it can read itself.
            var count = reader.ReadInt32();
            for (var i = 0; i < count; ++i)
            {
                var item = SaveValue.Instantiate(reader.ReadByte());
                IBinarizable binarizable = item as IBinarizable;
                if (binarizable != null)
                {
                    binarizable.ReadBinary(reader, keyStore);
                    _items.Add(item);
                }
            }
        }
    }

    /// <summary>
    /// Wraps another stream. Every byte passing through updates a CRC-32 and, when a key is given,
    /// is XORed with an RC4 keystream. The keystream advances one byte per byte processed, so data
    /// must be read in the same order and from the same starting point as it was written. Seek and
    /// Position go straight to the wrapped stream without touching the cipher or CRC state.
    /// </summary>
    public class SaveStream : Stream
    {
        private Stream _decoratedStream;
        private Crc32 _crc32;
        private Rc4 _rc4;

        public uint Crc
        {
            get { return _crc32.Value; }
        }

        public SaveStream(Stream decoratedStream)
        {
            _decoratedStream = decoratedStream;
            _crc32 = new Crc32();
        }

        /// <summary>
        /// A null key gives a stream that only computes a CRC and does not encrypt.
        /// </summary>
        public SaveStream(Stream decoratedStream, byte[] key)
        {
            _decoratedStream = decoratedStream;
            _crc32 = new Crc32();
            if (key != null)
            {
                _rc4 = new Rc4(key);
            }
        }

        public override bool CanRead
        {
            get { return _decoratedStream.CanRead; }
        }

        public override bool CanSeek
        {
            get { return _decoratedStream.CanSeek; }
        }

        public override bool CanWrite
        {
            get { return _decoratedStream.CanWrite; }
        }

        public override long Length
        {
            get { return _decoratedStream.Length; }
        }

        public override long Position
        {
            get
            {
                return _decoratedStream.Position;
            }

            set
            {
                _decoratedStream.Position = value;
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            var countRead = _decoratedStream.Read(buffer, offset, count);
            // The CRC is taken before decryption, so it covers the stored ciphertext, matching
            // Write.
            _crc32.Add(buffer, offset, countRead);
            if (_rc4 != null)
            {
                _rc4.ProcessInPlace(buffer, offset, countRead);
            }

            return countRead;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Encrypts the caller's buffer in place before hashing and writing, so the CRC covers
            // the bytes actually stored and the caller's buffer is left holding ciphertext.
            if (_rc4 != null)
            {
                _rc4.ProcessInPlace(buffer, offset, count);
            }

            _crc32.Add(buffer, offset, count);
            _decoratedStream.Write(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return _decoratedStream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            _decoratedStream.SetLength(value);
        }

        public override void Flush()
        {
            _decoratedStream.Flush();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public static uint GetCrc(Stream stream)
        {
            // Hashes from the current position in 512-byte chunks until a read returns fewer bytes
            // than requested, then restores the position. The stream must support setting
            // Position.
            var savedPosition = stream.Position;
            var buffer = new byte[512];
            var crc32 = new Crc32();
            int countRead = 0;
            do
            {
                countRead = stream.Read(buffer, 0, buffer.Length);
                crc32.Add(buffer, 0, countRead);
            } while (countRead == buffer.Length);

            stream.Position = savedPosition;
            return crc32.Value;
        }

        public static uint GetCrc(string str)
        {
            // Null and empty strings give 0, which is also the CRC of zero bytes. Other strings
            // are hashed as ASCII bytes.
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }

            using (var stream = new MemoryStream(Encoding.ASCII.GetBytes(str)))
            {
                return GetCrc(stream);
            }
        }

        public class Crc32
        {
            private readonly static uint[] _table;
            public const uint DefaultSeed = 0xFFFFFFFF;

            private uint _value;
            public uint Value
            {
                get { return _value; }
            }

            public void Add(byte[] buffer, int offset, int count)
            {
                // XORing with the seed on entry and on exit lets calls chain: the stored value
                // starts at 0, so the first call starts from 0xFFFFFFFF. Successive Add calls give
                // the same CRC as a single call over the joined bytes.
                _value ^= DefaultSeed;
                while (--count >= 0)
                {
                    _value = _table[(_value ^ buffer[offset++]) & 0xFF] ^ (_value >> 8);
                }

                _value ^= DefaultSeed;
            }

            static Crc32()
            {
                // Builds the 256-entry lookup table for the reflected CRC-32 polynomial; each
                // entry is its index shifted right eight times, XORing in the polynomial whenever
                // the low bit is 1.
                uint polynomial = 0xEDB88320;
                _table = new uint[256];
                uint temp = 0;

                for (uint i = 0; i < _table.Length; ++i)
                {
                    temp = i;

                    for (int j = 8; j > 0; --j)
                    {
                        if ((temp & 1) == 1)
                        {
                            temp = ((temp >> 1) ^ polynomial);
                        }
                        else
                        {
                            temp >>= 1;
                        }
                    }

                    _table[i] = temp;
                }
            }
        }

        public class Rc4
        {
            /// <summary>
            /// _S is the 256-byte permutation; _x and _y are the two keystream indices.
            /// </summary>
            private byte[] _S;
            private int _x;
            private int _y;

            public Rc4(byte[] key)
            {
                SetKey(key);
            }

            public void SetKey(byte[] key)
            {
                var keyLength = key.Length;
                if (_S == null)
                {
                    _S = new byte[256];
                }

                int i;
                for (i = 0; i < 256; ++i)
                {
                    _S[i] = (byte)i;
                }

                // RC4 key schedule: it walks i over 0..255 and swaps _S[i] with _S[j], where j
                // accumulates key bytes (the key repeats cyclically) and permutation bytes modulo
                // 256.
                var j = 0;
                for (i = 0, j = 0; i < 256; ++i)
                {
                    j = (j + key[i % keyLength] + _S[i]) & 255;
                    var temp = _S[i];
                    _S[i] = _S[j];
                    _S[j] = temp;
                }

                Reset();
            }

            public void Reset()
            {
                // Only zeroes the indices. The permutation keeps the swaps made by earlier masks,
                // so restarting the same keystream takes SetKey.
                _x = _y = 0;
            }

            private byte GetNextMask()
            {
                // Each call advances both indices, swaps two permutation entries and returns one
                // keystream byte, so the mask sequence depends on how many bytes have been
                // processed before.
                _x = (_x + 1) & 255;
                _y = (_y + _S[_x]) & 255;
                var temp = _S[_x];
                _S[_x] = _S[_y];
                _S[_y] = temp;
                return _S[(_S[_x] + _S[_y]) & 255];
            }

            public void ProcessInPlace(byte[] buffer, int offset, int count)
            {
                // XOR is its own inverse, so the same call encrypts and decrypts when the
                // keystream is at the same position.
                while (--count >= 0)
                {
                    buffer[offset++] ^= GetNextMask();
                }
            }
        }
    }

    public static class SaveUtils
    {
        public static SaveArray SaveVector3(Vector3 vector)
        {
            // Stored as a three-element array in x, y, z order.
            return new SaveArray()
            {
                { vector.x, "X" },
                { vector.y, "Y" },
                { vector.z, "Z" }
            };
        }

        public static Vector3 LoadVector3(SaveValue saveValue)
        {
            // A value that is not an array loads as Vector3.zero instead of throwing.
            var saveArray = saveValue as SaveArray;
            if (saveArray == null)
            {
                return Vector3.zero;
            }

            return new Vector3((float)saveArray[0], (float)saveArray[1], (float)saveArray[2]);
        }

        public static SaveString SaveEnum<T>(T enumValue)
        {
            // Enums are stored by name, so renaming a member breaks loading older saves, while
            // reordering members does not.
            return new SaveString(enumValue.ToString());
        }

        public static T LoadEnum<T>(SaveValue saveValue)
        {
            var saveString = saveValue as SaveString;
            if (saveString == null)
            {
                // A missing or non-string value gives default(T), which for an enum is the member
                // equal to 0.
                return default(T);
            }

            return (T)Enum.Parse(typeof(T), (string)saveString);
        }

        public static SaveArray SaveDateTime(DateTime dateTime)
        {
            // Only UTC is accepted, so a local time is never stored without its offset.
            if (dateTime.Kind != DateTimeKind.Utc)
            {
                throw new InvalidTimeZoneException("DateTime should be UTC");
            }

            return new SaveArray()
            {
                { dateTime.Year, "Year" },
                { dateTime.Month, "Month" },
                { dateTime.Day, "Day" },
                { dateTime.Hour, "Hour" },
                { dateTime.Minute, "Minute" },
                { dateTime.Second, "Second" },
                { dateTime.Millisecond, "Millisecond" }
            };
        }

        public static DateTime LoadDateTime(SaveValue saveValue, DateTime defaultDate = default(DateTime))
        {
            // Accepts two forms: a number read as ticks, or a seven-element array of year, month,
            // day, hour, minute, second and millisecond. For example, [2000,1,2,3,4,5,6] loads as
            // 2 January 2000 03:04:05.006 UTC.
            var saveNumber = saveValue as SaveNumber;
            if (saveNumber != null)
            {
                return new DateTime((long)saveNumber, DateTimeKind.Utc);
            }

            var saveArray = saveValue as SaveArray;
            if (saveArray != null)
            {
                return new DateTime((int)saveArray[0], (int)saveArray[1], (int)saveArray[2], (int)saveArray[3], (int)saveArray[4], (int)saveArray[5], (int)saveArray[6], DateTimeKind.Utc);
            }

            // Any other value returns defaultDate, whose Kind may not be UTC.
            return defaultDate;
        }

        public static SaveValue SaveTimeSpan(TimeSpan timeSpan)
        {
            // Stored as components. For a negative span, every component is negative.
            return new SaveArray()
            {
                { timeSpan.Days, "Days" },
                { timeSpan.Hours, "Hours" },
                { timeSpan.Minutes, "Minutes" },
                { timeSpan.Seconds, "Seconds" },
                { timeSpan.Milliseconds, "Milliseconds" }
            };
        }

        public static TimeSpan LoadTimeSpan(SaveValue saveValue)
        {
            // Mirrors LoadDateTime: a number is read as ticks and a five-element array as days,
            // hours, minutes, seconds and milliseconds. For example, [1,2,0,0,0] loads as 26
            // hours.
            var saveNumber = saveValue as SaveNumber;
            if (saveNumber != null)
            {
                return new TimeSpan((long)saveNumber);
            }

            var saveArray = saveValue as SaveArray;
            if (saveArray != null)
            {
                return new TimeSpan((int)saveArray[0], (int)saveArray[1], (int)saveArray[2], (int)saveArray[3], (int)saveArray[4]);
            }

            return TimeSpan.Zero;
        }
    }
}
