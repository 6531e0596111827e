using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MgrCCAuthorization;
using Xunit;

namespace Tools.Tests
{
    public class AuthorizationCodeTests
    {
        /// <summary>
        /// Shows the dialog modally and runs one step per timer tick inside its loop; message boxes
        /// that come up are counted and closed first.
        /// </summary>
        static DialogResult Drive(AddEditCode dlg, out int messageBoxes, params Action[] steps)
        {
            var queue = new Queue<Action>(steps);
            int boxes = 0;
            bool over = false;
            SendOrPostCallback tick = _ =>
            {
                if (over) return;
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != dlg && f.GetType().Name.Contains("MessageBox"));
                if (box != null) { boxes++; box.DialogResult = DialogResult.OK; }
                // Run outside the tick, so a message box the step opens does not hold up the timer.
                else if (queue.Count > 0) dlg.BeginInvoke(queue.Dequeue());
            };
            // A thread timer posted to the UI thread, as Ui.Run's ticks.
            var ui = SynchronizationContext.Current;
            var timer = new System.Threading.Timer(_ => ui.Post(tick, null), null, 100, 100);
            DialogResult result = dlg.ShowDialog();
            over = true;
            timer.Dispose();
            messageBoxes = boxes;
            return result;
        }

        static void Click(AddEditCode dlg, string button) => Ui.Get<Button>(dlg, button).PerformClick();

        [Fact]
        public void AddsACode()
        {
            Ui.Run(() =>
            {
                using (var dlg = new AddEditCode())
                {
                    int boxes;
                    var result = Drive(dlg, out boxes, () => { dlg.Code = "Thin4Client!"; dlg.Description = "lab"; }, () => Click(dlg, "ok"));
                    Assert.Equal(DialogResult.OK, result);
                    Assert.Equal(0, boxes);
                    Assert.Equal("Thin4Client!", dlg.Code);
                }
            });
        }

        [Fact]
        public void EditsACodeAndTreatsAnUnchangedOneAsCancel()
        {
            Ui.Run(() =>
            {
                int boxes;
                using (var dlg = new AddEditCode("Thin4Client!", "lab"))
                    Assert.Equal(DialogResult.Cancel, Drive(dlg, out boxes, () => Click(dlg, "ok")));
                using (var dlg = new AddEditCode("Thin4Client!", "lab"))
                {
                    Assert.Equal(DialogResult.OK, Drive(dlg, out boxes, () => dlg.Description = "office", () => Click(dlg, "ok")));
                    Assert.Equal("office", dlg.Description);
                }
            });
        }

        [Fact]
        public void GeneratesAStrongCode()
        {
            Ui.Run(() =>
            {
                using (var dlg = new AddEditCode())
                {
                    int boxes;
                    var result = Drive(dlg, out boxes, () => Click(dlg, "generate"), () => Click(dlg, "ok"));
                    Assert.Equal(DialogResult.OK, result);
                    Assert.Equal(0, boxes);
                    Assert.Equal(8, dlg.Code.Length);
                    Assert.True(PasswordCheck.IsStrongPassword(dlg.Code));
                }
            });
        }

        [Fact]
        public void RefusesAnEmptyOrWeakCode()
        {
            Ui.Run(() =>
            {
                using (var dlg = new AddEditCode("Thin4Client!", "lab"))
                {
                    int boxes;
                    var result = Drive(dlg, out boxes, () => dlg.Code = "", () => Click(dlg, "ok"), () => Click(dlg, "cancel"));
                    Assert.Equal(DialogResult.Cancel, result);
                    Assert.Equal(1, boxes);
                }
            });
        }
    }
}
