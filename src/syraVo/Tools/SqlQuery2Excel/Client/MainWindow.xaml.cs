/*
 * Runs a SQL query typed by the user against a SQL Server connection string, writes the result
 * rows to an .xlsx worksheet with EPPlus, and then opens the file. On load it fills Storage with
 * saved projects, starts the update check, sets up SQL highlighting in the editor and fills the
 * date-format list. Export and project loading depend on that list. Save and Load go through the
 * SaveProject and OpenProject dialogs; a project carries the connection string, query and chosen
 * date-format text. Errors are reported through Log instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using AutoUpdaterDotNET;
using ICSharpCode.AvalonEdit.Folding;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using Microsoft.Win32;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Tools.SqQuery2Excel.Client;
using Tools.SqQuery2Excel.Client.Dialog;
using syraVo.Tools.SqlQuery2Excel.InternalStorage;
using syraVo.Tools.SqlQuery2Excel.InternalStorage.Helpers;

namespace syraVo.Tools.SqlQuery2Excel.Client
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Appends a header entry made of asterisks and the culture's display name, then each
        /// distinct date/time pattern of the culture in order. Export rejects header entries
        /// because they start with "*".
        /// </summary>
        private void AddDateFormatsForCulture(CultureInfo theCulture)
        {
            DateTimeFormatInfo formatInfo = DateTimeFormatInfo.GetInstance(theCulture);
            List<string> added = new List<string>();

            cboDateFormat.Items.Add(new ComboBoxItem { Content = "************************* (" + theCulture.DisplayName + ") *************************" });

            foreach (string pattern in formatInfo.GetAllDateTimePatterns())
            {
                if (!added.Contains(pattern))
                {
                    added.Add(pattern);
                    cboDateFormat.Items.Add(new ComboBoxItem { Content = pattern });
                }
            }
        }

        /// <summary>
        /// Runs in order: input checks, query keyword check, date-format check, save dialog, query,
        /// worksheet build, save, then opening the file. Each check logs its reason and returns
        /// before any file is touched.
        /// </summary>
        private void BtnExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtConStr.Text))
                {
                    Log.Info("Missing input", "No connection string specified.");
                    return;
                }

                // Case-insensitive substring test on the raw text; for example, "Server=x;Initial
                // Catalog=Sales" passes and "Server=x" is refused.
                if (!txtConStr.Text.ToLower().Contains("catalog") && !txtConStr.Text.ToLower().Contains("database"))
                {
                    Log.Info("Missing input", "No database specified in connection string.");
                    return;
                }

                if (string.IsNullOrEmpty(txtSqlQuery.Text.Trim()))
                {
                    Log.Info("Missing input", "No SQL query string specified.");
                    return;
                }

                string check = Functions.Instance.GetNormalizedStringForChecks(txtSqlQuery.Text);
                // The prefix tests only look at the start of the normalized text, while "drop
                // table" and "truncate table" are refused wherever they appear.
                if (check.StartsWith("insert") || check.StartsWith("delete") || check.StartsWith("exec") || check.StartsWith("update") || check.Contains("drop table") || check.Contains("truncate table"))
                {
                    Log.Warn("Nice try", "Try harder next time.");
                    return;
                }

                ComboBoxItem selectedFormat = cboDateFormat.SelectedItem as ComboBoxItem;
                // Header entries from AddDateFormatsForCulture start with "*", so selecting one
                // counts as no format chosen.
                if (selectedFormat == null || selectedFormat.Content.ToString().StartsWith("*"))
                {
                    Log.Info("Missing input", "No DateFormat pattern specified.");
                    return;
                }

                SaveFileDialog dialog = new SaveFileDialog
                {
                    CheckFileExists = false,
                    CheckPathExists = true,
                    OverwritePrompt = true,
                    DefaultExt = ".xlsx",
                    Title = "Export to Excel file",
                    Filter = "Excel workbook|*.xlsx|All files|*.*"
                };

                // ShowDialog returns a nullable bool; cancelling gives false and ends the export
                // silently.
                if (dialog.ShowDialog() == true)
                {
                    // The wait cursor is set back after the export, when no rows come back and in
                    // both catch blocks.
                    this.Cursor = Cursors.Wait;

                    using (SqlConnection connection = new SqlConnection(txtConStr.Text.Trim()))
                    {
                        DataTable table = new DataTable();

                        using (SqlDataAdapter adapter = new SqlDataAdapter(txtSqlQuery.Text.Trim(), connection))
                        {
                            // The adapter opens and closes the connection itself, and the whole
                            // result set is held in memory before any Excel work starts.
                            adapter.Fill(table);
                            int rowCount = table.Rows.Count;

                            // With zero rows no file is saved, so neither success is reported nor
                            // a file opened.
                            if (table.Rows != null && rowCount > 0)
                            {
                                using (ExcelPackage package = new ExcelPackage())
                                {
                                    ExcelWorksheet worksheet = package.Workbook.Worksheets.Add("Export");
                                    // Passing true writes column names in row 1 and data from row
                                    // 2, so n rows fill rows 2 to n+1; for example, 10 rows occupy
                                    // rows 2 to 11, which the ranges below rely on.
                                    worksheet.Cells[1, 1].LoadFromDataTable(table, true);

                                    // The 1-based worksheet column follows the DataTable column
                                    // order, because LoadFromDataTable writes the columns in that
                                    // order starting at column 1.
                                    int col = 0;
                                    foreach (DataColumn column in table.Columns)
                                    {
                                        col++;
                                        if (column.DataType == typeof(DateTime))
                                        {
                                            // The combo's shown text becomes the Excel number
                                            // format for every data cell of a DateTime column.
                                            worksheet.Cells[2, col, rowCount + 1, col].Style.Numberformat.Format = cboDateFormat.Text;
                                        }
                                        else if (column.DataType == typeof(TimeSpan))
                                        {
                                            worksheet.Cells[2, col, rowCount + 1, col].Style.Numberformat.Format = "hh:mm:ss";
                                        }
                                    }

                                    col = 0;
                                    foreach (DataColumn column in table.Columns)
                                    {
                                        col++;
                                        // Autofit covers only the data rows, so the header text
                                        // does not count toward the width.
                                        worksheet.Cells[2, col, rowCount + 1, col].AutoFitColumns();
                                    }

                                    worksheet.Row(1).Style.Font.Bold = true;
                                    worksheet.Row(1).Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                                    worksheet.View.ShowHeaders = true;
                                    worksheet.View.ShowGridLines = true;
                                    // Freezing at row 2, column 1 keeps the header row visible
                                    // while scrolling; no columns are frozen.
                                    worksheet.View.FreezePanes(2, 1);

                                    package.SaveAs(new FileInfo(dialog.FileName));
                                }
                            }
                            else
                            {
                                this.Cursor = Cursors.Arrow;
                                Log.Info("No data", "The query returned no rows; no Excel file was created.");
                                return;
                            }
                        }

                        connection.Close();
                    }

                    this.Cursor = Cursors.Arrow;
                    Log.Info("Done", "Excel file created sucessfully.");

                    // The file is already saved at this point, so a failure to open it is only
                    // logged.
                    try
                    {
                        new Process
                        {
                            StartInfo =
                            {
                                FileName = dialog.FileName,
                                WorkingDirectory = Path.GetDirectoryName(dialog.FileName)
                            }
                        }.Start();
                    }
                    catch
                    {
                        Log.Error("Failure", "Unable to open the created Excel file.");
                    }
                }
            }
            catch (SqlException ex)
            {
                // SqlException is caught before the general handler because it derives from
                // Exception; both handlers restore the cursor.
                this.Cursor = Cursors.Arrow;
                Log.Error("SQL Exception occured", ex.Message);
            }
            catch (Exception ex)
            {
                this.Cursor = Cursors.Arrow;
                Log.Error("Exception occured", ex.Message);
            }
        }

        /// <summary>
        /// When a project comes back, the editor fields are filled and the first combo item whose
        /// content equals the stored format text exactly is selected. If nothing matches, the
        /// previous selection stays.
        /// </summary>
        private void BtnLoad_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenProject dialog = new OpenProject();
                dialog.ShowDialog();

                if (dialog.SelectedProject != null)
                {
                    txtConStr.Text = dialog.SelectedProject.ConnectionString;
                    txtSqlQuery.Text = dialog.SelectedProject.SqlQuery;

                    for (int i = 0; i < cboDateFormat.Items.Count; i++)
                    {
                        if ((string)(cboDateFormat.Items[i] as ComboBoxItem).Content == dialog.SelectedProject.CboDateFormat)
                        {
                            cboDateFormat.SelectedIndex = i;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Exception occured", ex.Message);
            }
        }

        /// <summary>
        /// Both fields must be non-blank after trimming. The date format is stored as the combo's
        /// current text without checking it.
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtConStr.Text.Trim()))
                {
                    Log.Warn("Failed", "Missing connection string.");
                    return;
                }

                if (string.IsNullOrEmpty(txtSqlQuery.Text.Trim()))
                {
                    Log.Warn("Failed", "Missing SQL query string.");
                    return;
                }

                SaveProject dialog = new SaveProject();
                dialog.ShowDialog();

                // An empty name means the dialog was cancelled, so nothing is stored.
                if (!string.IsNullOrEmpty(dialog.ProjectName))
                {
                    Project project = new Project
                    {
                        Name = dialog.ProjectName,
                        SqlQuery = txtSqlQuery.Text.Trim(),
                        ConnectionString = txtConStr.Text.Trim(),
                        CboDateFormat = cboDateFormat.Text
                    };

                    Storage.Instance.SaveProject(project);
                    Log.Info("Saved", "Project " + dialog.ProjectName + " saved sucessfully.");
                }
            }
            catch (Exception ex)
            {
                Log.Error("Exception occured", ex.Message);
            }
        }

        /// <summary>
        /// Lists the current culture first, then en-US unless the current culture is already en-US.
        /// Index 1 is the first pattern under the current culture's header. For de-DE the list
        /// runs: de header, de patterns, en-US header, en-US patterns.
        /// </summary>
        private void PopulateDateFormats()
        {
            cboDateFormat.Items.Clear();
            AddDateFormatsForCulture(Thread.CurrentThread.CurrentCulture);

            if (Thread.CurrentThread.CurrentCulture.Name.ToLower() != "en-us")
            {
                AddDateFormatsForCulture(new CultureInfo("en-US"));
            }

            cboDateFormat.SelectedIndex = 1;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Projects must be loaded here before either dialog reads Storage.Instance.Projects.
            Storage.Instance.LoadProjects();
            Title = Title + " ver. " + Assembly.GetExecutingAssembly().GetName().Version.ToString();

            try
            {
                // Failures of the update check are swallowed so that startup continues.
                AutoUpdater.ShowSkipButton = false;
                AutoUpdater.Start(Functions.Instance.DownloadUrl, (Assembly)null);
            }
            catch
            {
            }

            try
            {
                FoldingManager foldingManager;

                // PopulateDateFormats runs in the same try block. If loading the highlighting or
                // foldings throws, the date-format list stays empty and every export stops at the
                // date-format check.
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("syraVo.Tools.SqlQuery2Excel.Client.sql.xshd"))
                {
                    using (XmlTextReader reader = new XmlTextReader(stream))
                    {
                        txtSqlQuery.SyntaxHighlighting = HighlightingLoader.Load(reader, HighlightingManager.Instance);
                    }
                }

                foldingManager = FoldingManager.Install(txtSqlQuery.TextArea);
                // Foldings are computed once for the document present at load.
                new XmlFoldingStrategy().UpdateFoldings(foldingManager, txtSqlQuery.Document);

                PopulateDateFormats();
            }
            catch (Exception)
            {
            }
        }
    }
}
