/*
 * Unpacks a zip update package into a new random folder under the temp path. It then picks three
 * files by name, without regard to case: an "rbr" file for FpgaFilePath, a "bin" file starting
 * "501010-000113" for AntFilepath, and a "bin" file starting "swupdater" for BinFilePath.
 * Extraction runs in the constructor. IsFileValid then reports whether all three paths were found
 * and still exist.
 */
using System.Diagnostics.Contracts;
using System.IO;
using System;
using Ionic.Zip;

namespace Updater.CoreModule
{
    public class UpdateFile
    {
        public UpdateFile(string filePath)
        {
            BinFilePath = null;

            if (filePath == null)
                throw new ArgumentNullException("filePath");

            // The file's existence is checked here; whether it is a valid zip shows up only when
            // ZipFile.Read fails during extraction.
            if (!File.Exists(filePath))
                throw new ArgumentException("file path points to a file that does not exist");

            UpdateFilePath = filePath;

            UpdateFileContents();
        }

        private void UpdateFileContents()
        {
            // Each construction extracts into a different folder.
            string tempFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(tempFolder);

            using (ZipFile zip = ZipFile.Read(UpdateFilePath))
            {
                zip.ExtractAll(tempFolder);
            }

            // Only files directly inside the folder are examined. If several names match one rule,
            // the last one enumerated wins.
            foreach (var file in Directory.GetFiles(tempFolder))
            {
                var filename = Path.GetFileName(file);

                // Checks ends with "rbr" with no dot, so any name ending in those letters counts,
                // and this rule is tried before the two "bin" rules.
                if (filename.ToLower().EndsWith("rbr"))
                {
                    this.FpgaFilePath = file;
                }
                else if (filename.ToLower().StartsWith("501010-000113") &&
                         filename.ToLower().EndsWith("bin"))
                {
                    this.AntFilepath = file;
                }
                else if (filename.ToLower().StartsWith("swupdater") &&
                         filename.ToLower().EndsWith("bin"))
                {
                    this.BinFilePath = file;
                }
            }
        }

        public bool IsFileValid()
        {
            return BinFilePath != null && File.Exists(BinFilePath) && AntFilepath != null && File.Exists(AntFilepath) && FpgaFilePath != null
                   && File.Exists(FpgaFilePath);
        }

        #region Properties

        public string UpdateFilePath { get; private set; }

        public string BinFilePath { get; private set; }

        public string AntFilepath { get; private set; }

        public string FpgaFilePath { get; private set; }

        #endregion
    }
}
