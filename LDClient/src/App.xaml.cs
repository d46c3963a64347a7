using Windows.ApplicationModel.Activation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace LDClient
{
    /// <summary>
    /// Starts the app on MainPage, and hands the photo picker's result back to it.
    /// </summary>
    public sealed partial class App : Application
    {
        private ContinuationManager continuationManager = new ContinuationManager();

        public App()
        {
            this.InitializeComponent();
        }

        protected override void OnLaunched(LaunchActivatedEventArgs e)
        {
            ShowMainPage();
        }

        protected override void OnActivated(IActivatedEventArgs e)
        {
            Frame rootFrame = ShowMainPage();

            IContinuationActivatedEventArgs continuationEventArgs = e as IContinuationActivatedEventArgs;
            if (continuationEventArgs != null)
            {
                continuationManager.Continue(continuationEventArgs, rootFrame);
            }
        }

        // Puts a Frame in the window and navigates it to MainPage, unless there is a page already.
        private Frame ShowMainPage()
        {
            Frame rootFrame = Window.Current.Content as Frame;
            if (rootFrame == null)
            {
                rootFrame = new Frame();
                Window.Current.Content = rootFrame;
            }
            if (rootFrame.Content == null)
            {
                rootFrame.Navigate(typeof(MainPage));
            }
            Window.Current.Activate();
            return rootFrame;
        }
    }
}
