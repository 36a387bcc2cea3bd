using System;
using Microsoft.VisualBasic.ApplicationServices;

namespace PowerStudio
{

    /// <summary>
    /// Main lives outside App so the single-instance check runs before WPF starts.
    /// </summary>
    public class EntryPoint
    {
        [STAThread]
        public static void Main(string[] args)
        {
            SingleInstanceManager manager = new SingleInstanceManager();
            manager.Run(args);
        }
    }

    public class SingleInstanceManager : WindowsFormsApplicationBase
    {
        App app;

        public SingleInstanceManager()
        {
            // A second launch is handed to OnStartupNextInstance in the running process instead of
            // starting again.
            IsSingleInstance = true;
        }

        protected override bool OnStartup(StartupEventArgs e)
        {
            app = new App();
            app.Run();
            // Run blocks until the WPF app exits; returning false then stops the base class from
            // starting a Windows Forms main form.
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);

            // Brings the existing main window forward for the repeated launch. This runs off the
            // UI thread, so the window is reached through the app's dispatcher.
            app.Dispatcher.BeginInvoke(new Action(app.Activate));
        }
    }
}
