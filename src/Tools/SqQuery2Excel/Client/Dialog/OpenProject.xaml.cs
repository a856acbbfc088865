/*
 * Shows the projects held by the shared Storage singleton in a list, optionally narrowed by a text
 * filter, and returns the user's choice through SelectedProject. The caller shows the dialog
 * modally and reads SelectedProject once it has closed: OK and double-click set it, and Cancel
 * sets it to null. Delete removes the chosen project from storage and rebuilds the list. The list
 * is rebuilt on load, on Enter in the filter box, and by the refresh and clear buttons.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using syraVo.Tools.SqlQuery2Excel.InternalStorage;

namespace Tools.SqQuery2Excel.Client.Dialog
{
    public partial class OpenProject : Window
    {
        public OpenProject()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stays null unless OK or a double-click closes the dialog with a project selected.
        /// </summary>
        public Project SelectedProject { get; set; }

        /// <summary>
        /// Rebuilds the list from Storage.Instance.Projects each time. A blank or whitespace-only
        /// filter shows every project. Otherwise the filter is a case-insensitive substring match
        /// on name, query or connection string. For example, " Sales " becomes "sales" and matches
        /// a project named "MonthlySales".
        /// </summary>
        private void BindProjects()
        {
            lstProjects.Items.Clear();

            if (string.IsNullOrEmpty(txtFilter.Text.Trim()))
            {
                foreach (Project project in Storage.Instance.Projects)
                {
                    lstProjects.Items.Add(project);
                }
            }
            else
            {
                string filter = txtFilter.Text.Trim().ToLower();
                lstProjects.Items.Clear();

                foreach (Project project in Storage.Instance.Projects.Where(x => x.Name.ToLower().Contains(filter) || x.SqlQuery.ToLower().Contains(filter) || x.ConnectionString.ToLower().Contains(filter)))
                {
                    lstProjects.Items.Add(project);
                }
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            SelectedProject = null;
            Close();
        }

        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lstProjects.SelectedItem != null)
                {
                    Project project = lstProjects.SelectedItem as Project;
                    if (MessageBox.Show("Do you realy want to delete project " + project.Name + "?", "Delete?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // The list is rebuilt after removal so the deleted entry disappears at
                        // once; the log message uses the project reference taken before removal.
                        Storage.Instance.Remove(project);
                        BindProjects();
                        Log.Info("Sucess", "The project " + project.Name + " has been deleted.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures while deleting are reported through Log, and the dialog stays open.
                Log.Error("Exception occured", ex.Message);
            }
        }

        private void BtnFilterClear_Click(object sender, RoutedEventArgs e)
        {
            txtFilter.Text = "";
            BindProjects();
        }

        private void BtnFilterRefresh_Click(object sender, RoutedEventArgs e)
        {
            BindProjects();
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected this stores null, so the caller handles OK the same way as
            // Cancel.
            SelectedProject = lstProjects.SelectedItem as Project;
            Close();
        }

        private void LstProjects_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click on empty space leaves the dialog open.
            if (lstProjects.SelectedItem != null)
            {
                SelectedProject = lstProjects.SelectedItem as Project;
                Close();
            }
        }

        private void TxtFilter_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                BindProjects();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The list is first filled here, so storage must already be loaded when the dialog
            // opens.
            BindProjects();
        }
    }
}
