/*
 * Shows a full-screen clock and photo, and links a Socket.IO server with a Phidgets InterfaceKit,
 * whose output 0 drives a light and input 0 reads a button. Voice messages arrive as base64 text,
 * are saved to filePath and turn the light on; photos are decoded and shown on the UI thread. An
 * "alarmOn" event sets the shared alarmOn flag, loops alarm.wav and lights output 0. A button
 * press then either stops the alarm and emits "alarmOff", or plays the saved recording, and always
 * turns the light off.
 */
using Phidgets;
using Phidgets.Events;
using Quobject.SocketIoClientDotNet.Client;
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Media;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;


namespace LDServer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Each voice message overwrites this file, and each button press plays whatever it holds.
        /// </summary>
        private string filePath = "599LD.wav"; // default

        private DispatcherTimer Timer = new System.Windows.Threading.DispatcherTimer(); // Needed for updating clock

        private Socket socket;
        private InterfaceKit ik = new InterfaceKit();

        /// <summary>
        /// Set by the "alarmOn" socket event and cleared by the button; it decides whether a press
        /// stops the alarm or plays the recording.
        /// </summary>
        private bool alarmOn = false;
        /// <summary>
        /// Kept as one instance so the Stop in ik_InputChange halts the same looping playback that
        /// playAlarm started.
        /// </summary>
        private SoundPlayer alarmPlayer = new SoundPlayer("alarm.wav");

        public MainWindow()
        {
            InitializeComponent();
            WindowStyle = WindowStyle.None;
            WindowState = WindowState.Maximized;

            ik.Attach += new AttachEventHandler(ik_Attach);
            // Attach is subscribed before open, so an attach reported as soon as the kit opens
            // still reaches ik_Attach.
            ik.open();

            Timer.Tick += new EventHandler(Timer_Tick); // When timer ticks, update clock
            Timer.Interval = new TimeSpan(0, 0, 1); // Updates every second
            Timer.Start();

            // The server address comes from the ServerUrl app setting, and every handler below is
            // registered on this one socket.
            socket = IO.Socket(ConfigurationManager.AppSettings["ServerUrl"]);

            socket.On(Socket.EVENT_CONNECT, () => {
                socket.Emit("hi", "testing");
            });

            socket.On("voiceMessageFromServer", data => {
                try
                {
                    Console.WriteLine("Voice message received.");
                    // Text that is not valid base64 throws here and goes to the catch, leaving the
                    // previous file and the light unchanged.
                    byte[] voiceMessageBytes = Convert.FromBase64String(data.ToString());
                    File.WriteAllBytes(filePath, voiceMessageBytes);

                    // Lights the new-message indicator until the next button press clears it.
                    ik.outputs[0] = true;
                }
                catch (Exception e) { Console.WriteLine("Error trying to update voice message or turn on light: " + e.Message); }
            });

            socket.On("updatePhoto", data =>
                {
                    Console.WriteLine("Photo received.");

                    try
                    {
                        using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(data.ToString())))
                        {
                            // Convert base 64 string to bitmap image
                            BitmapImage image = new BitmapImage();
                            image.BeginInit();
                            image.StreamSource = stream;
                            image.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                            // OnLoad reads the whole stream during EndInit, so the image still
                            // works after the using block disposes the stream.
                            image.CacheOption = BitmapCacheOption.OnLoad;
                            image.EndInit();
                            // Freezing lets the image built here be handed to the UI thread
                            // through the dispatcher below.
                            image.Freeze();

                            // Update the image on the display
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                                imgPhoto.Source = image;
                            }));
                        }
                    }
                    catch (Exception e) { Console.WriteLine("Error trying to update photo: " + e.Message); }
                });


            // Play alarm
            socket.On("alarmOn", data =>
            {
                Console.WriteLine("Alarm turned on remotely.");
                // The flag is set before playback, so a press from now on stops the alarm instead
                // of playing the recording.
                alarmOn = true;
                playAlarm();
                ik.outputs[0] = true;
            });
        }

        private void ik_Attach(object sender, AttachEventArgs e)
        {
            this.Dispatcher.Invoke(() => {
                Console.WriteLine("IK attached");
                // The Detach, Error and InputChange handlers are attached here and removed again in
                // ik_Detach.
                ik.Detach += new DetachEventHandler(ik_Detach);
                ik.Error += new Phidgets.Events.ErrorEventHandler(ik_Error);
                ik.InputChange += new InputChangeEventHandler(ik_InputChange);
            });
        }

        private void ik_Error(object sender, Phidgets.Events.ErrorEventArgs e)
        {
            this.Dispatcher.Invoke(() => {
                Console.WriteLine("IK Error: " + e.Description);
            });
        }

        private void ik_Detach(object sender, DetachEventArgs e)
        {
            this.Dispatcher.Invoke(() => {
                ik.Detach -= new DetachEventHandler(ik_Detach);
                ik.Error -= new Phidgets.Events.ErrorEventHandler(ik_Error);
                ik.InputChange -= new InputChangeEventHandler(ik_InputChange);
                Console.WriteLine("IK detached");
            });
        }

        private void ik_InputChange(object sender, InputChangeEventArgs e)
        {
            // True means pressed; a release only logs.
            if (ik.inputs[0])
            {
                Console.WriteLine("Button pressed");

                if (alarmOn)
                {
                    alarmOn = false;
                    ik.outputs[0] = false;
                    alarmPlayer.Stop();
                    socket.Emit("alarmOff", "");
                }
                else
                {
                    playRecording();
                }

                // Runs in both branches, so one press acknowledges either the alarm or a new
                // message.
                ik.outputs[0] = false; // Turns the light off.
            }
            else
            {
                Console.WriteLine("Button released");
            }
        }

        private void playRecording()   // Plays the most recent recording from the server.
        {
            try
            {
                // A new player on each press reads the file as it is now, so the latest message
                // plays; a missing or unreadable file ends in the catch.
                SoundPlayer player = new SoundPlayer(@filePath);
                player.Play();
            }
            catch (Exception e) { Console.WriteLine("Failed to play sound file: " + e.Message); }
        }

        private void playAlarm()
        {
            try
            {
                // Loops until ik_InputChange calls Stop on this same player.
                alarmPlayer.PlayLooping();
            }
            catch (Exception e) { Console.WriteLine("Failed to play alarm: " + e.Message); }
        }

        private void Timer_Tick(object sender, EventArgs e)  // Updates the clock.
        {
            // The dispatcher timer ticks on the UI thread, so there is no need to call a dispatcher.
            lblClock.Content = DateTime.Now.ToString("HH:mm", CultureInfo.InvariantCulture);
        }
    }
}
