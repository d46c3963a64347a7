/*
 * Sends data from the phone over a Socket.IO connection and shows replies in a status line.
 * btnRecord_Click starts recording microphone audio as WAV into an in-memory stream, and the
 * pointer-release handler stops it and sends the bytes as base64 in "voiceMessage". The photo
 * button opens a file picker whose result comes back as a view activation; viewActivated reads the
 * chosen image and sends it as "updatePhoto". The alarm button sends "alarmOn", and a server
 * "alarmOff" event updates the status. The socket, the capture object and the current recording
 * stream are shared by these handlers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.ApplicationModel.Core;
using Windows.Devices.Enumeration;
using Windows.Media.Capture;
using Windows.Media.MediaProperties;
using Windows.Media;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.Storage;
using Windows.UI.ApplicationSettings;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Media.Imaging;
using Quobject.SocketIoClientDotNet.Client;


namespace LDClient
{
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable
    {
        public ContinuationManager ContinuationManager { get; private set; }
        private MediaCapture _mediaCaptureManager;
        /// <summary>
        /// A new stream is made at each recording start and read by the release handler, so it is
        /// null until the first recording starts.
        /// </summary>
        private InMemoryRandomAccessStream myRecordingStream;
        private bool _userRequestedRaw;
        private bool _rawAudioSupported;

        Socket socket;
        CoreApplicationView view;
        /// <summary>
        /// Set from the picked file and used to reopen it as a StorageFile.
        /// </summary>
        String photoPath;


        public MainPage()
        {
            this.InitializeComponent();
            // The button marks PointerReleased handled, so only a handler that asks for handled
            // events hears the release that ends a recording.
            btnRecord.AddHandler(PointerReleasedEvent, new PointerEventHandler(btnRecord_PointerReleased), true);

            InitializeAudioRecording();

            this.NavigationCacheMode = NavigationCacheMode.Required;

            // The server address comes from the app resource "ServerUrl", and the connection is
            // opened as the page is built.
            socket = IO.Socket((string)Application.Current.Resources["ServerUrl"]);
            
            socket.On(Socket.EVENT_CONNECT, () =>
            {
                Debug.WriteLine("Socket connected");               
                socket.Emit("hi", "testing");               
            });
            socket.On("alarmOff", (data) =>
            {
                // Socket callbacks do not run on the UI thread, so the text change goes through
                // the Dispatcher; the returned operation is not awaited.
                Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    txtDebugStatus.Text = "Alarm turned off remotely"; 
                });
            });


        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            
        }
        

        /// <summary>
        /// Runs as async void because the constructor cannot await it, so every exception is caught
        /// here rather than reaching the caller.
        /// </summary>
        private async void InitializeAudioRecording()
        {
            try
            {
                Debug.WriteLine("Initializing audio recording settings...");

                _mediaCaptureManager = new MediaCapture();

                // Initialize media capture
                MediaCaptureInitializationSettings settings = new MediaCaptureInitializationSettings();
                settings.StreamingCaptureMode = StreamingCaptureMode.Audio;
                settings.MediaCategory = MediaCategory.Other;
                // Raw processing is chosen only when both flags are true; otherwise the system's
                // default audio processing is used.
                settings.AudioProcessing = (_rawAudioSupported && _userRequestedRaw ? AudioProcessing.Raw : AudioProcessing.Default);
            
                await _mediaCaptureManager.InitializeAsync(settings);
                Debug.WriteLine("Device initialised successfully");
                // Whenever the recording limitation is reached, or something goes wrong, 
                // raise a delegate on the UI thread
                _mediaCaptureManager.RecordLimitationExceeded += RecordLimitationExceeded;
                // These handlers are attached only if InitializeAsync succeeded, since a throw
                // skips straight to the catch.
                _mediaCaptureManager.Failed += Failed;
            }
            catch (Exception ex)
            {
                // No microphone, or access to it denied: Record then fails and says so.
                Debug.WriteLine("Failed to initialise audio recording: " + ex.Message);
            }
        }

        private void Failed(MediaCapture sender, MediaCaptureFailedEventArgs errorEventArgs)
        {
            
            Debug.WriteLine("FAILED: Failed to capture audio");
        }

        private void RecordLimitationExceeded(MediaCapture sender)
        {

            Debug.WriteLine("RECORD LIMITATION EXCEEDED: Failed to capture audio");
        }
        

        /// <summary>
        /// Ends the recording begun by btnRecord_Click, reads back the whole stream and sends it in
        /// one message.
        /// </summary>
        private async void btnRecord_PointerReleased(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            try
            {
                Debug.WriteLine("Stopping recording");
                await _mediaCaptureManager.StopRecordAsync();
                Debug.WriteLine("Stop recording successful");

                // Writing leaves the position at the end, so the stream is flushed and rewound to
                // read the WAV from its first byte.
                await myRecordingStream.FlushAsync();
                myRecordingStream.Seek(0);

                byte[] buffer = new byte[myRecordingStream.Size];
                // The buffer is sized to the stream, so one read fills it; for example, 32000
                // bytes become 42668 base64 characters (4 × ceil(32000 / 3)).
                await myRecordingStream.ReadAsync(buffer.AsBuffer(), (uint)myRecordingStream.Size, InputStreamOptions.None);

                socket.Emit("voiceMessage", Convert.ToBase64String(buffer));
                txtDebugStatus.Text = "Voice message sent!";
               
                
            }
            catch (Exception)
            {
                // Reached on any failure, including a release when no recording was started and
                // the stream is still null.
                Debug.WriteLine("Failed to record after released, did not send anything.");
                txtDebugStatus.Text = "Oops, please try again!";
            }

        }


        

        private async void btnRecord_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                Debug.WriteLine("Starting record");

                txtDebugStatus.Text = "Recording...!";
                // Each recording gets a fresh stream, so earlier audio never leaks into the next
                // message.
                MediaEncodingProfile myEncodingProfile = MediaEncodingProfile.CreateWav(AudioEncodingQuality.Auto);

                myRecordingStream = new InMemoryRandomAccessStream();

                await _mediaCaptureManager.StartRecordToStreamAsync(myEncodingProfile, myRecordingStream);
                Debug.WriteLine("Start Record successful");
                        
            }
            catch(Exception){
                Debug.WriteLine("Failed to start audio capture");
                txtDebugStatus.Text = "Oops, please try again!";
            }
        }

        /// <summary>
        /// Only reports the picked file's name; the bytes are read and sent by viewActivated.
        /// </summary>
        public void ContinueFileOpenPicker(FileOpenPickerContinuationEventArgs args)
        {

            if (args.Files.Count > 0)
            {
                // Got the file
                txtDebugStatus.Text = "Picked photo: " + args.Files[0].Name;
            }
            else
            {
                txtDebugStatus.Text = "Photo select cancelled.";
            }

        }

        private void btnPhoto_Click(object sender, RoutedEventArgs e)
        {
            try {
                // Kept in a field so viewActivated can unsubscribe from the same view.
                this.view = CoreApplication.GetCurrentView();

                 // PHOTO PICKER
                FileOpenPicker fileOpenPicker = new FileOpenPicker();
                fileOpenPicker.FileTypeFilter.Add(".png");
                fileOpenPicker.FileTypeFilter.Add(".jpg");
                fileOpenPicker.FileTypeFilter.Add(".jpeg");
                fileOpenPicker.ViewMode = PickerViewMode.Thumbnail;
                fileOpenPicker.SuggestedStartLocation = PickerLocationId.PicturesLibrary;

                // A cancelled pick leaves the handler subscribed; drop it so it is never added twice.
                this.view.Activated -= viewActivated;
                this.view.Activated += viewActivated;
                // The picker takes over the screen and returns its result later as an activation
                // of this view, not as a return value.
                fileOpenPicker.PickSingleFileAndContinue();

            }
            catch (Exception ex) {
                Debug.WriteLine("Error trying to select photo: " + ex.Message);
                txtDebugStatus.Text = "Oops, please try again!";
            }



        }

        private async void viewActivated(CoreApplicationView sender, IActivatedEventArgs activatedArgs)
        {
            try
            {
                // Other activation kinds cast to null and are ignored, leaving the handler
                // subscribed for the picker's result.
                FileOpenPickerContinuationEventArgs args = activatedArgs as FileOpenPickerContinuationEventArgs;

                if (args != null && args.Files.Count > 0)
                {
                    photoPath = args.Files[0].Path;

                    // Unsubscribes as soon as a file arrives, so a later activation does not
                    // resend the photo.
                    this.view.Activated -= this.viewActivated;

                    StorageFile myFile = await StorageFile.GetFileFromPathAsync(photoPath);

                    byte[] fileBytes = new byte[0];
                    using (IRandomAccessStream stream = await myFile.OpenAsync(FileAccessMode.Read))
                    {
                        // The reader starts at offset 0 and loads the whole stream, so fileBytes
                        // holds the complete image.
                        var reader = new DataReader(stream.GetInputStreamAt(0));
                        fileBytes = new byte[stream.Size];
                        await reader.LoadAsync((uint)stream.Size);
                        reader.ReadBytes(fileBytes);

                    }

                    // Base64 makes the payload about four thirds the file size; the status text
                    // changes only if the emit call does not throw.
                    socket.Emit("updatePhoto", Convert.ToBase64String(fileBytes));
                    txtDebugStatus.Text = "Photo sent!";
                    
                }
            }
            catch (Exception ex) {
                Debug.WriteLine("Error trying to update photo: " + ex.Message);
                txtDebugStatus.Text = "Error trying to update photo: " + ex.Message;
                
            }

        }

        private void btnAlarm_Click(object sender, RoutedEventArgs e)
        {
            // Sends an empty payload; a later "alarmOff" from the server shows up through the
            // handler set in the constructor.
            socket.Emit("alarmOn", "");
        }
        
    }

    
}
