/*
 * Collects named actions, shows them as an action sheet and runs the one the user picks. Each name
 * maps to either an async callback or a plain callback.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Invent
{
    public class ShowActionSheet
    {
        readonly string title;
        readonly string cancel;
        readonly string destruction;

        readonly List<string> names = new List<string>();
        /// <summary>
        /// Adding the same name twice as the same kind makes Dictionary.Add throw, but only after
        /// the name has already been added to the list.
        /// </summary>
        readonly Dictionary<string, Func<Task>> async = new Dictionary<string, Func<Task>>();
        readonly Dictionary<string, Action> sync = new Dictionary<string, Action>();

        public ShowActionSheet(string Title, string Cancel = null, string Destruction = null)
        {
            title = Title;
            cancel = Cancel;
            destruction = Destruction;
        }

        public void Add(string Name, Func<Task> Action)
        {
            names.Add(Name);
            async.Add(Name, Action);
        }

        public void Add(string Name, Action Action)
        {
            names.Add(Name);
            sync.Add(Name, Action);
        }

        public async Task Show()
        {
            var actionName = await Application.Current.MainPage.DisplayActionSheet(title, cancel, destruction, names.ToArray());

            // DisplayActionSheet returns null on dismissal, and the cancel or destruction text for
            // those buttons. This check stops those results from running anything unless they
            // match an action name.
            if (names.Contains(actionName))
            {
                async.TryGetValue(actionName, out Func<Task> act_async);
                if (act_async != null) await act_async();

                sync.TryGetValue(actionName, out Action act_sync);
                if (act_sync != null) act_sync();
            }
        }
    }
}
