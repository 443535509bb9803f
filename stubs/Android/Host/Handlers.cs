// Stand-in for MAUI's Android handlers: plain handlers for the application, windows and pages, so pages get dialogs and NavigationPage's navigation completes.
using Microsoft.Maui.Handlers;

namespace AndroidStandIn
{
    sealed class PlainElementHandler : ElementHandler<IElement, object>
    {
        // Application.Quit(): as on Android, the app's activities finish and the app closes.
        static readonly CommandMapper<IElement, PlainElementHandler> Commands = new()
        {
            ["Terminate"] = (handler, element, args) => Activities.FinishAll(),
        };

        public PlainElementHandler() : base(new PropertyMapper<IElement, PlainElementHandler>(), Commands)
        {
        }

        protected override object CreatePlatformElement() => new object();
    }

    sealed class PlainPageHandler : ViewHandler<IView, object>
    {
        static readonly CommandMapper<IView, PlainPageHandler> Commands = new()
        {
            ["RequestNavigation"] = (handler, view, args) =>
            {
                var request = (NavigationRequest)args;
                foreach (var page in request.NavigationStack.OfType<Page>())
                    PageHandlers.Attach(page, handler.MauiContext);
                // As the platform does after its transition, navigation finishes from the looper.
                Device.Loop.Post(() => ((IStackNavigation)view).NavigationFinished(request.NavigationStack));
            },
        };

        public PlainPageHandler() : base(new PropertyMapper<IView, PlainPageHandler>(), Commands)
        {
        }

        protected override object CreatePlatformView() => new object();
    }

    static class PageHandlers
    {
        public static void Attach(IElement element, IMauiContext context)
        {
            if (element.Handler != null)
                return;
            IElementHandler handler = element is Page ? new PlainPageHandler() : new PlainElementHandler();
            handler.SetMauiContext(context);
            element.Handler = handler;
            if (element is Window window)
            {
                window.DescendantAdded += (_, e) => AttachPages(e.Element, context);
                // A web view shown with an address has "loaded" it (the screen prints the address), as the platform reports.
                window.DescendantAdded += (_, e) => { if (e.Element is WebView web && web.Source is UrlWebViewSource url) Device.Loop.Post(() => ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, url, url.Url, WebNavigationResult.Success))); };
                AttachPages(window, context);
            }
        }

        // Pages shown in the window (its page, modal pages, flyout and detail, pushed pages) get a handler as they arrive.
        static void AttachPages(Element element, IMauiContext context)
        {
            if (element is Page page)
                Attach(page, context);
            foreach (var child in ((IElementController)element).LogicalChildren.OfType<Page>())
                AttachPages(child, context);
        }
    }
}
