// Stand-in for the engine: bit stream, byte blocks, CRC-64 and native memory.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Photon.Deterministic {
  /// <summary>
  /// A growable little-endian byte stream. The Serialize* members write when Writing and read
  /// when Reading, so one method describes both directions.
  /// </summary>
  public sealed unsafe class BitStream {
    byte[] _data;
    int _position;
    int _length;
    bool _writing;

    public BitStream(int capacity) {
      _data = new byte[Math.Max(capacity, 16)];
    }

    public BitStream(byte[] data) {
      _data = data;
      _length = data.Length;
    }

    public bool Writing { get { return _writing; } set { _writing = value; } }
    public bool Reading { get { return !_writing; } set { _writing = !value; } }

    /// <summary>
    /// The bytes written so far.
    /// </summary>
    public byte[] ToArray() {
      var result = new byte[_length];
      Array.Copy(_data, result, _length);
      return result;
    }

    void Write(byte* src, int count) {
      if (_position + count > _data.Length)
        Array.Resize(ref _data, Math.Max(_data.Length * 2, _position + count));
      Marshal.Copy((IntPtr)src, _data, _position, count);
      _position += count;
      _length = Math.Max(_length, _position);
    }

    void Read(byte* dest, int count) {
      if (_position + count > _length)
        throw new InvalidOperationException("BitStream: read past the end");
      Marshal.Copy(_data, _position, (IntPtr)dest, count);
      _position += count;
    }

    public void WriteInt(int value) { Write((byte*)&value, sizeof(int)); }

    public int ReadInt() {
      int value;
      Read((byte*)&value, sizeof(int));
      return value;
    }

    /// <summary>
    /// Length, then the bytes; null is written as length -1.
    /// </summary>
    public void WriteByteArrayLengthPrefixed(byte[] data) {
      WriteInt(data == null ? -1 : data.Length);
      if (data != null && data.Length > 0)
        fixed (byte* p = data) Write(p, data.Length);
    }

    public byte[] ReadByteArrayLengthPrefixed() {
      var length = ReadInt();
      if (length < 0)
        return null;
      var data = new byte[length];
      if (length > 0)
        fixed (byte* p = data) Read(p, length);
      return data;
    }

    public void Serialize(ref int value) {
      fixed (int* p = &value) SerializeBuffer((byte*)p, sizeof(int));
    }

    /// <summary>
    /// UTF-8 bytes, length-prefixed; null stays null.
    /// </summary>
    public void Serialize(ref string value) {
      if (_writing) {
        WriteByteArrayLengthPrefixed(value == null ? null : Encoding.UTF8.GetBytes(value));
      } else {
        var bytes = ReadByteArrayLengthPrefixed();
        value = bytes == null ? null : Encoding.UTF8.GetString(bytes);
      }
    }

    public void SerializeBuffer(byte* data, int length) {
      if (_writing)
        Write(data, length);
      else
        Read(data, length);
    }
  }

  public static class ByteUtils {
    /// <summary>
    /// Each block as a 4-byte length followed by its bytes.
    /// </summary>
    public static byte[] PackByteBlocks(params byte[][] blocks) {
      var stream = new BitStream(1024);
      stream.Writing = true;
      foreach (var block in blocks)
        stream.WriteByteArrayLengthPrefixed(block);
      return stream.ToArray();
    }

    public static IEnumerable<byte[]> ReadByteBlocks(byte[] data) {
      var stream = new BitStream(data);
      stream.Reading = true;
      for (var read = 0; read < data.Length; ) {
        var block = stream.ReadByteArrayLengthPrefixed();
        read += sizeof(int) + (block == null ? 0 : block.Length);
        yield return block;
      }
    }
  }

  /// <summary>
  /// CRC-64 (ECMA-182 polynomial, reflected, as in CRC-64/XZ). Calculate(0, ...) is the plain
  /// checksum; passing a previous result in continues it over more bytes.
  /// </summary>
  public static class CRC64 {
    const ulong Polynomial = 0xC96C5795D7870F42UL;
    static readonly ulong[] Table = BuildTable();

    static ulong[] BuildTable() {
      var table = new ulong[256];
      for (ulong i = 0; i < 256; ++i) {
        var crc = i;
        for (int bit = 0; bit < 8; ++bit)
          crc = (crc & 1) != 0 ? (crc >> 1) ^ Polynomial : crc >> 1;
        table[i] = crc;
      }
      return table;
    }

    public static unsafe ulong Calculate(ulong crc, byte* data, int length) {
      crc = ~crc;
      for (int i = 0; i < length; ++i)
        crc = Table[(byte)(crc ^ data[i])] ^ (crc >> 8);
      return ~crc;
    }
  }

  public static unsafe class Native {
    public static IntPtr Alloc(int size) { return (IntPtr)NativeMemory.Alloc((nuint)size); }
    public static void Zero(byte* p, int size) { NativeMemory.Clear(p, (nuint)size); }
    public static void Copy(void* dest, void* src, ulong size) { NativeMemory.Copy(src, dest, (nuint)size); }
    public static void Free(IntPtr p) { NativeMemory.Free((void*)p); }
  }
}
