using System;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Brimelio.LogViewer;
using Brimelio.LogViewer.LogUtils;
using Brimelio.LogViewer.LogUtils.Controls;
using Xunit;

namespace Tools.Tests
{
    public class LogViewerTests : IDisposable
    {
        const string Log =
            "12-13-26 10:00:00:000 Northwind Syslog Server started.\r\n" +
            "12-13-2026 10:00:01:000 <Error> MgrServer [Sync] : boom\r\n" +
            "   at Sync.Run()\r\n" +
            "12-13-2026 10:00:02:000 <Warning> MgrServer [Sync] : slow\r\n" +
            "12-13-26 10:00:03:000 <15>debug line\r\n";

        static readonly ApplicationSettingsBase Settings = (ApplicationSettingsBase)typeof(LogViewerForm).Assembly
            .GetType("Brimelio.LogViewer.Properties.Settings").GetProperty("Default", BindingFlags.Static | BindingFlags.Public).GetValue(null);

        readonly string dir = Path.Combine(Path.GetTempPath(), "lvt-" + Guid.NewGuid().ToString("N"));
        readonly string path;

        public LogViewerTests()
        {
            Directory.CreateDirectory(dir);
            path = Path.Combine(dir, "log.txt");
            File.WriteAllText(path, Log);
            Settings["AutoRefresh"] = true;
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        static LogView View(LogViewerForm f) => Ui.Get<LogView>(f, "logView");

        static bool Idle(LogViewerForm f) => !Ui.Get<BackgroundWorker>(f, "loadLogBackgroundWorker").IsBusy;

        static LogViewerForm Open(string path)
        {
            var f = new LogViewerForm(path);
            f.Show();
            bool ok = Ui.PumpUntil(() => Idle(f) && View(f).LineCount > 0);
            Assert.True(ok, Idle(f) + " " + View(f).TextLength + " " + Ui.Get<ToolStripStatusLabel>(f, "filenameToolStripStatusLabel").Text);
            return f;
        }

        [Fact]
        public void OpensTheFileGivenOnTheCommandLine()
        {
            Ui.Run(() =>
            {
                using (var f = Open(path))
                {
                    Assert.Equal(5, View(f).LineCount);
                    Assert.Contains("boom", View(f).Lines[1]);
                }
            });
        }

        [Fact]
        public void OpensAFileDroppedOnTheWindow()
        {
            string other = Path.Combine(dir, "other.txt");
            File.WriteAllText(other, "12-13-26 10:00:00:000 <Error> only one\r\n");
            Ui.Run(() =>
            {
                using (var f = Open(path))
                {
                    var data = new DataObject(DataFormats.FileDrop, new[] { other });
                    Ui.Raise(f, "DragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                    Assert.True(Ui.PumpUntil(() => Idle(f) && View(f).LineCount == 1));
                    Assert.Equal(other, f.LogPath);
                }
            });
        }

        [Fact]
        public void OpensAFileChosenWithTheOpenButton()
        {
            string other = Path.Combine(dir, "other.txt");
            File.WriteAllText(other, "12-13-26 10:00:00:000 <Error> only one\r\n");
            Ui.Run(() =>
            {
                using (var f = Open(path))
                {
                    Ui.Get<OpenFileDialog>(f, "openFileDialog").FileName = other;
                    Ui.Get<ToolStripButton>(f, "openToolStripButton").PerformClick();
                    Assert.True(Ui.PumpUntil(() => Idle(f) && View(f).LineCount == 1));
                    Assert.Equal(other, f.LogPath);
                }
            }, d => d.GetType().Assembly == typeof(Form).Assembly && Ui.Click(d, "Open"));
        }

        [Fact]
        public void FollowsLinesAppendedToTheFile()
        {
            Ui.Run(() =>
            {
                using (var f = Open(path))
                {
                    File.AppendAllText(path, "12-13-26 10:00:04:000 <14>appended\r\n");
                    Assert.True(Ui.PumpUntil(() => View(f).LineCount == 6));
                    Assert.Contains("appended", View(f).Lines[5]);
                }
            });
        }

        [Fact]
        public void ShowsTheLastEntryOfALogEndingWithABlankLine()
        {
            File.AppendAllText(path, "\r\n");
            Ui.Run(() =>
            {
                using (var f = Open(path))
                {
                    Assert.Equal(5, View(f).LineCount);
                    File.AppendAllText(path, "12-13-26 10:00:04:000 <14>appended\r\n\r\n");
                    Assert.True(Ui.PumpUntil(() => View(f).LineCount == 6));
                    Assert.Contains("appended", View(f).Lines[5]);
                }
            });
        }

        [Fact]
        public void ColoursLinesByTheLevelOfTheirEntry()
        {
            Ui.Run(() =>
            {
                using (var f = Open(path))
                {
                    var view = View(f);
                    Func<int, Color> colourOf = line => { view.Select(view.GetFirstCharIndexFromLine(line) + 2, 1); return view.SelectionColor; };
                    Assert.Equal(((Color)Settings["ErrorColor"]).ToArgb(), colourOf(2).ToArgb());
                    Assert.Equal(((Color)Settings["WarningColor"]).ToArgb(), colourOf(3).ToArgb());
                    Assert.Equal(((Color)Settings["DebugColor"]).ToArgb(), colourOf(4).ToArgb());
                    Assert.NotEqual(((Color)Settings["ErrorColor"]).ToArgb(), colourOf(0).ToArgb());
                }
            });
        }

        [Fact]
        public void FilterKeepsMatchingEntriesAndItsHistoryOutlivesTheWindow()
        {
            Ui.Run(() =>
            {
                using (var f = Open(path))
                {
                    var combo = Ui.Get<ToolStripComboBox>(f, "filterToolStripComboBox");
                    combo.Text = "boom";
                    Ui.Get<ToolStripButton>(f, "filterApplyToolStripButton").PerformClick();
                    Assert.True(Ui.PumpUntil(() => Idle(f) && View(f).LineCount == 2));
                    Assert.Contains("at Sync.Run()", View(f).Lines[1]);
                    f.Close();
                }
                Settings.Reload();
                using (var f = Open(path))
                {
                    Assert.Contains("boom", Ui.Get<ToolStripComboBox>(f, "filterToolStripComboBox").Items.Cast<object>());
                    Ui.Get<ToolStripButton>(f, "filterClearHistoryToolStripButton").PerformClick();
                    f.Close();
                }
            });
        }

        [Fact]
        public void FindsNextAndPrevious()
        {
            Ui.Run(() =>
            {
                using (var f = Open(path))
                {
                    var view = View(f);
                    Ui.Get<FindData>(f, "findData").Text = "MgrServer";
                    view.Select(0, 0);
                    Ui.Raise(f, "KeyDown", new KeyEventArgs(Keys.F3));
                    Assert.Equal(1, view.GetLineFromCharIndex(view.SelectionStart));
                    Ui.Raise(f, "KeyDown", new KeyEventArgs(Keys.F3));
                    Assert.Equal(3, view.GetLineFromCharIndex(view.SelectionStart));
                    Ui.Raise(f, "KeyDown", new KeyEventArgs(Keys.Control | Keys.F3));
                    Assert.Equal(1, view.GetLineFromCharIndex(view.SelectionStart));
                    Assert.Equal("MgrServer", view.SelectedText);
                }
            });
        }

        [Fact]
        public void GoesToTheLineAskedFor()
        {
            File.WriteAllText(path, string.Concat(Enumerable.Range(1, 400).Select(i => "12-13-26 10:00:00:000 <14>line " + i + "\r\n")));
            Ui.Run(() =>
            {
                using (var f = Open(path))
                {
                    Ui.Raise(f, "KeyDown", new KeyEventArgs(Keys.Control | Keys.G));
                    Assert.InRange(View(f).CenterVisibleLine, 298, 300);
                }
            }, d =>
            {
                if (d.Text != "Go To Line") return false;
                d.Controls.OfType<NumericUpDown>().Single().Value = 300;
                return Ui.Click(d, "Go To");
            });
        }

        [Fact]
        public void MailKeyBeforeAnyLogIsOpenedLeavesTheWindowOpen()
        {
            Ui.Run(() =>
            {
                using (var f = new LogViewerForm())
                {
                    f.Show();
                    Ui.Raise(f, "KeyDown", new KeyEventArgs(Keys.Control | Keys.M));
                    Assert.True(f.Visible);
                }
            });
        }

        [Fact]
        public void CopiesTheSelection()
        {
            Ui.Run(() =>
            {
                using (var f = Open(path))
                {
                    var view = View(f);
                    view.Select(view.GetFirstCharIndexFromLine(1), 10);
                    Ui.Get<ToolStripButton>(f, "copyToolStripButton").PerformClick();
                    Assert.Equal("12-13-2026", Clipboard.GetText());
                }
            });
        }

        [Fact]
        public void ClearsTheLogFile()
        {
            Ui.Run(() =>
            {
                using (var f = Open(path))
                {
                    // The menu's Opening enables Clear for a log with lines.
                    var menu = Ui.Get<ContextMenuStrip>(f, "contextMenuStrip");
                    menu.Show(View(f), Point.Empty);
                    Ui.Get<ToolStripMenuItem>(f, "clearToolStripMenuItem").PerformClick();
                    menu.Close();
                    Assert.True(Ui.PumpUntil(() => Idle(f) && View(f).LineCount == 0));
                    Assert.Equal(0, new FileInfo(path).Length);
                }
            });
        }

        [Fact]
        public void CancelledPreferencesAreNotKept()
        {
            Ui.Run(() =>
            {
                int before = ((Color)Settings["LogViewBackgroundColor"]).ToArgb();
                using (var p = new PreferencesForm())
                {
                    p.Show();
                    Ui.Get<Button>(p, "darkThemeButton").PerformClick();
                    Ui.Get<Button>(p, "cancelButton").PerformClick();
                }
                Assert.Equal(before, ((Color)Settings["LogViewBackgroundColor"]).ToArgb());
            });
        }

        [Fact]
        public void DarkThemeIsKeptBetweenRuns()
        {
            Ui.Run(() =>
            {
                using (var p = new PreferencesForm())
                {
                    p.Show();
                    Ui.Get<Button>(p, "darkThemeButton").PerformClick();
                    Ui.Get<Button>(p, "okButton").PerformClick();
                }
                Settings.Reload();
                Assert.Equal(((Color)Settings["DarkThemeBackgroundColor"]).ToArgb(), ((Color)Settings["LogViewBackgroundColor"]).ToArgb());
                using (var p = new PreferencesForm())
                {
                    p.Show();
                    Ui.Get<Button>(p, "defaultsButton").PerformClick();
                    Ui.Get<Button>(p, "okButton").PerformClick();
                }
            });
        }
    }
}
