/*
 * Keeps an in-memory list of projects and persists it as XML to the file given by
 * GetStorageDbPath. Name, query and connection string are held as base64 strings from
 * Functions.Encrypt. LoadProjects fills the list from disk, while Projects and Get hand out
 * decrypted copies. SaveProject and Remove find entries by decrypted name, ignoring case, then
 * rewrite the whole file through SaveProjects. One shared instance, created under a lock, is
 * reached through Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;

using syraVo.Tools.SqlQuery2Excel.InternalStorage.Helpers;

namespace syraVo.Tools.SqlQuery2Excel.InternalStorage
{
    public sealed class Storage
    {

        private static readonly object padlock = new object();
        private static Storage instance = null;


        /// <summary>
        /// Starting with an empty list lets Get, Remove and SaveProject run even when LoadProjects
        /// was never called.
        /// </summary>
        private Storage()
        {
            projects = new List<Project>();
        }


        public static Storage Instance
        {
            get
            {
                // The check and creation both happen inside the lock, so threads that read
                // Instance at the same moment still get the same object.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new Storage();
                    }
                    return instance;
                }
            }
        }


        #region Members
        public List<Project> Projects
        {
            get
            {
                // An empty list is returned as the stored list itself; otherwise new decrypted
                // copies are built, so edits to the returned items never reach storage.
                if (projects == null || projects.Count == 0) return projects;

                List<Project> list = new List<Project>();
                foreach (Project item in projects)
                {
                    // CboDateFormat is copied unchanged because it is stored unencrypted.
                    Project project = new Project()
                    {
                        Name = Functions.Instance.Decrypt(item.Name),
                        SqlQuery = Functions.Instance.Decrypt(item.SqlQuery),
                        ConnectionString = Functions.Instance.Decrypt(item.ConnectionString),
                        CboDateFormat = item.CboDateFormat
                    };
                    list.Add(project);
                };

                // Sorts by decrypted name, so "alpha" comes before "beta" whatever order the
                // entries were saved in.
                list = (list.OrderBy(x => x.Name)).ToList();

                return list;
            }
        }

        #region Private Properties
        private List<Project> projects { get; set; }
        #endregion Private Properties
        #endregion Members



        #region Methods

        /// <summary>
        /// Get a project by name
        /// </summary>
        /// <param name="projectName"></param>
        /// <returns></returns>
        public Project Get(string projectName)
        {
            // Each stored name is decrypted and lowered before comparing, so "Sales" finds
            // "sales"; with duplicates the first entry wins.
            Project item = projects
                        .Where(x => Functions.Instance.Decrypt(x.Name).ToLower() == projectName.ToLower())
                        .FirstOrDefault();

            Project result = null;
            if (item != null)
            {
                // Callers get a decrypted copy, or null when no name matches.
                result = new Project()
                {
                    Name = Functions.Instance.Decrypt(item.Name),
                    SqlQuery = Functions.Instance.Decrypt(item.SqlQuery),
                    ConnectionString = Functions.Instance.Decrypt(item.ConnectionString),
                    CboDateFormat = item.CboDateFormat
                };
            }

            return result;
        }




        /// <summary>
        /// Load Stored Projects
        /// </summary>
        public void LoadProjects()
        {
            // Resetting first means a missing or unreadable file leaves an empty list, because the
            // catch below swallows every error.
            projects = new List<Project>();
            try
            {
                // FileMode.Open throws when the file does not exist yet, for example on first run,
                // and that case ends in the catch.
                using (Stream stream = File.Open(Functions.Instance.GetStorageDbPath(), FileMode.Open))
                using (XmlReader reader = XmlReader.Create(stream))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<Project>));

                    // The result keeps the encrypted field values that SaveProjects wrote.
                    projects = (List<Project>)serializer.Deserialize(reader);
                }
            }
            catch
            {
                //limit error handling (currently not required)
            }

        }




        /// <summary>
        /// Delete Project from local storage
        /// </summary>
        /// <param name="project"></param>
        public void Remove(Project project)
        {
            // Stored names are decrypted and compared with the plain project.Name, ignoring case.
            foreach (Project item in projects)
            {
                if (Functions.Instance.Decrypt(item.Name).ToLower() == project.Name.ToLower())
                {
                    // Returning right after Remove stops the foreach before it moves on over the
                    // changed list, and only the first match is removed.
                    projects.Remove(item);
                    // The file is rewritten only when an entry was actually removed.
                    SaveProjects();
                    return;
                }
            }
        }


        /// <summary>
        /// Store projects to local storage
        /// </summary>
        /// <param name="changedProject"></param>
        public void SaveProject(Project changedProject)
        {
            // A null project or an empty name is ignored, and nothing is saved.
            if (changedProject != null && !string.IsNullOrEmpty(changedProject.Name))
            {
                Project oldProject = projects
                            .Where(x => Functions.Instance.Decrypt(x.Name).ToLower() == changedProject.Name.ToLower())
                            .FirstOrDefault();
                // The existing entry keeps its list position and gets freshly encrypted values;
                // the new name's casing replaces the old one.
                if (oldProject != null)
                {
                    oldProject.Name = Functions.Instance.Encrypt(changedProject.Name);
                    oldProject.SqlQuery = Functions.Instance.Encrypt(changedProject.SqlQuery);
                    oldProject.ConnectionString = Functions.Instance.Encrypt(changedProject.ConnectionString);
                    oldProject.CboDateFormat = changedProject.CboDateFormat;
                }
                else
                {
                    // Add encrypts the caller's object in place, so after this call changedProject
                    // holds encrypted strings.
                    Add(changedProject);
                }

                SaveProjects();
            }
        }




        /// <summary>
        /// Store projects to local storage
        /// </summary>
        public void SaveProjects()
        {
            // FileMode.Create truncates or creates the file, so the whole list is written every
            // time.
            using (Stream stream = File.Open(Functions.Instance.GetStorageDbPath(), FileMode.Create))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<Project>));
                serializer.Serialize(stream, projects);
            }
        }

        /// <summary>
        /// Add the given project to local storage. The content of the project is encrypted here.
        /// </summary>
        /// <param name="project"></param>
        private void Add(Project project)
        {
            // The argument itself is changed and becomes the stored entry.
            project.Name = Functions.Instance.Encrypt(project.Name);
            project.SqlQuery = Functions.Instance.Encrypt(project.SqlQuery);
            project.ConnectionString = Functions.Instance.Encrypt(project.ConnectionString);

            projects.Add(project);
        }
        #endregion Methods
    }
}
