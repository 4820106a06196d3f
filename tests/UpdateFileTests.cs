/*
 * Builds zip packages with the .esg extension in the temp folder. The tests check how UpdateFile
 * finds the bin, ant and fpga parts in them, and that a package which does not exist is rejected.
 */
namespace Updater.Tests
{
    using System;
    using System.IO;

    using Ionic.Zip;

    using Updater.CoreModule;

    using Xunit;

    public class UpdateFileTests
    {
        private static string ZipPackage(params string[] partNames)
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".esg");
            using (var zip = new ZipFile())
            {
                foreach (var partName in partNames)
                {
                    // Each entry's text is its name plus " image", so reading a path back shows
                    // which entry it points at.
                    zip.AddEntry(partName, partName + " image");
                }

                zip.Save(path);
            }

            return path;
        }

        [Fact]
        public void PackageWithAllThreePartsIsValidAndPointsAtEachPart()
        {
            // The names carry versions and prefixes and an extra notes file is included, yet the
            // package must still be valid.
            var updateFile = new UpdateFile(ZipPackage("SWUpdater_2.1.bin", "501010-000113_ant.bin", "fpga_3.rbr", "notes.txt"));

            Assert.True(updateFile.IsFileValid());
            Assert.Equal("SWUpdater_2.1.bin image", File.ReadAllText(updateFile.BinFilePath));
            Assert.Equal("501010-000113_ant.bin image", File.ReadAllText(updateFile.AntFilepath));
            Assert.Equal("fpga_3.rbr image", File.ReadAllText(updateFile.FpgaFilePath));
        }

        [Fact]
        public void PackageLackingAPartIsNotValid()
        {
            // With no ant entry the package is invalid and AntFilepath stays null, even though bin
            // and fpga entries are present.
            var updateFile = new UpdateFile(ZipPackage("swupdater.bin", "fpga.rbr"));

            Assert.False(updateFile.IsFileValid());
            Assert.Null(updateFile.AntFilepath);
        }

        [Fact]
        public void MissingFileThrows()
        {
            Assert.Throws<ArgumentException>(() => new UpdateFile(Path.Combine(Path.GetTempPath(), "no such update.esg")));
        }
    }
}
