using System.Windows.Forms;

namespace Brimelio.Manager.Console.TaskWizard
{
    /// <summary>
    /// Edits a task's schedule field by field, cron style: hour, minute, day of month, month,
    /// year ("*" for any) and the days of the week as numbers 0 (Sunday) to 6, comma separated.
    /// </summary>
    public class EditCronForm : OkCancelForm
    {
        private readonly TextBox hourTextBox, minuteTextBox, dayTextBox, monthTextBox, yearTextBox, dayOfWeekTextBox;

        public EditCronForm(string hour, string minute, string dayOfMonth, string month, string year, string dayOfWeek) : base("Advanced Schedule")
        {
            hourTextBox = AddRow(new TextBox { Text = hour }, "Hour:");
            minuteTextBox = AddRow(new TextBox { Text = minute }, "Minute:");
            dayTextBox = AddRow(new TextBox { Text = dayOfMonth }, "Day of month:");
            monthTextBox = AddRow(new TextBox { Text = month }, "Month:");
            yearTextBox = AddRow(new TextBox { Text = year }, "Year:");
            dayOfWeekTextBox = AddRow(new TextBox { Text = dayOfWeek }, "Days of week:");
        }

        public string Hour => hourTextBox.Text.Trim();

        public string Minute => minuteTextBox.Text.Trim();

        public string DayOfMonth => dayTextBox.Text.Trim();

        public string Month => monthTextBox.Text.Trim();

        public string Year => yearTextBox.Text.Trim();

        public string DayOfWeek => dayOfWeekTextBox.Text.Replace(" ", "");
    }
}
