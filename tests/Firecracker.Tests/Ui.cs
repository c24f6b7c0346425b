using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Firecracker.Tests
{
    /// <summary>
    /// One UI thread for the tests: code runs on it through Run, and a timer on it answers the modal
    /// dialogs the programs show (message boxes, prompts), recording what they said.
    /// </summary>
    public static class Ui
    {
        private static Form pump;
        private static Thread thread;

        /// <summary>Caption and text of every message box answered, in order ("[caption]" for other dialogs).</summary>
        public static readonly List<string> Messages = new List<string>();

        /// <summary>Answers for the next dialogs (None: the answer closed it itself); a dialog with none queued gets OK (Yes for a Yes/No box).</summary>
        public static readonly Queue<Func<Form, DialogResult>> Answers = new Queue<Func<Form, DialogResult>>();

        private static void Start()
        {
            var ready = new ManualResetEvent(false);
            thread = new Thread(() =>
            {
                pump = new Form();
                IntPtr handle = pump.Handle;
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) => AnswerDialogs();
                timer.Start();
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
        }

        private static void AnswerDialogs()
        {
            // the topmost dialog only: a message box shown by a dialog is answered before the dialog
            Form f = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal && form.Visible);
            if (f != null)
            {
                string text = Field<string>(f, "msgbox_text");
                Messages.Add(text != null ? f.Text + ": " + text : "[" + f.Text + "]");
                DialogResult answer = Answers.Count > 0 ? Answers.Dequeue()(f)
                    : Field<MessageBoxButtons>(f, "msgbox_buttons") == MessageBoxButtons.YesNo ? DialogResult.Yes : DialogResult.OK;
                if (answer != DialogResult.None)
                    f.DialogResult = answer;
            }
        }

        public static T Run<T>(Func<T> f)
        {
            if (thread == null || !thread.IsAlive)
                Start();
            return (T)pump.Invoke(f);
        }

        public static void Run(Action a) => Run(() => { a(); return 0; });

        /// <summary>Starts the action on the UI thread without waiting for it (for a call that runs a message loop of its own).</summary>
        public static void RunAsync(Action a)
        {
            Run(() => 0);
            pump.BeginInvoke(a);
        }

        /// <summary>Waits, letting the UI thread work, until the condition holds on it.</summary>
        public static void WaitFor(Func<bool> condition, int seconds = 60, string what = "condition") =>
            Wait(() => Run(condition), seconds, () => what + "; messages: " + string.Join(" | ", Messages));

        /// <summary>Waits on the calling thread until the condition holds: for after Application.Exit, which ends the UI thread's loop.</summary>
        public static void WaitOffUi(Func<bool> condition, int seconds, string what) => Wait(condition, seconds, () => what);

        private static void Wait(Func<bool> condition, int seconds, Func<string> what)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("Timed out waiting for " + what());
                Thread.Sleep(100);
            }
        }

        public static void ClearMessages() => Run(() => { Messages.Clear(); Answers.Clear(); });

        public static T Field<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo fi = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (fi != null)
                    return (T)fi.GetValue(o);
            }
            return default(T);
        }

        public static void SetField(object o, string name, object value) =>
            o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);

        public static object Call(object o, string name, params object[] args) =>
            o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(o, args);

        /// <summary>Runs a click handler of the form as the button would.</summary>
        public static void Click(object form, string handler) => Call(form, handler, form, EventArgs.Empty);
    }
}
