/*
 * Writes an ISerializable object graph to a file with BinaryFormatter and reads it back. A file
 * that is missing on load yields null rather than an exception.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace Belnelia.SupplyChain.DotNet.Util
{
    public class Serializer
    {
        public void SerializeObject(string pathFilename, ISerializable serialize)
        {
            // We want to ensure that we create the target directory before attempting to serialize
            FileInfo fileInfo = new FileInfo(pathFilename);
            // Creating missing directories keeps File.Open from failing on the path.
            if(!fileInfo.Directory.Exists)
            {
                Directory.CreateDirectory(fileInfo.DirectoryName);
            }

            // FileMode.Create replaces any existing file. The stream is closed even when
            // serialization throws, which can leave a partial file.
            Stream stream = File.Open(pathFilename, FileMode.Create);   
            try
            {
                BinaryFormatter formatter = new  BinaryFormatter();

                formatter.Serialize(stream, serialize);
            }
            finally
            {
                stream.Close();
            }
        }

        public ISerializable DeSerializeObject(string PathFilename)
        {
            if(File.Exists(PathFilename))
            {
                Stream stream = File.Open(PathFilename, FileMode.Open);   
                try
                {
                    BinaryFormatter formatter = new  BinaryFormatter();
                    // A stored object that does not implement ISerializable throws
                    // InvalidCastException here.
                    return (ISerializable)formatter.Deserialize(stream);
                }
                finally
                {
                    stream.Close();
                }
            }
            return null;
        }


    }
}
