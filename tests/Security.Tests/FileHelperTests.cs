/*
 * Checks FileHelper.CopyFile's overwrite flag on a real temporary directory: the first copy
 * creates the file, a copy without overwrite onto an existing file returns false and leaves its
 * content, and a copy with overwrite replaces it.
 */
using System.IO;
using MinoLix.Core.IO;
using Xunit;

namespace Security.Tests
{
    public class FileHelperTests
    {
        [Fact]
        public void CopyWithoutOverwriteKeepsTheExistingFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "fh-" + System.Guid.NewGuid().ToString("N"));
            string src = Path.Combine(dir, "bundled.db");
            // The user folder does not exist yet, so the first copy returning true and writing the
            // content shows CopyFile creates the missing directory.
            string dst = Path.Combine(dir, "user", "huanwuvr.db");
            Directory.CreateDirectory(dir);
            File.WriteAllText(src, "bundled");

            Assert.True(FileHelper.CopyFile(src, dst, false));
            Assert.Equal("bundled", File.ReadAllText(dst));

            File.WriteAllText(dst, "user rows");
            // A false return is the only sign the copy was skipped; the file keeps the rows
            // written into it.
            Assert.False(FileHelper.CopyFile(src, dst, false));
            Assert.Equal("user rows", File.ReadAllText(dst));

            Assert.True(FileHelper.CopyFile(src, dst, true));
            Assert.Equal("bundled", File.ReadAllText(dst));
            Directory.Delete(dir, true);
        }
    }
}
