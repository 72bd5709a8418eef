using System;
using System.Windows.Forms;

namespace ELDALIA.MVVMToolkit.ProgressForms
{
    /// <summary>
    /// A Windows Forms window with a message, a progress bar and a Cancel button, for a loop that
    /// reports each step; Cancel sets the abort flag that the loop reads.
    /// </summary>
    public class ProgressForm : Form
    {
        private readonly Label _label;
        private readonly ProgressBar _progressBar;
        private bool _abort;

        public ProgressForm(string title, int maximum)
        {
            Text = title;
            Width = 400;
            Height = 150;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            _label = new Label { Left = 10, Top = 10, Width = 360 };
            _progressBar = new ProgressBar { Left = 10, Top = 35, Width = 360, Maximum = maximum };
            Button cancel = new Button { Text = "Cancel", Left = 295, Top = 70 };
            cancel.Click += (sender, e) => _abort = true;
            Controls.AddRange(new Control[] { _label, _progressBar, cancel });
            Show();
        }

        public void Reset(int maximum, string message)
        {
            _progressBar.Value = 0;
            _progressBar.Maximum = maximum;
            _label.Text = message;
            Application.DoEvents();
        }

        public void Update(string message, int step)
        {
            _label.Text = message;
            _progressBar.Value = Math.Min(_progressBar.Value + step, _progressBar.Maximum);
            Application.DoEvents();
        }

        public bool GetAbortFlag()
        {
            Application.DoEvents();
            return _abort;
        }
    }
}
