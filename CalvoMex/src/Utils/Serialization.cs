namespace CalvoMex.Utils
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Xml;
    using CalvoMex.Debugging;

    /// <summary>
    /// File for Serializing and Deserializing Objects to Xml.
    /// To Use: Make Sure Parms classes are tagged with
    /// DataContract tag and all Members being saved are
    /// tagged with DataMember tag. Then just call SaveAsXml()
    /// or LoadFromXml().
    /// </summary>
    public static class Serialization
    {
        /// <summary>
        /// Save an object as an xml stream using microsoft serialization.
        /// </summary>
        /// <typeparam name="T">Object Type that is being serialized.</typeparam>
        /// <param name="toSerialize">Object needing to be Serialized.</param>
        /// <param name="toStream">A stream to write to.</param>
        public static void SaveAsXml<T>(T toSerialize, Stream toStream)
        {
            // Types without DataContract are rejected up front, so no partial XML is written to
            // the stream.
            if (Attribute.GetCustomAttribute(typeof(T), typeof(DataContractAttribute)) == null)
            {
                throw new InvalidDataContractException("Serialization cannot save as xml an object that does not contain the DataContract attribute.");
            }

            try
            {
                // Disposing the XmlWriter flushes it; the caller's stream is the caller's to
                // dispose.
                using (var sw = XmlWriter.Create(toStream))
                {
                    var serializer = new DataContractSerializer(typeof(T));
                    serializer.WriteObject(sw, toSerialize);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex.Message, LogType.Error, ex);
                // Rethrowing with the exception object resets its stack trace to this line; the
                // logged exception still carries the original.
                throw ex;
            }
        }

        /// <summary>
        /// Read in an Xml stream and return an object.
        /// </summary>
        /// <typeparam name="T">Type of object to be returned.</typeparam>
        /// <param name="fromStream">Stream to get data from.</param>
        /// <returns>Object contained in the stream.</returns>
        public static T LoadFromXml<T>(Stream fromStream)
        {
            if (Attribute.GetCustomAttribute(typeof(T), typeof(DataContractAttribute)) == null)
            {
                throw new InvalidDataContractException("Serialization cannot load from xml an object that does not contain the DataContract attribute.");
            }

            try
            {
                var serializer = new DataContractSerializer(typeof(T));

                // The stream must contain the root element DataContractSerializer wrote for the
                // same type T, or ReadObject throws.
                return (T)serializer.ReadObject(fromStream);
            }
            catch (Exception ex)
            {
                Logger.Log(ex.Message, LogType.Error, ex);
                throw ex;
            }
        }
    }
}
