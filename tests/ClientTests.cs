using System;
using System.IO;
using System.Reflection;
using System.Xml;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using syraVo.Tools.SqlQuery2Excel.InternalStorage.Helpers;
using Xunit;

namespace SqlQuery2Excel.Tests
{
    /// <summary>
    /// The parts of the start and export jobs that run without a window.
    /// </summary>
    public class ClientTests
    {
        [Fact]
        public void StartLoadsTheEmbeddedSqlHighlighting()
        {
            // The same resource name and loader call as MainWindow.Window_Loaded; the window
            // itself is WPF and is not loaded here.
            Assembly client = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlQuery2Excel.exe"));
            using (Stream stream = client.GetManifestResourceStream("syraVo.Tools.SqlQuery2Excel.Client.sql.xshd"))
            using (XmlTextReader reader = new XmlTextReader(stream))
            {
                Assert.Equal("SQL", HighlightingLoader.Load(reader, HighlightingManager.Instance).Name);
            }
        }

        [Fact]
        public void ExportGuardNormalizesTheQuery()
        {
            Assert.Equal("delete from t", Functions.Instance.GetNormalizedStringForChecks("  Delete \r\n\t From   T "));
        }
    }
}
