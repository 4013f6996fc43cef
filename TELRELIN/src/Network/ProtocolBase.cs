/*
 * Converts protocol messages to bytes and back by reflection. Pack writes the message's ProtocolID
 * as a uint, taking the ID by name from the subclass's own type name, then writes every public
 * instance field through Write. Unpack reads that uint, maps it to a ProtocolID name, creates the
 * class of that name under MESSAGE_NAMESPACE and fills it through Read. Write and Read recurse
 * through enums, lists, arrays and nested ProtocolBase records, so sender and receiver must list
 * the same fields in the same order.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace TELRELIN.Network
{
	// 送受信するプロトコルの基底: IDのuint、続いてpublicフィールドを宣言順に
	public class ProtocolBase
	{
		/// <summary>
		/// Unpack finds a class only if its name equals a ProtocolID member and it sits in this
		/// namespace.
		/// </summary>
		private const string MESSAGE_NAMESPACE = "TELRELIN.Network.Protocols.GameClient.GameServer.";
		private Byte[] m_Data;

		public ProtocolID ID
		{
			// Throws ArgumentException for a class whose name is not a ProtocolID member. Nested
			// records written by Write never read this property.
			get { return (ProtocolID)Enum.Parse(typeof(ProtocolID), GetType().Name); }
		}

		public Byte[] Data
		{
			get { return m_Data; }
		}

		public void Pack()
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write((UInt32)ID);
			WriteFields(writer, this);
			writer.Flush();
			// Example: a message whose only field is a long 5 packs to 12 bytes: the 4-byte
			// little-endian ID, then 05 00 00 00 00 00 00 00.
			m_Data = stream.ToArray();
		}

		// 不明なIDや壊れたデータならnull
		public static ProtocolBase Unpack(Byte[] data, Int32 size)
		{
			if (data == null || size < 4)
				return null;
			// Only the first size bytes are read, so data may be a larger receive buffer.
			BinaryReader reader = new BinaryReader(new MemoryStream(data, 0, size));
			string pName = Enum.GetName(typeof(ProtocolID), reader.ReadUInt32());
			if (pName == null)
				return null;
			Type type = typeof(ProtocolBase).Assembly.GetType(MESSAGE_NAMESPACE + pName);
			if (type == null || !typeof(ProtocolBase).IsAssignableFrom(type))
				return null;
			ProtocolBase protocol = (ProtocolBase)Activator.CreateInstance(type);
			try
			{
				ReadFields(reader, protocol);
			}
			catch (Exception ex)
			{
				// A stream that ends early, or a list count Read refuses, gives null; any other
				// exception is rethrown. Bytes left after the last field are ignored.
				if (!(ex is EndOfStreamException || ex is InvalidDataException))
					throw;
				return null;
			}
			return protocol;
		}

		private static FieldInfo[] GetFields(Type type)
		{
			// Only public instance fields are sent, so ID, Data and m_Data never go on the wire.
			return type.GetFields(BindingFlags.Public | BindingFlags.Instance);
		}

		private static void WriteFields(BinaryWriter writer, object obj)
		{
			foreach (FieldInfo field in GetFields(obj.GetType()))
				Write(writer, field.FieldType, field.GetValue(obj));
		}

		private static void ReadFields(BinaryReader reader, object obj)
		{
			foreach (FieldInfo field in GetFields(obj.GetType()))
				field.SetValue(obj, Read(reader, field.FieldType));
		}

		private static void Write(BinaryWriter writer, Type type, object value)
		{
			if (type.IsEnum)
			{
				type = Enum.GetUnderlyingType(type);
				value = Convert.ChangeType(value, type);
			}
			switch (Type.GetTypeCode(type))
			{
			case TypeCode.Boolean: writer.Write((Boolean)value); return;
			case TypeCode.Byte: writer.Write((Byte)value); return;
			case TypeCode.SByte: writer.Write((SByte)value); return;
			case TypeCode.Int16: writer.Write((Int16)value); return;
			case TypeCode.UInt16: writer.Write((UInt16)value); return;
			case TypeCode.Int32: writer.Write((Int32)value); return;
			case TypeCode.UInt32: writer.Write((UInt32)value); return;
			case TypeCode.Int64: writer.Write((Int64)value); return;
			case TypeCode.UInt64: writer.Write((UInt64)value); return;
			case TypeCode.Single: writer.Write((Single)value); return;
			case TypeCode.Double: writer.Write((Double)value); return;
			// BinaryWriter length-prefixes strings; null is sent as empty and reads back as "",
			// not null.
			case TypeCode.String: writer.Write((string)value ?? string.Empty); return;
			// Only Ticks travel, so Read rebuilds the value with Unspecified kind.
			case TypeCode.DateTime: writer.Write(((DateTime)value).Ticks); return;
			}
			if (typeof(IList).IsAssignableFrom(type))
			{
				IList list = (IList)value;
				// Non-array lists must be generic, because the element type is taken from their
				// first type argument.
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				// A null list is sent as count 0 and reads back as an empty list, not null.
				writer.Write(list == null ? 0 : list.Count);
				if (list != null)
				{
					foreach (object item in list)
						Write(writer, element, item);
				}
				return;
			}
			if (!typeof(ProtocolBase).IsAssignableFrom(type))
				throw new NotSupportedException(type.FullName);
			// 入れ子のレコード: 有無のbool、続いてフィールド (IDなし)
			writer.Write(value != null);
			if (value != null)
				WriteFields(writer, value);
		}

		private static object Read(BinaryReader reader, Type type)
		{
			if (type.IsEnum)
				return Enum.ToObject(type, Read(reader, Enum.GetUnderlyingType(type)));
			switch (Type.GetTypeCode(type))
			{
			case TypeCode.Boolean: return reader.ReadBoolean();
			case TypeCode.Byte: return reader.ReadByte();
			case TypeCode.SByte: return reader.ReadSByte();
			case TypeCode.Int16: return reader.ReadInt16();
			case TypeCode.UInt16: return reader.ReadUInt16();
			case TypeCode.Int32: return reader.ReadInt32();
			case TypeCode.UInt32: return reader.ReadUInt32();
			case TypeCode.Int64: return reader.ReadInt64();
			case TypeCode.UInt64: return reader.ReadUInt64();
			case TypeCode.Single: return reader.ReadSingle();
			case TypeCode.Double: return reader.ReadDouble();
			case TypeCode.String: return reader.ReadString();
			case TypeCode.DateTime: return new DateTime(reader.ReadInt64());
			}
			if (typeof(IList).IsAssignableFrom(type))
			{
				// 要素は最低1バイトなので、残りより多い個数は壊れたデータ
				int nCount = reader.ReadInt32();
				// Example: a count of 2,000,000,000 in a 20-byte packet is refused before any
				// array is allocated.
				if (nCount < 0 || nCount > reader.BaseStream.Length - reader.BaseStream.Position)
					throw new InvalidDataException();
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				IList list = type.IsArray ? Array.CreateInstance(element, nCount) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < nCount; i++)
				{
					if (type.IsArray)
						list[i] = Read(reader, element);
					else
						list.Add(Read(reader, element));
				}
				return list;
			}
			// Any type not handled above is read as a nested record: a false presence flag gives
			// null and no fields are read.
			if (!reader.ReadBoolean())
				return null;
			object obj = Activator.CreateInstance(type);
			ReadFields(reader, obj);
			return obj;
		}
	}
}
