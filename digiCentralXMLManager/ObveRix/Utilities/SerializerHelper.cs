/*
 * Loads an object of type T from an XML file with XmlSerializer. A missing file gives false and
 * default(T). A file that fails to open or deserialize is deleted before false is returned, so the
 * next attempt starts without it.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace ObveRix.Utilities
{
    internal sealed class SerializerHelper
    {
        public static bool TryDeserialize<T>(string filename, out T o)
        {
            try
            {
                if (File.Exists(filename))
                {
                    var ser = new XmlSerializer(typeof(T));
                    using (var s = new FileStream(filename, FileMode.Open))
                    {
                        o = (T)ser.Deserialize(s);
                        s.Close();
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                File.Delete(filename);
            }
            o = default(T);
            return false;
        }
    }
}
