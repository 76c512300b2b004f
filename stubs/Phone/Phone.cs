// Stand-in for the phone: it does the host's part only (Forms' platform, the Bluetooth adapter in
// DependencyService, the app's start and lifecycle) and shows App.CurrentPage as a text screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using EcuDevice;
using Plugin.BluetoothClassic.Abstractions;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public class Phone
    {
        const string AlertSignal = "Xamarin.SendAlert";
        const string ActionSheetSignal = "Xamarin.ShowActionSheet";

        readonly List<object> dialogs = new List<object>();
        readonly List<string> notes = new List<string>();
        readonly List<Element> items = new List<Element>();
        int busy;
        bool asleep;

        public MainLoop Loop { get; } = new MainLoop();
        public EcuBluetoothAdapter Adapter { get; } = new EcuBluetoothAdapter();
        public dash_v3.App App { get; private set; }
        public bool Quit { get; private set; }

        /// <summary>
        /// Where the screen is printed.
        /// </summary>
        public Action<string> Output { get; set; } = Console.WriteLine;

        /// <summary>
        /// Boots the phone and starts the app on it, as Android starts its activity.
        /// </summary>
        public void Start()
        {
            Loop.Invoke(() =>
            {
                var services = new PlatformServices(Loop) { OnQuit = () => Quit = true };
                Device.PlatformServices = services;
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
                DependencyService.RegisterSingleton<IDeserializer>(new PropertyStore());
                DependencyService.RegisterSingleton<IBluetoothAdapter>(Adapter);

                MessagingCenter.Subscribe<Page, AlertArguments>(this, AlertSignal, (p, a) => Show(a));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, ActionSheetSignal, (p, a) => Show(a));
                VisualElementExtension.ToastShown += (e, text) => Loop.Post(() => Note("toast: " + text));
                Launcher.FileOpened += path =>
                {
                    var file = new FileInfo(path);
                    long size = file.Length;
                    Loop.Post(() => Note($"opened file: {file.Name} ({size} bytes)"));
                };

                App = new dash_v3.App();
                App.ModalPushing += (s, e) => e.Modal.IsPlatformEnabled = true;
                App.MainPage.IsPlatformEnabled = true;
                App.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(App.MainPage)) App.MainPage.IsPlatformEnabled = true; };
                App.SendStart();
                return true;
            });
        }

        void Show(object dialog)
        {
            dialogs.Add(dialog);
            if (busy == 0) Output(Render());
        }

        void Note(string text)
        {
            notes.Add(text);
            if (busy == 0) Output(Render());
        }

        /// <summary>
        /// Runs one screen command and gives the screen that follows.
        /// </summary>
        public string Command(string line)
        {
            var words = (line ?? "quit").Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            Interlocked.Increment(ref busy);
            try
            {
                string error = null;
                if (words[0] == "wait")
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], CultureInfo.InvariantCulture)));
                else
                    error = Loop.Invoke(() => Run(words));
                Thread.Sleep(150);
                return (error == null ? "" : error + "\n") + Loop.Invoke(Render);
            }
            finally
            {
                Interlocked.Decrement(ref busy);
            }
        }

        string Run(string[] w)
        {
            Element Item(int i) => i >= 0 && i < items.Count ? items[i] : throw new ArgumentException("no item " + i);
            string rest = w.Length > 1 ? string.Join(" ", w.Skip(1)) : "";
            try
            {
                switch (w[0])
                {
                    case "show": break;
                    case "tap": Tap(Item(int.Parse(w[1]))); break;
                    case "text": ((Entry)Item(int.Parse(w[1]))).Text = w.Length > 2 ? w[2] : ""; break;
                    case "toggle":
                        var e = Item(int.Parse(w[1]));
                        if (e is Switch sw) sw.IsToggled = !sw.IsToggled;
                        else ((RadioButton)e).IsChecked = true;
                        break;
                    case "pick": ((Picker)Item(int.Parse(w[1]))).SelectedIndex = int.Parse(w[2]); break;
                    case "answer": return Answer(rest);
                    case "back":
                        // When the page leaves back unhandled and no modal is open, this stub does
                        // nothing, unlike Android, where back then closes the activity and the app
                        // goes to sleep.
                        if (!dash_v3.App.CurrentPage.SendBackButtonPressed() && App.MainPage.Navigation.ModalStack.Count > 0)
                            App.MainPage.Navigation.PopModalAsync();
                        break;
                    case "sleep": App.SendSleep(); asleep = true; break;
                    case "resume": App.SendResume(); asleep = false; break;
                    case "quit":
                        if (!asleep) App.SendSleep();
                        Quit = true;
                        break;
                    default: return "unknown command: " + w[0];
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is InvalidCastException || ex is IndexOutOfRangeException)
            {
                return "cannot do that: " + ex.Message;
            }
            return null;
        }

        static void Tap(Element e)
        {
            var command = TouchEffect.GetCommand(e);
            // A disabled button is clicked here too, unlike Android, where a button with IsEnabled
            // false ignores taps.
            if (e is Button b) ((IButtonController)b).SendClicked();
            else if (e is Switch sw) sw.IsToggled = !sw.IsToggled;
            else if (e is RadioButton rb) rb.IsChecked = true;
            else if (command != null) command.Execute(null);
            else if (e is View v) v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(t => t.SendTapped(v));
        }

        string Answer(string text)
        {
            if (dialogs.Count == 0) return "nothing to answer";
            var dialog = dialogs[0];
            if (dialog is AlertArguments alert)
            {
                if (text != alert.Accept && text != alert.Cancel) return $"answer {alert.Accept} or {alert.Cancel}";
                dialogs.RemoveAt(0);
                alert.SetResult(text == alert.Accept);
            }
            else if (dialog is ActionSheetArguments sheet)
            {
                // Any text is taken as the choice, unlike the action sheet on Android, which can
                // only return one of its own buttons.
                dialogs.RemoveAt(0);
                sheet.SetResult(text);
            }
            return null;
        }

        /// <summary>
        /// The current page as numbered lines, then the dialog waiting for an answer and the notes
        /// that came since the last screen.
        /// </summary>
        public string Render()
        {
            var sb = new StringBuilder();
            items.Clear();
            var page = dash_v3.App.CurrentPage;
            sb.AppendLine($"=== {page?.GetType().Name} ===");
            if (page != null) Walk(page, sb, 0);
            foreach (var note in notes) sb.AppendLine("* " + note);
            notes.Clear();
            if (dialogs.FirstOrDefault() is AlertArguments a)
                sb.AppendLine($"--- alert: {a.Title} ---\n{a.Message}\n--- answer: {a.Accept} | {a.Cancel}");
            else if (dialogs.FirstOrDefault() is ActionSheetArguments s)
                sb.AppendLine($"--- {s.Title} ---\n--- answer: {string.Join(" | ", s.Buttons.Concat(new[] { s.Cancel, s.Destruction }).Where(x => x != null))}");
            return sb.ToString();
        }

        void Walk(Element e, StringBuilder sb, int depth)
        {
            if (e is VisualElement ve && !ve.IsVisible) return;
            string text = Describe(e);
            if (text != null)
            {
                items.Add(e);
                sb.Append($"{items.Count - 1,3} {new string(' ', depth * 2)}{text}");
                if (e is VisualElement v && v.Opacity < 0.5) sb.Append(" (dim)");
                sb.AppendLine();
            }
            int next = text != null ? depth + 1 : depth;
            if (e is ListView lv && lv.ItemsSource != null)
            {
                foreach (var item in lv.ItemsSource)
                {
                    var cell = (Cell)lv.ItemTemplate.CreateContent();
                    cell.BindingContext = item;
                    if (cell is ViewCell vc) Walk(vc.View, sb, next);
                }
                return;
            }
            var children = e is Layout<View> layout ? layout.Children.Cast<Element>()
                : e is ContentView cv ? new Element[] { cv.Content }
                : e is ContentPage cp ? new Element[] { cp.Content }
                : e is ScrollView scroll ? new Element[] { scroll.Content }
                : Enumerable.Empty<Element>();
            foreach (var child in children.Where(c => c != null))
                Walk(child, sb, next);
        }

        static string Describe(Element e)
        {
            switch (e)
            {
                case Label l:
                    var t = l.Text ?? "";
                    if (t.Length > 0 && t[0] >= '\uE000' && t[0] <= '\uF8FF') t = "lamp " + NameOf(l);
                    return "label: " + t.Replace("\n", " / ") + ColorName(l.TextColor);
                case Button b: return $"[{(b.Text?.Length > 0 && b.Text[0] >= '\uE000' && b.Text[0] <= '\uF8FF' ? "icon " + ((int)b.Text[0]).ToString("X") : b.Text)}]";
                case Entry en: return $"entry: {en.Text}";
                case Switch sw: return $"switch: {(sw.IsToggled ? "on" : "off")}";
                case RadioButton rb: return $"({(rb.IsChecked ? "x" : " ")}) {rb.Content}";
                case Picker p:
                    var options = p.Items.Select((x, i) => $"{i}={x}");
                    return $"picker: {p.SelectedItem?.GetType().GetProperty(p.ItemDisplayBinding is Binding bd ? bd.Path : "")?.GetValue(p.SelectedItem) ?? p.SelectedItem} [{string.Join(" | ", options)}]";
                case ProgressBar pb: return $"progress: {pb.Progress:P0}";
                case View v when TouchEffect.GetCommand(v) != null || v.GestureRecognizers.Count > 0: return $"tappable {v.GetType().Name}";
                default: return null;
            }
        }

        static string ColorName(Color c)
        {
            var named = typeof(Color).GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => f.FieldType == typeof(Color) && (Color)f.GetValue(null) == c && f.Name != "Default" && f.Name != "Accent");
            return named == null || named.Name == "White" || c.A == 0 && named.Name != "Transparent" ? "" : $" ({named.Name.ToLowerInvariant()})";
        }

        /// <summary>
        /// The x:Name that a view has in the XAML class that holds it.
        /// </summary>
        static string NameOf(Element e)
        {
            for (var owner = e.Parent; owner != null; owner = owner.Parent)
            {
                var field = owner.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).FirstOrDefault(f => f.GetValue(owner) == e);
                if (field != null) return field.Name;
            }
            return "";
        }
    }
}
