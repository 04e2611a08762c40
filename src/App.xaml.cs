/*
 * Application entry object: once startup fires it makes a new Page the root visual, and its exit
 * handler does nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Wumpus
{
    public partial class App : Application
    {
        public App()
        {
            this.Startup += this.OnStartup;
            this.Exit += this.OnExit;
            this.InitializeComponent();
        }
        
        private void OnStartup(object sender, StartupEventArgs e)
        {
            this.RootVisual = new Page();
        }
        
        private void OnExit(object sender, EventArgs e)
        {

        }
    }
}
