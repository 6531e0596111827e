using System;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Console.ClientConfiguration;
using Brimelio.Manager.Console.TaskWizard;
using Brimelio.Manager.Toolkit;
using Xunit;
using static MgrConsole.Tests.ConsoleFixture;

namespace MgrConsole.Tests
{
    /// <summary>Tasks: the add-task wizard stores a task for the selected device; the task list's edit form changes it.</summary>
    [Collection("console")]
    public class TaskTests
    {
        private readonly ConsoleFixture c;

        public TaskTests(ConsoleFixture c) => this.c = c;

        [Fact]
        public void AddTaskWizardStoresTask_EditFormChangesIt()
        {
            ThinClient tc = c.Device("02AB34CD5714", "tc-task", "127.0.0.9");
            c.ClickClient(tc);
            DateTime start = DateTime.Now.AddMinutes(30);
            c.Modal<AddTaskForm>(() => c.Press("tcAddTaskToolStripButton"), f =>
            {
                Field<TextBox>(f, "taskNameTextBox").Text = "Wake lab";
                Field<ComboBox>(f, "taskActionComboBox").SelectedValue = TaskAction.Wake;
                // The start is set on the schedule page, where the user sets it: a value given to the picker while its page
                // is hidden gives way to the task's own start when the page is shown. One still ahead when the page is checked.
                for (int i = 0; i < 5 && !Field<Control>(f, "schedulePanel").Visible; i++) Press(f, "nextButton");
                Field<DateTimePicker>(f, "startTimePicker").Value = start;
                for (int i = 0; i < 5 && f.Visible; i++) Press(f, "nextButton");
            });
            ScheduledTask task = c.Client.Task_GetList().Single(t => t.Name == "Wake lab");
            Assert.Equal(TaskAction.Wake, task.Action);
            Assert.Equal(start.ZeroSeconds(), task.StartDateTime);
            Assert.Equal(tc.Id, task.ClientId);

            c.Press("tcEditTasksToolStripButton");
            TaskListForm tasks = c.WaitFor<TaskListForm>();
            c.Ui(() => Field<ObjectListView>(tasks, "tasksObjectListView").SelectObject(Field<ObjectListView>(tasks, "tasksObjectListView").Objects.Cast<ScheduledTask>().Single(t => t.Id == task.Id)));
            c.Modal<EditTaskForm>(() => Press(tasks, "editTaskButton"), f =>
            {
                Field<TextBox>(f, "nameTextBox").Text = "Wake lab 2";
                Press(f, "okButton");
            });
            Assert.Equal("Wake lab 2", c.Client.Task_GetList().Single(t => t.Id == task.Id).Name);
            c.Ui(() => tasks.Close());
            c.Client.Task_Delete(task.Id);
            c.Client.ThinClient_Delete(tc.Id);
        }

        [Fact]
        public void EditFormSwitchedToATemplateAsksForTheTemplate()
        {
            object settings = typeof(SnapinControl).Assembly.GetType("Brimelio.Manager.Console.Properties.Settings").GetProperty("Default").GetValue(null);
            settings.GetType().GetProperty("ShowTemplateInfoMessage").SetValue(settings, false);
            int id = c.Client.Task_Insert(new ScheduledTask(DateTime.Now.AddMinutes(30)) { Name = "Patch all", Action = TaskAction.ExecuteUpdate, UpdateName = "Patch9", IsGroup = true, GroupId = 0 });
            c.Tab("tcTabPage");
            c.Press("tcEditTasksToolStripButton");
            TaskListForm tasks = c.WaitFor<TaskListForm>();
            ObjectListView list = Field<ObjectListView>(tasks, "tasksObjectListView");
            c.Ui(() => list.SelectObject(list.Objects.Cast<ScheduledTask>().Single(t => t.Id == id)));
            IAsyncResult edit = c.Begin(() => Press(tasks, "editTaskButton"));
            EditTaskForm f = c.WaitFor<EditTaskForm>();
            // Switched from the update to a template action with no template picked: OK asks for one.
            c.Ui(() => Field<ComboBox>(f, "taskActionComboBox").SelectedValue = TaskAction.ApplyTemplateConfig);
            IAsyncResult ok = c.Begin(() => Press(f, "okButton"));
            Assert.Contains("no template has been specified", c.Answer(DialogResult.OK));
            CfgTemplateDlg pick = c.WaitFor<CfgTemplateDlg>();
            c.Ui(() => pick.Close());
            c.Wait(ok);
            c.Ui(() => f.Close());
            c.Wait(edit);
            Assert.Equal(TaskAction.ExecuteUpdate, c.Client.Task_GetList().Single(t => t.Id == id).Action);
            c.Ui(() => tasks.Close());
            c.Client.Task_Delete(id);
        }
    }
}
