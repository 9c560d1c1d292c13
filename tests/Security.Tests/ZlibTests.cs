/*
 * Packs repeated JSON text with ZOutputStream at level -1, zlib's default level. The result is
 * smaller than the input and starts with 0x78, the first byte of a zlib header. Writing the packed
 * bytes through a ZOutputStream made without a level inflates them. The file it writes then
 * matches the original byte for byte.
 */
using System.IO;
using System.Text;
using ComponentAce.Compression.Libs.zlib;
using Xunit;

namespace Security.Tests
{
    // The way HomeUtility packs a design file and unpacks it again.
    public class ZlibTests
    {
        [Fact]
        public void PackedFileUnpacksToTheSameBytes()
        {
            byte[] original = Encoding.UTF8.GetBytes(new StringBuilder().Insert(0, "{\"walls\":[1,2,3]}", 200).ToString());
            var compress = new ZOutputStream(new MemoryStream(), -1);
            compress.Write(original, 0, original.Length);
            byte[] packed;
            compress.Close(out packed);
            Assert.Equal(0x78, packed[0]);
            Assert.True(packed.Length < original.Length);

            string path = Path.Combine(Path.GetTempPath(), "unpacked-" + System.Guid.NewGuid().ToString("N"));
            using (ZOutputStream unZipStream = new ZOutputStream(new FileStream(path, FileMode.Create)))
            {
                unZipStream.Write(packed, 0, packed.Length);
            }
            // The temporary file is deleted only when the comparison passes.
            Assert.Equal(original, File.ReadAllBytes(path));
            File.Delete(path);
        }
    }
}
