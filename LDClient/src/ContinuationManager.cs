using Windows.ApplicationModel.Activation;
using Windows.UI.Xaml.Controls;

namespace LDClient
{
    /// <summary>
    /// A page that picks a file with PickSingleFileAndContinue, and is handed the result when the
    /// app is activated again.
    /// </summary>
    public interface IFileOpenPickerContinuable
    {
        void ContinueFileOpenPicker(FileOpenPickerContinuationEventArgs args);
    }

    /// <summary>
    /// Hands a continuation activation on to the page in the frame.
    /// </summary>
    public class ContinuationManager
    {
        public void Continue(IContinuationActivatedEventArgs args, Frame rootFrame)
        {
            IFileOpenPickerContinuable page = rootFrame.Content as IFileOpenPickerContinuable;
            if (args.Kind == ActivationKind.PickFileContinuation && page != null)
            {
                page.ContinueFileOpenPicker((FileOpenPickerContinuationEventArgs)args);
            }
        }
    }
}
