using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace GalriRo.Tests
{
    /// <summary>
    /// Runs test bodies on one Windows Forms thread and answers the program's dialogs as a user
    /// would: Mono shows a message box as a form, so a timer finds the open one (on whichever
    /// thread showed it), notes its text and answers it on that thread (the next queued answer,
    /// else Yes or OK); other dialogs get the action a test set for their type.
    /// </summary>
    public static class Ui
    {
        public static readonly List<string> Messages = new List<string>();
        public static readonly Queue<DialogResult> Answers = new Queue<DialogResult>();
        public static readonly Dictionary<Type, Action<Form>> Dialogs = new Dictionary<Type, Action<Form>>();
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private static readonly Type messageBoxForm = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic);
        private static readonly HashSet<Form> answered = new HashSet<Form>();
        private static readonly System.Threading.Timer answerer = new System.Threading.Timer(state => AnswerDialogs(), null, 50, 50);

        private static readonly Thread thread;

        static Ui()
        {
            thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>Runs the body on the Windows Forms thread and closes every form it left open.</summary>
        public static void Run(Action body)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    lock (answered)
                    {
                        Messages.Clear();
                        Answers.Clear();
                        Dialogs.Clear();
                    }
                    try
                    {
                        body();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    List<Form> forms = new List<Form>(OpenForms());
                    lock (answered)
                    {
                        forms.AddRange(answered.Where(form => !forms.Contains(form)));
                        answered.Clear();
                    }
                    // Dialogs closed after ShowDialog are not disposed by closing: disposed here, they
                    // do not reach their finalizers at exit, which Mono cannot run then.
                    foreach (Form form in forms)
                    {
                        form.Dispose();
                        // Mono leaves a disposed NotifyIcon's finalizer armed; run at exit, off the
                        // main thread, it would end the process with an error.
                        foreach (FieldInfo field in form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                        {
                            if (field.FieldType == typeof(NotifyIcon))
                                GC.SuppressFinalize(field.GetValue(form));
                        }
                    }
                    // Back to the program's own setting: a finalizer that runs at exit, off this
                    // thread, would throw otherwise.
                    Control.CheckForIllegalCrossThreadCalls = false;
                    done.Set();
                });
                if (!done.Wait(TimeSpan.FromMinutes(3)))
                    throw new TimeoutException("The Windows Forms thread did not finish the test.");
            }
            if (error != null)
                throw new Exception(error.Message, error);
        }

        /// <summary>
        /// The main window, created and shown as Program.Main does. Its load turns the cross-thread
        /// check off; it is turned back on for the test, so a control touched from another thread
        /// throws.
        /// </summary>
        public static FrmVeriTabanı MainForm()
        {
            FrmVeriTabanı form = new FrmVeriTabanı();
            form.Show();
            Control.CheckForIllegalCrossThreadCalls = true;
            Application.DoEvents();
            return form;
        }

        /// <summary>Pumps messages until the condition holds.</summary>
        public static void WaitFor(Func<bool> condition, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("Waited in vain for the program.");
                Pump();
                Thread.Sleep(20);
            }
        }

        /// <summary>Pumps this thread's messages.</summary>
        public static void Pump()
        {
            Application.DoEvents();
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        public static void Click(object owner, string button)
        {
            Field<Button>(owner, button).PerformClick();
            if (Thread.CurrentThread == thread)
                Pump();
            else
                Application.DoEvents();
        }

        public static IEnumerable<Form> OpenForms()
        {
            List<Form> forms = new List<Form>();
            foreach (Form form in Application.OpenForms)
                forms.Add(form);
            return forms;
        }

        private static void AnswerDialogs()
        {
            lock (answered)
            {
                List<Form> forms;
                try
                {
                    forms = new List<Form>(OpenForms());
                }
                catch (InvalidOperationException)
                {
                    return;
                }
                foreach (Form form in forms)
                {
                    Action<Form> action;
                    if (answered.Contains(form) || !form.Visible || !form.IsHandleCreated)
                        continue;
                    if (form.GetType() == messageBoxForm)
                    {
                        Messages.Add((string)messageBoxForm.GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form));
                        MessageBoxButtons buttons = (MessageBoxButtons)messageBoxForm.GetField("msgbox_buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                        DialogResult answer = Answers.Count > 0 ? Answers.Dequeue() : buttons == MessageBoxButtons.YesNo ? DialogResult.Yes : DialogResult.OK;
                        action = box => box.DialogResult = answer;
                    }
                    else if (!Dialogs.TryGetValue(form.GetType(), out action))
                        continue;
                    answered.Add(form);
                    form.BeginInvoke(action, form);
                }
            }
        }
    }
}
