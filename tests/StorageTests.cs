/*
 * Checks project persistence through the shared Storage.Instance singleton. Each test saves,
 * lists, removes or reloads projects, then asserts on the in-memory list or on the raw store file.
 * Because the singleton is shared, the constructor points the data folder at a fresh temp
 * directory and reloads, so every test starts from an empty store; Dispose deletes that directory.
 */
using System;
using System.IO;
using System.Linq;
using syraVo.Tools.SqlQuery2Excel.InternalStorage;
using syraVo.Tools.SqlQuery2Excel.InternalStorage.Helpers;
using Xunit;

namespace SqlQuery2Excel.Tests
{
    /// <summary>
    /// Runs the Save, Load and Delete jobs through Storage.Instance as the dialogs call it, each
    /// test on an empty store of its own.
    /// </summary>
    public class StorageTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own random folder.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public StorageTests()
        {
            // Mono takes LocalApplicationData from XDG_DATA_HOME, so the user's real store is
            // never touched.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "data"));
            // Reloading after the variable changes replaces any list left in the singleton by an
            // earlier test.
            Storage.Instance.LoadProjects();
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>
        /// The query and connection string embed the name, so a reloaded record shows which save it
        /// came from. For example, "Sales" gives "select * from SalesOrders".
        /// </summary>
        private static Project NewProject(string name)
        {
            return new Project
            {
                Name = name,
                SqlQuery = "select * from " + name + "Orders",
                ConnectionString = "Data Source=localhost;Initial Catalog=" + name + "Db",
                CboDateFormat = "dd.MM.yyyy HH:mm"
            };
        }

        [Fact]
        public void SavedProjectLoadsBackFromTheFile()
        {
            Storage.Instance.SaveProject(NewProject("Sales"));
            Storage.Instance.LoadProjects();

            Project project = Storage.Instance.Projects.Single();
            Assert.Equal("Sales", project.Name);
            Assert.Equal("select * from SalesOrders", project.SqlQuery);
            Assert.Equal("Data Source=localhost;Initial Catalog=SalesDb", project.ConnectionString);
            Assert.Equal("dd.MM.yyyy HH:mm", project.CboDateFormat);
        }

        [Fact]
        public void ProjectsAreListedDecryptedAndSortedByName()
        {
            // Zeta is saved first and nothing is reloaded, so Alpha coming first shows that the
            // list is ordered straight after the saves.
            Storage.Instance.SaveProject(NewProject("Zeta"));
            Storage.Instance.SaveProject(NewProject("Alpha"));

            Assert.Equal(new[] { "Alpha", "Zeta" }, Storage.Instance.Projects.Select(x => x.Name));
        }

        [Fact]
        public void SavingUnderAnExistingNameInOtherCaseOverwritesIt()
        {
            Storage.Instance.SaveProject(NewProject("Sales"));
            // The lookup by "SALES" finds the project saved as "Sales", so names match regardless
            // of case.
            Assert.Equal("Sales", Storage.Instance.Get("SALES").Name);
            Assert.Equal("dd.MM.yyyy HH:mm", Storage.Instance.Get("SALES").CboDateFormat);

            // This save replaces that entry, leaving one project named "SALES" with the query
            // "select * from SALESOrders".
            Storage.Instance.SaveProject(NewProject("SALES"));
            Storage.Instance.LoadProjects();

            Project project = Storage.Instance.Projects.Single();
            Assert.Equal("SALES", project.Name);
            Assert.Equal("select * from SALESOrders", project.SqlQuery);
        }

        [Fact]
        public void RemovedProjectIsGoneFromTheFile()
        {
            Storage.Instance.SaveProject(NewProject("Sales"));
            Storage.Instance.SaveProject(NewProject("Stock"));

            Storage.Instance.Remove(Storage.Instance.Projects.First(x => x.Name == "Sales"));
            Storage.Instance.LoadProjects();

            Assert.Equal(new[] { "Stock" }, Storage.Instance.Projects.Select(x => x.Name));
        }

        [Fact]
        public void FileHoldsNameQueryAndConnectionStringEncrypted()
        {
            Storage.Instance.SaveProject(NewProject("Sales"));

            // The name, query and connection string must not appear as plain text in the file,
            // while the date format appears as written.
            string file = File.ReadAllText(Functions.Instance.GetStorageDbPath());
            Assert.DoesNotContain("Sales", file);
            Assert.DoesNotContain("select", file);
            Assert.DoesNotContain("Catalog", file);
            Assert.Contains("dd.MM.yyyy HH:mm", file);
        }

        [Fact]
        public void MissingFileLoadsAsAnEmptyList()
        {
            Storage.Instance.SaveProject(NewProject("Sales"));
            // Deleting the file after a save checks that LoadProjects replaces the list instead of
            // keeping the earlier project.
            File.Delete(Functions.Instance.GetStorageDbPath());

            Storage.Instance.LoadProjects();

            Assert.Empty(Storage.Instance.Projects);
        }

        [Fact]
        public void NullOrUnnamedProjectIsNotSaved()
        {
            // Neither a null project nor an empty name is stored, and no file gets created.
            Storage.Instance.SaveProject(null);
            Storage.Instance.SaveProject(NewProject(""));

            Assert.Empty(Storage.Instance.Projects);
            Assert.False(File.Exists(Functions.Instance.GetStorageDbPath()));
        }
    }
}
