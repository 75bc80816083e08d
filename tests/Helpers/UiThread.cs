using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace caltevia.Common.Tests
{
    /// <summary>Runs Windows Forms code on an STA thread with a message loop (needs a display: xvfb-run).</summary>
    public static class UiThread
    {
        public static void Run(Action body)
        {
            Exception failure = null;
            // Mono attaches a timer to the thread's message queue only when that queue already exists.
            var thread = new Thread(() => { try { Application.DoEvents(); body(); } catch (Exception e) { failure = e; } });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null) throw new Exception("UI thread failed", failure);
        }

        /// <summary>Pumps messages for the given time, or until done returns true.</summary>
        public static void Pump(int milliseconds, Func<bool> done = null)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds && !(done?.Invoke() ?? false))
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        /// <summary>Clicks the button of the newest open form whose text is buttonText, once it shows.</summary>
        public static T Answer<T>(string buttonText, Func<T> show, Action<Form> inspect = null)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().LastOrDefault();
                var button = form?.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == buttonText);
                if (button == null) return;
                timer.Stop();
                inspect?.Invoke(form);
                button.PerformClick();
            };
            timer.Start();
            try { return show(); } finally { timer.Dispose(); }
        }
    }
}
