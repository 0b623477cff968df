/*
 * Defines the serializable record that BinSerializer saves and loads.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace DPackLib
{
    [Serializable]
    public class DataPack
    {
       // data message
        public string Message { get; set; }
        // data header
        public string PackDescription { get; set; }
        public bool IsReturned { get; set; }
        // data value
        public Double Data { get; set; }
        // creation time
        public long DateTimeTicks { get; set; }
    }
}
