/*
 * Round-trips a small ISerializable type through Serializer into a file under a temp folder that
 * does not exist yet, then checks that both fields come back and that reading an absent file
 * yields null.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using Xunit;

namespace Belnelia.SupplyChain.DotNet.Util.Tests
{
    public class SerializerTests
    {
        [Serializable]
        private class Tank : ISerializable
        {
            public string Name;
            public double Volume;

            public Tank(string name, double volume)
            {
                Name = name;
                Volume = volume;
            }

            protected Tank(SerializationInfo info, StreamingContext context)
            {
                Name = info.GetString("Name");
                Volume = info.GetDouble("Volume");
            }

            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                info.AddValue("Name", Name);
                info.AddValue("Volume", Volume);
            }
        }

        [Fact]
        public void ObjectIsWrittenIntoANewFolderAndReadBack()
        {
            // The random folder is never created here, so the test expects SerializeObject to
            // create it.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "tank.bin");
            Serializer serializer = new Serializer();
            serializer.SerializeObject(file, new Tank("T-101", 1250.5));

            Tank tank = (Tank)serializer.DeSerializeObject(file);
            Assert.Equal("T-101", tank.Name);
            Assert.Equal(1250.5, tank.Volume);
            // An absent file is expected to return null rather than throw.
            Assert.Null(serializer.DeSerializeObject(file + ".missing"));
        }
    }
}
