using System.IO;
using PRIRORA.Security;

/// <summary>
/// A struct that writes itself to a save file.
/// </summary>
public interface ISaveTool
{
	void Write(BinaryWriter w);
}

/// <summary>
/// A struct that reads itself back from a save file.
/// </summary>
public interface ILoadTool
{
	void Read(BinaryReader r);
}

/// <summary>
/// Writes save-file values. Each Write has a matching LoadTool.Read: int arrays carry their
/// length first; raw bytes are written as they are and read back with their length given.
/// </summary>
public static class SaveTool
{
	public static void Write(BinaryWriter w, bool value)
	{
		w.Write(value);
	}

	public static void Write(BinaryWriter w, int value)
	{
		w.Write(value);
	}

	public static void Write(BinaryWriter w, float value)
	{
		w.Write(value);
	}

	/// <summary>
	/// A null string is written as an empty one.
	/// </summary>
	public static void Write(BinaryWriter w, string value)
	{
		w.Write(value == null ? string.Empty : value);
	}

	public static void Write(BinaryWriter w, int[] values)
	{
		int length = values == null ? 0 : values.Length;
		w.Write(length);
		for (int i = 0; i < length; ++i)
		{
			w.Write(values[i]);
		}
	}

	public static void Write(BinaryWriter w, byte[] values)
	{
		w.Write(values);
	}

	public static void Write(BinaryWriter w, byte[] values, int offset, int length)
	{
		w.Write(values, offset, length);
	}

	public static void WriteStruct<T>(BinaryWriter w, ref T value) where T : ISaveTool
	{
		value.Write(w);
	}
}

/// <summary>
/// Reads what SaveTool wrote, in the same order.
/// </summary>
public static class LoadTool
{
	public static void Read(BinaryReader r, out bool value)
	{
		value = r.ReadBoolean();
	}

	public static void Read(BinaryReader r, out int value)
	{
		value = r.ReadInt32();
	}

	public static void Read(BinaryReader r, out float value)
	{
		value = r.ReadSingle();
	}

	public static void Read(BinaryReader r, out string value)
	{
		value = r.ReadString();
	}

	/// <summary>
	/// A SecureInt is saved as its plain int value.
	/// </summary>
	public static void Read(BinaryReader r, out SecureInt value)
	{
		value = new SecureInt(r.ReadInt32());
	}

	/// <summary>
	/// Reads the length, then the values; the array is made anew when its length differs.
	/// </summary>
	public static void Read(BinaryReader r, ref int[] values)
	{
		int length = r.ReadInt32();
		if (values == null || values.Length != length)
		{
			values = new int[length];
		}
		for (int i = 0; i < length; ++i)
		{
			values[i] = r.ReadInt32();
		}
	}

	public static void Read(BinaryReader r, out byte[] values, int length)
	{
		values = r.ReadBytes(length);
	}

	public static void ReadStruct<T>(BinaryReader r, ref T value) where T : ILoadTool
	{
		value.Read(r);
	}
}
