/*
 * Asks for a project name and returns it through ProjectName; the caller saves under that name
 * after the dialog closes and treats an empty name as cancel. Existing projects are listed from
 * Storage. Picking an existing name by typing, selecting or double-clicking asks for confirmation
 * before the dialog accepts it as an overwrite. Typed names are trimmed before they are checked or
 * returned.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using syraVo.Tools.SqlQuery2Excel.InternalStorage;

namespace Tools.SqQuery2Excel.Client.Dialog
{
    public partial class SaveProject : Window
    {
        public SaveProject()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Holds a trimmed, non-empty name only when the dialog closes by accepting a name; Cancel
        /// sets it to the empty string. Closing the window another way leaves it unset.
        /// </summary>
        public string ProjectName { get; set; }

        private void BindProjects()
        {
            lstProjects.Items.Clear();

            foreach (Project project in Storage.Instance.Projects)
            {
                lstProjects.Items.Add(project);
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The empty string is the cancel signal that the caller tests with IsNullOrEmpty.
            ProjectName = "";
            Close();
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // A blank or whitespace-only name does nothing, and the dialog stays open.
            if (!string.IsNullOrEmpty(txtSaveAs.Text.Trim()))
            {
                // A null result from Get means the name is free, so the dialog closes with no
                // prompt.
                if (Storage.Instance.Get(txtSaveAs.Text.Trim()) == null)
                {
                    ProjectName = txtSaveAs.Text.Trim();
                    Close();
                    return;
                }

                // Answering No keeps the dialog open so the name can be changed.
                if (MessageBox.Show("A project named " + txtSaveAs.Text.Trim() + " already exists." + Environment.NewLine + "Do you really want to overwrite the existing project?", "Overwrite?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    ProjectName = txtSaveAs.Text.Trim();
                    Close();
                }
            }
        }

        private void LstProjects_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click asks to overwrite straight away, ignores the text box, and returns
            // the selected project's exact name.
            if (lstProjects.SelectedItem != null && MessageBox.Show("A project with this name already exists." + Environment.NewLine + "Do you really want to overwrite the existing project?", "Overwrite?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                ProjectName = ((Project)lstProjects.SelectedItem).Name;
                Close();
            }
        }

        private void LstProjects_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selecting an entry copies its name into the box, so OK then overwrites that project
            // after confirmation. Clearing the selection leaves the box as it is.
            Project project = lstProjects.SelectedItem as Project;
            if (project != null)
            {
                txtSaveAs.Text = project.Name;
            }
        }

        private void TxtSaveAs_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter only submits when the box has text. BtnOK_Click trims again, so a name of only
            // spaces is still rejected there. The null event args are never read by that handler.
            if (!string.IsNullOrEmpty(txtSaveAs.Text))
            {
                if (e.Key == Key.Enter || e.Key == Key.Return)
                {
                    BtnOK_Click(sender, null);
                }
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            BindProjects();
        }
    }
}
