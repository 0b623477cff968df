/*
 * Saves a DataPack to a file with BinaryFormatter and loads one back through a binder that throws
 * for any type name other than DataPack's. Both methods catch every exception silently, so a
 * failed save gives no signal and a failed load returns null.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Runtime.Serialization;

namespace DPackLib
{
    public class BinSerializer
    {
        
        public void SerializeData(DataPack data, string path)
        {

            BinaryFormatter formatter = new BinaryFormatter();
            try
            {
                using (Stream stream = new FileStream(path, FileMode.OpenOrCreate))
                {
                    formatter.Serialize(stream, data);
                }
            }
            catch
            { }
        }

        public DataPack DeSerializeData(string path)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new DataPackBinder();
            DataPack data = null;
            try
            {
                // OpenOrCreate creates an empty file when none exists; deserializing that empty
                // stream throws, and the method returns null.
                using (Stream stream = new FileStream(path, FileMode.OpenOrCreate))
                {
                    data = (DataPack)formatter.Deserialize(stream);
                }
            }
            catch
            { }
            return data;
        }

        // only allows the packet type to be read back
        private sealed class DataPackBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Only the type name is compared; the assembly name passed in is ignored.
                if (typeName == typeof(DataPack).FullName)
                    return typeof(DataPack);
                throw new SerializationException("Unexpected type in data file.");
            }
        }
    }
}
