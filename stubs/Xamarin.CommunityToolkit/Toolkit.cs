// Stand-in for Xamarin.CommunityToolkit: the weak event manager, the touch effect's command, the
// toast and XCT.Init, with the toolkit's XAML namespace mapped to them.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Effects")]

namespace Xamarin.CommunityToolkit
{
    public static class XCT
    {
        public static void Init()
        {
        }
    }
}

namespace Xamarin.CommunityToolkit.Helpers
{
    /// <summary>
    /// Holds each handler's target weakly: a handler whose target was collected is dropped.
    /// </summary>
    public class WeakEventManager<TEventArgs>
    {
        readonly Dictionary<string, List<(WeakReference Target, MethodInfo Method)>> handlers =
            new Dictionary<string, List<(WeakReference, MethodInfo)>>();

        /// <summary>
        /// An empty or blank event name is accepted here; the toolkit throws ArgumentNullException
        /// for it.
        /// </summary>
        public void AddEventHandler(EventHandler<TEventArgs> handler, [System.Runtime.CompilerServices.CallerMemberName] string eventName = "")
        {
            if (handler == null) throw new ArgumentNullException(nameof(handler));
            lock (handlers)
            {
                if (!handlers.TryGetValue(eventName, out var list))
                    handlers[eventName] = list = new List<(WeakReference, MethodInfo)>();
                list.Add((handler.Target == null ? null : new WeakReference(handler.Target), handler.Method));
            }
        }

        public void RemoveEventHandler(EventHandler<TEventArgs> handler, [System.Runtime.CompilerServices.CallerMemberName] string eventName = "")
        {
            if (handler == null) throw new ArgumentNullException(nameof(handler));
            lock (handlers)
            {
                if (handlers.TryGetValue(eventName, out var list))
                    list.RemoveAll(h => h.Method == handler.Method && (h.Target?.Target == handler.Target));
            }
        }

        public void RaiseEvent(object sender, TEventArgs args, string eventName)
        {
            var toCall = new List<(object, MethodInfo)>();
            lock (handlers)
            {
                if (!handlers.TryGetValue(eventName, out var list)) return;
                list.RemoveAll(h => h.Target != null && !h.Target.IsAlive);
                foreach (var h in list)
                    toCall.Add((h.Target?.Target, h.Method));
            }
            foreach (var (target, method) in toCall)
            {
                if (target == null && !method.IsStatic) continue;
                method.Invoke(target, new object[] { sender, args });
            }
        }
    }
}

namespace Xamarin.CommunityToolkit.Effects
{
    /// <summary>
    /// The attached touch properties. The phone's screen runs the command when the view is tapped.
    /// </summary>
    public static class TouchEffect
    {
        /// <summary>
        /// Only stored in this stub: nothing scales the view while it is pressed, as the toolkit's
        /// effect does.
        /// </summary>
        public static readonly BindableProperty PressedScaleProperty =
            BindableProperty.CreateAttached("PressedScale", typeof(double), typeof(TouchEffect), 1.0);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(TouchEffect), null);

        public static double GetPressedScale(BindableObject view) => (double)view.GetValue(PressedScaleProperty);

        public static void SetPressedScale(BindableObject view, double value) => view.SetValue(PressedScaleProperty, value);

        public static ICommand GetCommand(BindableObject view) => (ICommand)view.GetValue(CommandProperty);

        public static void SetCommand(BindableObject view, ICommand value) => view.SetValue(CommandProperty, value);
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class VisualElementExtension
    {
        /// <summary>
        /// Raised with the toast's text; the phone's screen shows it.
        /// </summary>
        public static event Action<VisualElement, string> ToastShown;

        /// <summary>
        /// Draws nothing: it only raises ToastShown and waits out the duration, whereas the toolkit
        /// shows a native toast.
        /// </summary>
        public static Task DisplayToastAsync(this VisualElement element, string message, int durationMilliseconds = 3000)
        {
            ToastShown?.Invoke(element, message);
            return Task.Delay(durationMilliseconds);
        }
    }
}
