/*
 * Writes a sample object through FileUtils.SaveToJson into a fresh temporary folder and reads it
 * back with LoadFromJson. The test checks that a string, a Guid and a double array (with a
 * fractional and a negative value) survive the trip. It also checks that loading a path that does
 * not exist throws FileNotFoundException instead of returning a default.
 */
using System;
using System.IO;
using clUtils.log;
using RalleTo.Utils;
using Xunit;

namespace RalleToTests
{
    public class FileUtilsTests
    {
        public class Sample
        {
            public string Name { get; set; }
            public Guid ID { get; set; }
            public double[] Values { get; set; }
        }

        [Fact]
        public void SavedJsonLoadsBackAndMissingFileThrowsFileNotFound()
        {
            // A new temporary subfolder per run keeps the file name from colliding with earlier
            // runs.
            var dir = Directory.CreateTempSubdirectory();
            var path = Path.Combine(dir.FullName, "windows.conf");
            var logger = new NullLogger();
            var saved = new Sample { Name = "tile", ID = Guid.NewGuid(), Values = new[] { 1.5, -2d } };

            FileUtils.SaveToJson(saved, path, logger);
            var loaded = FileUtils.LoadFromJson<Sample>(path, logger);

            Assert.Equal(saved.Name, loaded.Name);
            Assert.Equal(saved.ID, loaded.ID);
            Assert.Equal(saved.Values, loaded.Values);
            Assert.Throws<FileNotFoundException>(() => FileUtils.LoadFromJson<Sample>(Path.Combine(dir.FullName, "none.conf"), logger));
        }
    }
}
