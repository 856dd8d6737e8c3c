// Stands in for the phone: starts the app as the platform does, holds its window and answers its
// alerts.
using System.Reflection;
using AnesthesiaCrossPlatform;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;

namespace StandInPhone;

public class Phone
{
    public static readonly UiLoop Loop = new UiLoop();

    public Window Window { get; private set; }
    public Shell Shell => (Shell)Window.Page;
    /// <summary>
    /// The alert on screen, or null.
    /// </summary>
    public AlertArguments Alert { get; set; }

    /// <summary>
    /// Starts the app over the data folder and shows its first page; call it on the UI loop.
    /// </summary>
    public static Phone Start(string dataFolder)
    {
        DispatcherProvider.SetCurrent(Loop);
        Essentials.Install(dataFolder, Loop);
        MauiApp mauiApp = MauiProgram.CreateMauiApp();
        var app = (IApplication)mauiApp.Services.GetService(typeof(IApplication));
        var phone = new Phone { Window = (Window)app.CreateWindow(null) };
        var handler = new WindowHandler();
        handler.SetMauiContext(new MauiContext(mauiApp.Services));
        phone.Window.Handler = handler;

        // Alerts reach the window's alert manager, which hands them to its subscription.
        object alertManager = typeof(Window).GetProperty("AlertManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(phone.Window);
        Type subscriptionType = typeof(Window).Assembly.GetType("Microsoft.Maui.Controls.Platform.IAlertManagerSubscription");
        var answerer = (AlertAnswerer)DispatchProxy.Create(subscriptionType, typeof(AlertAnswerer));
        answerer.Phone = phone;
        alertManager.GetType().GetField("_subscription", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(alertManager, answerer);

        ((IShellContentController)phone.Shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
        return phone;
    }

    /// <summary>
    /// The page on top: the last modal page if there is one, else the Shell's current page.
    /// </summary>
    public Page CurrentPage()
    {
        Page page = Shell.Navigation.ModalStack.LastOrDefault() ?? Shell.CurrentPage;
        // As on a phone, a page on screen can show alerts.
        foreach (VisualElement shown in new VisualElement[] { Shell, page })
            typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(shown, true);
        return page;
    }

    public void Answer(bool accept)
    {
        AlertArguments alert = Alert;
        Alert = null;
        alert.SetResult(accept);
    }

    class WindowHandler : ElementHandler<IElement, object>
    {
        public WindowHandler() : base(new PropertyMapper<IElement, WindowHandler>()) { }
        protected override object CreatePlatformElement() => new object();
    }
}

public class AlertAnswerer : DispatchProxy
{
    public Phone Phone;

    protected override object Invoke(MethodInfo targetMethod, object[] args)
    {
        if (targetMethod.Name == "OnAlertRequested")
            Phone.Alert = (AlertArguments)args[1];
        return null;
    }
}
