/*
 * Checks profile creation, export, import, loading, deletion and name checks through
 * ProfileManager, against the fixed folders it works in. Each test starts from a clean tree in
 * which the constructor writes known current files: a settings file, a visual-settings file, a
 * spec file and a logo image. A profile is a folder named after it that holds a zip of the same
 * name, and the current profile's name is kept in a text file. The collection attribute keeps
 * xUnit from running these tests in parallel with the others in that collection, since they all
 * share the same folders.
 */
using System;
using System.IO;
using System.Linq;
using Ionic.Zip;
using RendaBex.Core.Profile;
using Xunit;

namespace PLS.Tests.Wizard
{
    // The profiles are folders and zips under PLS\Profiles of the public documents, made from the
    // current files: PLS\spec.xlsx and the Settings and Images folders (under Mono, with
    // MONO_IOMAP, /CalvoMex/PLS/...). The profiles tab's dialogs are WPF, so the jobs are taken
    // through ProfileManager, as the tab's ViewModel calls it.
    [Collection("Wizard spec")]
    public class ProfileTests : IDisposable
    {
        /// <summary>
        /// This is the expected settings text after a load or import. Later steps overwrite the
        /// current file with different text, to show the restored text came from the profile.
        /// </summary>
        private const string Settings = "Device=Speed\r\nGap Tolerance=100.0\r\n";
        private readonly ProfileManager manager;

        public ProfileTests()
        {
            // Paths are fixed rather than made per test, so leftovers from an earlier run are
            // removed first.
            Clean();
            manager = new ProfileManager();
            Directory.CreateDirectory(manager.PLSSettingsFolder);
            Directory.CreateDirectory(manager.DefaultPicDirPath);
            File.WriteAllText(manager.DefaultSettingsPath, Settings);
            File.WriteAllText(manager.DefaultVisualSettingsPath, "NumberOfControls=0\r\n");
            File.WriteAllText(manager.DefaultTolerancePath, "spec");
            File.WriteAllText(manager.DefaultPicDirPath + "Logo.png", "logo");
        }

        public void Dispose()
        {
            Clean();
        }

        [Fact]
        public void ProfileMadeFromTheCurrentFilesIsZippedUnderItsNameAndBecomesCurrent()
        {
            Assert.True(manager.CreateProfileFromCurrent("Line A"));

            Assert.Contains("Line A", manager.AvailableProfiles);
            Assert.Equal("Line A", manager.CurrentLoadedProfile);
            Assert.Equal("Line A", File.ReadAllText(manager.CurrentProfileTextPath));
            using (ZipFile zip = ZipFile.Read(Zip("Line A")))
            {
                // Entries sit under a folder named after the profile. Ordinal sorting makes the
                // comparison independent of the order inside the zip.
                Assert.Equal(new[] { "Line A/Logo.png", "Line A/Settings.data", "Line A/VisualSettings.data", "Line A/spec.xlsx" },
                    zip.EntryFileNames.OrderBy(n => n, StringComparer.Ordinal));
            }
        }

        [Fact]
        public void ExportedProfileIsImportedUnderTheNameOfItsFile()
        {
            manager.CreateProfileFromCurrent("Line A");
            manager.SelectedProfileName = "Line A";
            Directory.CreateDirectory(manager.PLSPath + "Export");
            // The export file name differs from the profile name, so the import can be seen taking
            // its name from the file.
            string exported = manager.PLSPath + "Export\\Line B.zip";

            Assert.True(manager.ExportProfile(exported));
            // The export is a byte-for-byte copy of the profile's zip.
            Assert.Equal(File.ReadAllBytes(Zip("Line A")), File.ReadAllBytes(exported));
            // The current settings change before the import, so the check below shows the imported
            // profile holds the exported file's settings.
            File.WriteAllText(manager.DefaultSettingsPath, "Device=Energy\r\n");
            Assert.True(manager.ImportProfile(exported));

            Assert.Equal("Line B", manager.SelectedProfileName);
            Assert.Equal(Settings, File.ReadAllText(manager.DefaultProfilePath + "Line B\\Settings.data"));
            // Importing must add the name once.
            Assert.Equal(1, manager.AvailableProfiles.Count(p => p == "Line B"));
            using (ZipFile zip = ZipFile.Read(Zip("Line B")))
            {
                Assert.Contains("Line B/Settings.data", zip.EntryFileNames);
            }
        }

        [Fact]
        public void LoadedProfilePutsItsFilesBackInPlace()
        {
            manager.CreateProfileFromCurrent("Line A");
            // The current files are changed or deleted so that the load has to put each one back.
            File.WriteAllText(manager.DefaultSettingsPath, "Device=Energy\r\n");
            File.Delete(manager.DefaultTolerancePath);
            File.Delete(manager.DefaultPicDirPath + "Logo.png");
            manager.SelectedProfileName = "Line A";

            Assert.True(manager.LoadProfile());

            Assert.Equal(Settings, File.ReadAllText(manager.DefaultSettingsPath));
            Assert.Equal("spec", File.ReadAllText(manager.DefaultTolerancePath));
            Assert.Equal("logo", File.ReadAllText(manager.DefaultPicDirPath + "Logo.png"));
            // The load's temporary folder is removed afterwards.
            Assert.False(Directory.Exists(manager.tempFolder));
            Assert.Equal("Line A", File.ReadAllText(manager.CurrentProfileTextPath));
        }

        [Fact]
        public void DeletedProfileLeavesTheListAndTheDisk()
        {
            manager.CreateProfileFromCurrent("Line A");
            manager.SelectedProfileName = "Line A";

            Assert.True(manager.DeleteSelectedProfile());

            Assert.DoesNotContain("Line A", manager.AvailableProfiles);
            Assert.False(Directory.Exists(manager.DefaultProfilePath + "Line A"));
        }

        [Fact]
        public void ProfileNamedWithACharacterThePathRefusesIsNotMade()
        {
            manager.CreateProfileFromCurrent("Line A");
            // The first character the platform rejects in paths is put into the name.
            string name = "Line" + Path.GetInvalidPathChars()[0] + "B";

            Assert.False(manager.CreateProfileFromCurrent(name));

            Assert.DoesNotContain(name, manager.AvailableProfiles);
            // The refused name leaves the earlier profile current, both in memory and on disk.
            Assert.Equal("Line A", manager.CurrentLoadedProfile);
            Assert.Equal("Line A", File.ReadAllText(manager.CurrentProfileTextPath));
        }

        private string Zip(string profile)
        {
            // The zip sits inside the profile's folder and has the profile's own name.
            return manager.DefaultProfilePath + profile + "\\" + profile + ".zip";
        }

        private static void Clean()
        {
            // A fresh manager is made only to get its paths.
            ProfileManager paths = new ProfileManager();
            foreach (string folder in new[] { "Profiles", "Settings", "Images", "Temp", "SpecBackUp", "Export" })
            {
                if (Directory.Exists(paths.PLSPath + folder))
                {
                    Directory.Delete(paths.PLSPath + folder, true);
                }
            }
            // The spec file sits outside the listed folders, so it is deleted on its own.
            File.Delete(paths.DefaultTolerancePath);
        }
    }
}
