// Stand-in for MAUI's Android alert dialogs: DisplayAlert/ActionSheet/Prompt answered from the text screen, offered through the keyed services MAUI looks up.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;

namespace AndroidStandIn
{
    sealed class Dialog
    {
        public string Title;
        public string Message;
        public List<string> Buttons = new();
        public bool IsPrompt;
        public string Placeholder;
        public string Value;
        public Func<string, bool> Answer;   // false when the answer fits no button
        public Action Dismiss;               // the back key
    }

    static class Dialogs
    {
        public static readonly List<Dialog> Open = new();

        public static Dialog Top => Open.Count > 0 ? Open[^1] : null;

        static void Show(Dialog dialog) => Open.Add(dialog);

        static void Close(Dialog dialog) => Open.Remove(dialog);

        /// <summary>
        /// The page argument is never read: every dialog joins one shared stack, where MAUI on
        /// Android builds the dialog on the activity of the page's window.
        /// </summary>
        public static Task<bool> Alert(Page page, AlertArguments args)
        {
            var result = new TaskCompletionSource<bool>();
            var dialog = new Dialog { Title = args.Title, Message = args.Message };
            if (args.Accept != null)
                dialog.Buttons.Add(args.Accept);
            if (args.Cancel != null)
                dialog.Buttons.Add(args.Cancel);
            dialog.Answer = text =>
            {
                bool accept = args.Accept != null && Same(text, args.Accept);
                if (!accept && !Same(text, args.Cancel))
                    return false;
                Close(dialog);
                result.SetResult(accept);
                return true;
            };
            dialog.Dismiss = () =>
            {
                Close(dialog);
                result.SetResult(false);
            };
            Show(dialog);
            return result.Task;
        }

        public static Task<string> ActionSheet(Page page, ActionSheetArguments args)
        {
            var result = new TaskCompletionSource<string>();
            var dialog = new Dialog { Title = args.Title };
            if (args.Destruction != null)
                dialog.Buttons.Add(args.Destruction);
            dialog.Buttons.AddRange(args.Buttons ?? Enumerable.Empty<string>());
            if (args.Cancel != null)
                dialog.Buttons.Add(args.Cancel);
            dialog.Answer = text =>
            {
                var button = dialog.Buttons.FirstOrDefault(b => Same(text, b));
                if (button == null)
                    return false;
                Close(dialog);
                result.SetResult(button);
                return true;
            };
            dialog.Dismiss = () =>
            {
                Close(dialog);
                result.SetResult(args.Cancel);
            };
            Show(dialog);
            return result.Task;
        }

        // A prompt is answered with its accept or cancel button, or with the text typed into it (then accepted).
        public static Task<string> Prompt(Page page, PromptArguments args)
        {
            var result = new TaskCompletionSource<string>();
            // The prompt's keyboard argument is never read, so typed text is not limited to
            // particular characters as the Android input type of the prompt's edit field would
            // limit it.
            var dialog = new Dialog { Title = args.Title, Message = args.Message, IsPrompt = true, Placeholder = args.Placeholder, Value = args.InitialValue ?? "" };
            dialog.Buttons.Add(args.Accept);
            dialog.Buttons.Add(args.Cancel);
            dialog.Answer = text =>
            {
                Close(dialog);
                if (Same(text, args.Cancel))
                    result.SetResult(null);
                else if (Same(text, args.Accept))
                    result.SetResult(dialog.Value);
                else
                    result.SetResult(args.MaxLength >= 0 && text.Length > args.MaxLength ? text.Substring(0, args.MaxLength) : text);
                return true;
            };
            dialog.Dismiss = () =>
            {
                Close(dialog);
                result.SetResult(null);
            };
            Show(dialog);
            return result.Task;
        }

        static bool Same(string a, string b) => b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
    }

    // The app's services as MAUI on the device sees them, plus the three dialog delegates under the keys MAUI's AlertManager resolves.
    sealed class StandInServices : IServiceProvider, IKeyedServiceProvider
    {
        const string AlertKey = "Microsoft.Maui.Controls.DisplayAlert";
        const string ActionSheetKey = "Microsoft.Maui.Controls.DisplayActionSheet";
        const string PromptKey = "Microsoft.Maui.Controls.DisplayPrompt";

        readonly IServiceProvider _inner;

        public StandInServices(IServiceProvider inner)
        {
            _inner = inner;
        }

        // As MAUI's Android root context does, the UI thread's dispatcher is the app's.
        public object GetService(Type serviceType) => serviceType == typeof(IServiceProvider) ? this
            : serviceType == typeof(Microsoft.Maui.Dispatching.IDispatcher) ? Device.Loop.Dispatcher
            : _inner.GetService(serviceType);

        public object GetKeyedService(Type serviceType, object serviceKey)
        {
            switch (serviceKey)
            {
                case AlertKey when serviceType == typeof(Func<Page, AlertArguments, Task<bool>>):
                    return new Func<Page, AlertArguments, Task<bool>>(Dialogs.Alert);
                case ActionSheetKey when serviceType == typeof(Func<Page, ActionSheetArguments, Task<string>>):
                    return new Func<Page, ActionSheetArguments, Task<string>>(Dialogs.ActionSheet);
                case PromptKey when serviceType == typeof(Func<Page, PromptArguments, Task<string>>):
                    return new Func<Page, PromptArguments, Task<string>>(Dialogs.Prompt);
            }
            return (_inner as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);
        }

        public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException("No service for type '" + serviceType + "' with key '" + serviceKey + "'.");
    }
}
