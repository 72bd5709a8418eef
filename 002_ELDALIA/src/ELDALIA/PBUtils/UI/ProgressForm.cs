using System;
using System.Windows.Forms;

namespace ELDALIA.PBUtils.UI
{
    /// <summary>
    /// A Windows Forms window with a message, a progress bar and a Cancel button; Cancel sets the
    /// abort flag that the running loop reads.
    /// </summary>
    public class ProgressForm : Form
    {
        private readonly ProgressBar _progressBar;
        private bool _abort;

        public ProgressForm(string title, string message, int count)
        {
            Text = title;
            Width = 400;
            Height = 150;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Label label = new Label { Text = message, Left = 10, Top = 10, Width = 360 };
            _progressBar = new ProgressBar { Left = 10, Top = 35, Width = 360, Maximum = count };
            Button cancel = new Button { Text = "Cancel", Left = 295, Top = 70 };
            cancel.Click += (sender, e) => _abort = true;
            Controls.AddRange(new Control[] { label, _progressBar, cancel });
            Show();
        }

        public bool GetAbortFlag()
        {
            Application.DoEvents();
            return _abort;
        }

        public void Increment()
        {
            if (_progressBar.Value < _progressBar.Maximum)
            {
                _progressBar.Value++;
            }
            Application.DoEvents();
        }
    }
}
