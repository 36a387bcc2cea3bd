/*
 * Starts the WPF application by creating a per-user data folder, publishing it as the
 * DataDirectory and setting the database initialisers before any window runs. Activate restores
 * and focuses the main window, and the two static helpers build and create the data and results
 * folders on demand.
 */
using System;
using System.Windows;
using System.IO;

namespace PowerStudio
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            string tmp = GetAndCreateUserAppDataPath();

            // Connection strings that use the |DataDirectory| token resolve against this value, so
            // it must be set before either database is first opened.
            AppDomain.CurrentDomain.SetData("DataDirectory", tmp);

            ClsResultsDatabase.SetInitialiser();
            Reports.ClsReportsDatabase.SetInitialiser();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
        }

        public void Activate()
        {
            if (this.MainWindow.WindowState == WindowState.Minimized)
            {
                this.MainWindow.WindowState = WindowState.Normal;
            }

            this.MainWindow.Activate();
        }

        /// <summary>
        /// Builds the path from the entry assembly's company attribute and name, e.g.
        /// &lt;ApplicationData&gt;\&lt;Company&gt;\&lt;AssemblyName&gt;\ with a trailing separator,
        /// and creates the folder if absent; attributes[0] throws when the entry assembly has no
        /// company attribute.
        /// </summary>
        public static string GetAndCreateUserAppDataPath()
        {
            string path = String.Empty;

            System.Reflection.Assembly asm = System.Reflection.Assembly.GetEntryAssembly();

            Type type = typeof(System.Reflection.AssemblyCompanyAttribute);

            object[] attributes = asm.GetCustomAttributes(type, false);
            System.Reflection.AssemblyCompanyAttribute a = (System.Reflection.AssemblyCompanyAttribute)attributes[0];

            path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            path = path + "\\" + a.Company;
            path = path + "\\" + asm.GetName().Name;
            path = path + "\\";

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        public static string GetAndCreateUserResultsDataPath()
        {
            string path = GetAndCreateUserAppDataPath();

            path = path + "\\Results\\";

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }
    }
}
