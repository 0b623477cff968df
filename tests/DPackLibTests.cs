/*
 * Tests DPackLib's binary serializer and mock data maker with xUnit, giving each test its own temp
 * directory, which the constructor makes and Dispose deletes with its contents. The serializer
 * tests write a pack and compare the five fields set on it, then expect null both for a file
 * holding another serialized type and for a path with no file. The mock tests ask for words of
 * lengths 1 to 12 and of length 0, and for a pack with a given description.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using DPackLib;
using Xunit;

namespace Tests
{
    public class DPackLibTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets a fresh directory named by
        /// a hyphen-free GUID, and no test sees another test's files.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public DPackLibTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void SerializerWritesPackAndReadsEveryFieldBack()
        {
            var path = Path.Combine(dir, "1-Speed.dat");
            var pack = new DataPack { Message = "hello", PackDescription = "1-Speed", IsReturned = true, Data = 12.34, DateTimeTicks = 637000000000000000 };

            new BinSerializer().SerializeData(pack, path);
            var read = new BinSerializer().DeSerializeData(path);

            Assert.Equal(pack.Message, read.Message);
            Assert.Equal(pack.PackDescription, read.PackDescription);
            Assert.True(read.IsReturned);
            Assert.Equal(pack.Data, read.Data);
            Assert.Equal(pack.DateTimeTicks, read.DateTimeTicks);
        }

        [Fact]
        public void SerializerReadsOtherTypesAndMissingFilesAsNull()
        {
            var otherPath = Path.Combine(dir, "other.dat");
            using (var stream = File.Create(otherPath))
            {
                new BinaryFormatter().Serialize(stream, new OtherType());
            }

            // OtherType is a valid serialized object, so a null result shows the serializer
            // rejects types other than DataPack rather than failing on the format.
            Assert.Null(new BinSerializer().DeSerializeData(otherPath));
            // The binder refuses the type before an instance of it is made.
            Assert.False(OtherType.Made);
            Assert.Null(new BinSerializer().DeSerializeData(Path.Combine(dir, "missing.dat")));
        }

        [Fact]
        public void MockWordsHaveTheAskedLength()
        {
            var maker = new MockDataMaker();
            for (int length = 1; length <= 12; length++)
            {
                Assert.Equal(length, maker.GenerateMockWord(length).Length);
            }
            // A length of 0 gives the text "Error !" instead of an empty word.
            Assert.Equal("Error !", maker.GenerateMockWord(0));
        }

        [Fact]
        public void MockPackCarriesDescriptionAndMessage()
        {
            var pack = new MockDataMaker().CreateMockDataPack("2-Fuel");

            Assert.Equal("2-Fuel", pack.PackDescription);
            // A freshly made mock pack is expected not to be marked as returned.
            Assert.False(pack.IsReturned);
            Assert.InRange(pack.Message.Length, 5, 14);
        }
    }

    [Serializable]
    public class OtherType
    {
        /// <summary>
        /// The flag is static because the test never gets hold of an instance that deserialization
        /// might build; the OnDeserialized callback sets it whenever one is made.
        /// </summary>
        public static bool Made;

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            Made = true;
        }
    }
}
