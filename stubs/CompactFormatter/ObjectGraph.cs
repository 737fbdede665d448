// Part of the stand-in for the outside CompactFormatter library (see CompactFormatter.cs): the
// object-graph writer and reader.
//
// Format: every value is a one-byte Tag followed by its data. Primitives, string, decimal, DateTime
// (ToBinary, so its Kind stays), TimeSpan, Guid and Version are written as values. Every other
// object is written once: its later occurrences are a Ref to its id (ids count objects in the
// order they are first written, from 1), so shared references and cycles come back as they were.
// Types are written by index into a per-stream table; a type's first use adds it by
// assembly-qualified name. The first object of a class or struct also lists that type's field
// names, so the reader matches fields by name and skips the ones it does not know.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;

namespace CompactFormatter
{
    internal enum Tag : byte
    {
        Null, Ref, Boolean, Byte, SByte, Char, Int16, UInt16, Int32, UInt32, Int64, UInt64, Single, Double,
        Decimal, DateTime, TimeSpan, Guid, String, Version, Enum, Bytes, Array, Object, Struct
    }

    /// <summary>
    /// How a class or struct is written: the instance fields of every level of its hierarchy
    /// (private ones of the bases too) except [NonSerialized] ones, named "DeclaringType.field".
    /// A type that is or derives from List&lt;T&gt; or Dictionary&lt;K,V&gt; has its own declared
    /// fields written, then its items, which are put back through Add rather than through the
    /// collection's internal fields.
    /// </summary>
    internal sealed class Shape
    {
        private static readonly Dictionary<Type, Shape> _Cache = new Dictionary<Type, Shape>();

        public readonly FieldInfo[] Fields;
        public readonly string[] Names;
        public readonly Dictionary<string, FieldInfo> ByName = new Dictionary<string, FieldInfo>();
        public readonly bool IsList;
        public readonly bool IsDictionary;
        public readonly ConstructorInfo Constructor;

        private Shape(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                Type definition = t.IsGenericType ? t.GetGenericTypeDefinition() : null;
                IsList = definition == typeof(List<>);
                IsDictionary = definition == typeof(Dictionary<,>);
                if (IsList || IsDictionary)
                    break;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized)
                        fields.Add(f);
            }
            Fields = fields.ToArray();
            Names = new string[Fields.Length];
            for (int i = 0; i < Fields.Length; i++)
            {
                Names[i] = Fields[i].DeclaringType.Name + "." + Fields[i].Name;
                ByName[Names[i]] = Fields[i];
            }
            Constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
        }

        public static Shape Of(Type type)
        {
            lock (_Cache)
            {
                Shape shape;
                if (!_Cache.TryGetValue(type, out shape))
                {
                    shape = new Shape(type);
                    _Cache.Add(type, shape);
                }
                return shape;
            }
        }

        /// <summary>Only [Serializable] classes and structs are written field by field; delegates never.</summary>
        public static bool CanSerialize(Type type)
        {
            return type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type);
        }
    }

    internal sealed class GraphWriter
    {
        private readonly BinaryWriter _W;
        private readonly ObjectIDGenerator _Ids = new ObjectIDGenerator();
        private readonly Dictionary<Type, int> _Types = new Dictionary<Type, int>();
        private readonly HashSet<Type> _Described = new HashSet<Type>();

        public GraphWriter(BinaryWriter writer)
        {
            _W = writer;
        }

        public void Write(object value)
        {
            if (value == null)
            {
                Put(Tag.Null);
                return;
            }
            Type type = value.GetType();
            if (type.IsEnum)
            {
                Put(Tag.Enum);
                WriteType(type);
                Write(Convert.ChangeType(value, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture));
                return;
            }
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: Put(Tag.Boolean); _W.Write((bool)value); return;
                case TypeCode.Byte: Put(Tag.Byte); _W.Write((byte)value); return;
                case TypeCode.SByte: Put(Tag.SByte); _W.Write((sbyte)value); return;
                case TypeCode.Char: Put(Tag.Char); _W.Write((ushort)(char)value); return;
                case TypeCode.Int16: Put(Tag.Int16); _W.Write((short)value); return;
                case TypeCode.UInt16: Put(Tag.UInt16); _W.Write((ushort)value); return;
                case TypeCode.Int32: Put(Tag.Int32); _W.Write((int)value); return;
                case TypeCode.UInt32: Put(Tag.UInt32); _W.Write((uint)value); return;
                case TypeCode.Int64: Put(Tag.Int64); _W.Write((long)value); return;
                case TypeCode.UInt64: Put(Tag.UInt64); _W.Write((ulong)value); return;
                case TypeCode.Single: Put(Tag.Single); _W.Write((float)value); return;
                case TypeCode.Double: Put(Tag.Double); _W.Write((double)value); return;
                case TypeCode.Decimal: Put(Tag.Decimal); _W.Write((decimal)value); return;
                case TypeCode.DateTime: Put(Tag.DateTime); _W.Write(((DateTime)value).ToBinary()); return;
                case TypeCode.String: Put(Tag.String); _W.Write((string)value); return;
            }
            if (type == typeof(TimeSpan))
            {
                Put(Tag.TimeSpan);
                _W.Write(((TimeSpan)value).Ticks);
                return;
            }
            if (type == typeof(Guid))
            {
                Put(Tag.Guid);
                _W.Write(((Guid)value).ToByteArray());
                return;
            }
            if (type == typeof(Version))
            {
                Put(Tag.Version);
                _W.Write(value.ToString());
                return;
            }
            if (type.IsValueType)
            {
                CheckSerializable(type);
                Put(Tag.Struct);
                WriteType(type);
                WriteFields(type, value);
                return;
            }

            bool first;
            long id = _Ids.GetId(value, out first);
            if (!first)
            {
                Put(Tag.Ref);
                _W.Write((int)id);
                return;
            }
            if (type == typeof(byte[]))
            {
                Put(Tag.Bytes);
                _W.Write(((byte[])value).Length);
                _W.Write((byte[])value);
                return;
            }
            Array array = value as Array;
            if (array != null)
            {
                Put(Tag.Array);
                WriteType(type.GetElementType());
                _W.Write((byte)array.Rank);
                for (int d = 0; d < array.Rank; d++)
                    _W.Write(array.GetLength(d));
                foreach (object item in array)
                    Write(item);
                return;
            }
            CheckSerializable(type);
            Put(Tag.Object);
            WriteType(type);
            Shape shape = WriteFields(type, value);
            if (shape.IsList)
            {
                IList list = (IList)value;
                _W.Write(list.Count);
                foreach (object item in list)
                    Write(item);
            }
            else if (shape.IsDictionary)
            {
                IDictionary dictionary = (IDictionary)value;
                _W.Write(dictionary.Count);
                foreach (DictionaryEntry entry in dictionary)
                {
                    Write(entry.Key);
                    Write(entry.Value);
                }
            }
        }

        private void Put(Tag tag)
        {
            _W.Write((byte)tag);
        }

        private static void CheckSerializable(Type type)
        {
            if (!Shape.CanSerialize(type))
                throw new SerializationException("Type " + type.FullName + " is not marked as serializable.");
        }

        private void WriteType(Type type)
        {
            int index;
            if (_Types.TryGetValue(type, out index))
            {
                _W.Write(index);
                return;
            }
            index = _Types.Count;
            _Types.Add(type, index);
            _W.Write(index);
            _W.Write(type.AssemblyQualifiedName);
        }

        private Shape WriteFields(Type type, object value)
        {
            Shape shape = Shape.Of(type);
            if (_Described.Add(type))
            {
                _W.Write(shape.Names.Length);
                foreach (string name in shape.Names)
                    _W.Write(name);
            }
            foreach (FieldInfo field in shape.Fields)
                Write(field.GetValue(value));
            return shape;
        }
    }

    internal sealed class GraphReader
    {
        private static readonly Dictionary<string, Type> _Resolved = new Dictionary<string, Type>();

        private readonly BinaryReader _R;
        private readonly List<object> _Objects = new List<object>();
        private readonly List<Type> _Types = new List<Type>();
        private readonly Dictionary<Type, FieldInfo[]> _Layouts = new Dictionary<Type, FieldInfo[]>();
        // Dictionaries are filled once the whole graph is read, so that keys whose hash code
        // depends on their fields are complete when they are added.
        private readonly List<KeyValuePair<IDictionary, object[]>> _Pending = new List<KeyValuePair<IDictionary, object[]>>();

        public GraphReader(BinaryReader reader)
        {
            _R = reader;
        }

        public object Read()
        {
            Tag tag = (Tag)_R.ReadByte();
            switch (tag)
            {
                case Tag.Null: return null;
                case Tag.Ref:
                    int id = _R.ReadInt32();
                    if (id < 1 || id > _Objects.Count)
                        throw new SerializationException("Reference to an unknown object id " + id + ".");
                    return _Objects[id - 1];
                case Tag.Boolean: return _R.ReadBoolean();
                case Tag.Byte: return _R.ReadByte();
                case Tag.SByte: return _R.ReadSByte();
                case Tag.Char: return (char)_R.ReadUInt16();
                case Tag.Int16: return _R.ReadInt16();
                case Tag.UInt16: return _R.ReadUInt16();
                case Tag.Int32: return _R.ReadInt32();
                case Tag.UInt32: return _R.ReadUInt32();
                case Tag.Int64: return _R.ReadInt64();
                case Tag.UInt64: return _R.ReadUInt64();
                case Tag.Single: return _R.ReadSingle();
                case Tag.Double: return _R.ReadDouble();
                case Tag.Decimal: return _R.ReadDecimal();
                case Tag.DateTime: return DateTime.FromBinary(_R.ReadInt64());
                case Tag.TimeSpan: return new TimeSpan(_R.ReadInt64());
                case Tag.Guid: return new Guid(ReadBytes(16));
                case Tag.String: return _R.ReadString();
                case Tag.Version: return new Version(_R.ReadString());
                case Tag.Enum:
                    Type enumType = ReadType();
                    if (!enumType.IsEnum)
                        throw new SerializationException(enumType + " is not an enum.");
                    return Enum.ToObject(enumType, Read());
                case Tag.Bytes:
                    byte[] bytes = ReadBytes(ReadLength(1));
                    _Objects.Add(bytes);
                    return bytes;
                case Tag.Array: return ReadArray();
                case Tag.Struct:
                    Type structType = ReadType();
                    if (!structType.IsValueType || !Shape.CanSerialize(structType))
                        throw new SerializationException(structType + " cannot be read as a struct.");
                    object box = Activator.CreateInstance(structType);
                    ReadFields(structType, Shape.Of(structType), box);
                    return box;
                case Tag.Object: return ReadObject();
                default: throw new SerializationException("Unknown value tag " + (byte)tag + ".");
            }
        }

        /// <summary>Adds the items of the dictionaries read, inner ones first.</summary>
        public void Finish()
        {
            foreach (KeyValuePair<IDictionary, object[]> pending in _Pending)
            {
                pending.Key.Clear();
                for (int i = 0; i < pending.Value.Length; i += 2)
                    pending.Key.Add(pending.Value[i], pending.Value[i + 1]);
            }
        }

        /// <summary>
        /// Rebuilds an object through its parameterless constructor, public or not, so that the
        /// initializers of its [NonSerialized] fields run; without one, it is left uninitialized.
        /// </summary>
        private object ReadObject()
        {
            Type type = ReadType();
            if (type.IsValueType || type.IsArray || type.IsAbstract || type.ContainsGenericParameters || !Shape.CanSerialize(type))
                throw new SerializationException(type + " cannot be read as an object.");
            Shape shape = Shape.Of(type);
            object obj = shape.Constructor != null ? shape.Constructor.Invoke(null) : FormatterServices.GetUninitializedObject(type);
            _Objects.Add(obj);
            ReadFields(type, shape, obj);
            if (shape.IsList)
            {
                IList list = (IList)obj;
                list.Clear();
                int count = ReadLength(1);
                for (int i = 0; i < count; i++)
                    list.Add(Read());
            }
            else if (shape.IsDictionary)
            {
                object[] entries = new object[2 * ReadLength(2)];
                for (int i = 0; i < entries.Length; i++)
                    entries[i] = Read();
                _Pending.Add(new KeyValuePair<IDictionary, object[]>((IDictionary)obj, entries));
            }
            return obj;
        }

        private void ReadFields(Type type, Shape shape, object obj)
        {
            FieldInfo[] layout;
            if (!_Layouts.TryGetValue(type, out layout))
            {
                layout = new FieldInfo[ReadLength(1)];
                for (int i = 0; i < layout.Length; i++)
                    shape.ByName.TryGetValue(_R.ReadString(), out layout[i]);
                _Layouts.Add(type, layout);
            }
            foreach (FieldInfo field in layout)
            {
                object value = Read();
                if (field != null)
                    field.SetValue(obj, value);
            }
        }

        private Array ReadArray()
        {
            Type element = ReadType();
            int rank = _R.ReadByte();
            if (rank < 1)
                throw new SerializationException("Array of rank 0.");
            int[] lengths = new int[rank];
            long total = 1;
            for (int d = 0; d < rank; d++)
            {
                lengths[d] = ReadLength(1);
                total *= lengths[d];
                CheckRemaining(total);
            }
            Array array = Array.CreateInstance(element, lengths);
            _Objects.Add(array);
            int[] index = new int[rank];
            for (long i = 0; i < total; i++)
            {
                array.SetValue(Read(), index);
                // Row-major order, as the writer's foreach enumerates.
                for (int d = rank - 1; d >= 0 && ++index[d] == lengths[d]; d--)
                    index[d] = 0;
            }
            return array;
        }

        private Type ReadType()
        {
            int index = _R.ReadInt32();
            if (index >= 0 && index < _Types.Count)
                return _Types[index];
            if (index != _Types.Count)
                throw new SerializationException("Reference to an unknown type index " + index + ".");
            Type type = Resolve(_R.ReadString());
            _Types.Add(type);
            return type;
        }

        /// <summary>
        /// Finds a type by assembly-qualified name; failing that, by the simple names of the
        /// assemblies already loaded, so that types of an assembly that was not loaded by its full
        /// name (or of another version) resolve too.
        /// </summary>
        private static Type Resolve(string name)
        {
            lock (_Resolved)
            {
                Type type;
                if (_Resolved.TryGetValue(name, out type))
                    return type;
                try
                {
                    type = Type.GetType(name, false);
                }
                catch (Exception)
                {
                }
                if (type == null)
                    type = Type.GetType(name, FindLoadedAssembly, null, false);
                if (type == null)
                    throw new SerializationException("Cannot find type " + name + ".");
                _Resolved.Add(name, type);
                return type;
            }
        }

        private static Assembly FindLoadedAssembly(AssemblyName name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                if (string.Equals(assembly.GetName().Name, name.Name, StringComparison.OrdinalIgnoreCase))
                    return assembly;
            return null;
        }

        /// <summary>Reads a count, which garbage must not turn into a huge allocation.</summary>
        private int ReadLength(int minBytesEach)
        {
            int length = _R.ReadInt32();
            if (length < 0)
                throw new SerializationException("Negative length " + length + ".");
            CheckRemaining((long)length * minBytesEach);
            return length;
        }

        private void CheckRemaining(long bytes)
        {
            Stream s = _R.BaseStream;
            if (s.CanSeek && bytes > s.Length - s.Position)
                throw new SerializationException("The data is truncated.");
        }

        private byte[] ReadBytes(int count)
        {
            byte[] bytes = _R.ReadBytes(count);
            if (bytes.Length != count)
                throw new EndOfStreamException();
            return bytes;
        }
    }
}
