/*
 * Runs Android-side app code under TestHost, which the constructor starts before each test. The
 * tests cover EXIF orientation, image compression, the SQLite file location, DataViewer's Pictures
 * folder, custom renderers on a shared activity, FCM push handling, and reminders sent through
 * NotificationServiceImpl. Reminder tests read active notifications back from the system
 * NotificationManager and pending work from WorkManager. A negative notification id marks the
 * snooze of the appointment with the same absolute id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidX.Work;
using TalmeDor.UK;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.DataAccess;
using TalmeDor.UK.Droid;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Droid.Tests
{
    public class DroidTests
    {
        public DroidTests() => TestHost.EnsureStarted();

        /// <summary>A JPEG header: an EXIF block (little-endian TIFF) with the orientation code, then a 40x30 frame.</summary>
        private static byte[] Jpeg(int orientationCode) => new byte[]
        {
            0xFF, 0xD8,
            0xFF, 0xE1, 0x00, 0x22, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0,
            (byte)'I', (byte)'I', 0x2A, 0x00, 0x08, 0x00, 0x00, 0x00,
            0x01, 0x00, 0x12, 0x01, 0x03, 0x00, 0x01, 0x00, 0x00, 0x00, (byte)orientationCode, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00,
            0xFF, 0xC0, 0x00, 0x0B, 0x08, 0x00, 0x1E, 0x00, 0x28, 0x01, 0x01, 0x11, 0x00,
            0xFF, 0xD9,
        };

        /// <summary>
        /// The EXIF orientation codes 6 and 8 map to 90 and 270 degrees.
        /// </summary>
        [Fact]
        public void Exif_GivesTheOrientationInDegrees()
        {
            Assert.Equal(90, Exif.GetOrientation(Jpeg(6)));
            Assert.Equal(270, Exif.GetOrientation(Jpeg(8)));
        }

        /// <summary>
        /// The APP1 length 0x0001 is shorter than the 2 bytes that a JPEG segment length counts for
        /// itself, and GetOrientation returns 0 instead of throwing.
        /// </summary>
        [Fact]
        public void Exif_GivesNoRotation_ForAMalformedSegment()
        {
            Assert.Equal(0, Exif.GetOrientation(new byte[] { 0xFF, 0xD8, 0xFF, 0xE1, 0x00, 0x01, 0x00, 0x00 }));
        }

        /// <summary>
        /// Jpeg(6) is 53 bytes, which is under maxImageSize 500, so the same bytes come back
        /// despite the 90-degree EXIF code. The second item must not be empty.
        /// </summary>
        [Fact]
        public void ImageCompression_KeepsAnImageUnderTheSizeLimit_AsItIs()
        {
            var image = Jpeg(6);

            var result = new ImageCompression().ResizeImage(image, 0.7, "photo.jpg", null, maxImageSize: 500);

            Assert.Equal(image, result.Item1);
            Assert.NotEmpty(result.Item2);
        }

        /// <summary>
        /// A settings row saved after InitializeDatabaseAsync reads back, and TalmeDorUK.db3 exists
        /// in AppDataDirectory, which ties the data-access tables to that file.
        /// </summary>
        [Fact]
        public async Task SqliteDatabase_OpensTheAppDatabaseFile_ThatDataAccessTablesUse()
        {
            await new DataBaseConnection().InitializeDatabaseAsync();
            var settingsDb = new SettingsDatabase();

            await settingsDb.SaveAppSettingsAsync(new SettingsDTO { Settings = new List<SettingsModel> { new SettingsModel { SettingId = 1, GroupName = "CommonGroup", SettingsKey = "KeyA", SettingsValue = "A" } } }, GenericMethods.GetDefaultDateTime());

            Assert.Equal("A", (await settingsDb.GetSettingAsync("KeyA")).SettingsValue);
            Assert.True(File.Exists(Path.Combine(FileSystem.AppDataDirectory, "TalmeDorUK.db3")));
        }

        /// <summary>
        /// ImageExists writes the bytes and returns a path inside a Pictures folder, while a name
        /// starting with ../ throws UnauthorizedAccessException.
        /// </summary>
        [Fact]
        public void DataViewer_StoresAnImageInThePicturesFolder_AndRefusesNamesOutsideIt()
        {
            var path = new DataViewer().ImageExists("scan.png", new byte[] { 1, 2, 3 });

            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(path));
            Assert.Equal("Pictures", new DirectoryInfo(Path.GetDirectoryName(path)).Name);
            Assert.Throws<UnauthorizedAccessException>(() => new DataViewer().ImageExists("../scan.png", new byte[] { 1 }));
        }

        /// <summary>The renderers measure the screen through the current activity, as on a phone.</summary>
        private static Activity CurrentActivity() =>
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity ??= new Activity();

        /// <summary>
        /// The face bitmap is the requested size times the display density, rounded up. At density
        /// 2.0 a 40x20 request gives 80x40, and at density 1.5 it gives 60x30.
        /// </summary>
        [Fact]
        public void ButtonRenderer_PaintsTheSvgFace_AtTheRequestedWidthAndHeight()
        {
            var renderer = new CYVIVANButtonRenderer(CurrentActivity());
            renderer.SetElement(new TalmeDor.UK.CustomControls.CYVIVANButton { SvgAssembly = typeof(App).Assembly, SvgPath = "TalmeDor.UK.Images.Engage-logo-blue.svg", WidthRequest = 40, HeightRequest = 20 });

            var face = Assert.IsType<Android.Graphics.Drawables.BitmapDrawable>(renderer.Control.Background).Bitmap;
            var density = renderer.Resources.DisplayMetrics.Density;
            Assert.Equal(((int)Math.Ceiling(40 * density), (int)Math.Ceiling(20 * density)), (face.Width, face.Height));
        }

        /// <summary>
        /// After the second SetElement, checking the native control must update the second element,
        /// not the first.
        /// </summary>
        [Fact]
        public void CheckBoxRenderer_ReusedForAnotherElement_PassesTapsToIt()
        {
            var renderer = new CYVIVANCheckBoxRenderer(CurrentActivity());
            var second = new TalmeDor.UK.CustomControls.CYVIVANCheckBox();
            renderer.SetElement(new TalmeDor.UK.CustomControls.CYVIVANCheckBox());
            renderer.SetElement(second);

            renderer.Control.Checked = true;

            Assert.True(second.Checked);
        }

        [Fact]
        public void RadioText_DisposedWithItsPage_DropsItsIconsBeforeReleasingThePeer()
        {
            var radio = new CYVIVANRadioText(CurrentActivity(), new TalmeDor.UK.CustomControls.CYVIVANRadioText());

            radio.Dispose();

            Assert.Null(radio.ButtonDrawable);
        }

        /// <summary>
        /// A SelectedItem set while there are no items must still produce a native control.
        /// </summary>
        [Fact]
        public void WheelControlRenderer_Shows_ASelectedItemSetBeforeItsItems()
        {
            var renderer = new CYVIVANWheelControlRenderer(CurrentActivity());

            renderer.SetElement(new TalmeDor.UK.CustomControls.CYVIVANWheelControl { SelectedItem = "5" });

            Assert.NotNull(renderer.Control);
        }

        [Fact]
        public void PushWithTheAlternateKeys_ShowsItsNotification()
        {
            new FcmMessagingService().OnMessageReceived(new Firebase.Messaging.RemoteMessage(new Dictionary<string, string>
            {
                ["title"] = "To-dos", ["message"] = "You have a new to-do", ["category"] = "M2", ["notificationID"] = "31",
            }));

            Assert.Contains(31, Shown());
        }

        /// <summary>A reminder as AppointmentsService makes it: page key, id, appointment id, snooze flag, the three action labels.</summary>
        private static NotificationRequest Reminder(int id, DateTime? notifyTime = null)
        {
            // The three action labels are stored as one serialized string entry.
            var actions = new ObjectSerializer<List<string>>().SerializeObject(new List<string> { "Snooze", "Ignore", "Open" });
            // For example, Reminder(-42) gives M111, -42, 42, true and the actions, while
            // Reminder(42) gives M111, 42, 42, false. A reminder and its snooze therefore share
            // appointment id 42.
            var data = new List<string> { "M111", id.ToString(), Math.Abs(id).ToString(), (id < 0).ToString().ToLower(), actions };
            return new NotificationRequest { NotificationId = id, Title = "Reminder", Description = "Your appointment", NotifyTime = notifyTime, ReturningData = new ObjectSerializer<List<string>>().SerializeObject(data) };
        }

        private static int[] Shown() =>
            ((NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService)).GetActiveNotifications().Select(n => n.Id).ToArray();

        /// <summary>
        /// Single throws unless exactly one active notification has this id.
        /// </summary>
        private static Notification ShownNotification(int id) =>
            ((NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService)).GetActiveNotifications().Single(n => n.Id == id).Notification;

        /// <summary>
        /// Reminder 7 has no time and is shown at once. Reminder 8, an hour ahead, is not shown but
        /// is queued in WorkManager under 8. Cancel clears both the shown notification and the
        /// queued work.
        /// </summary>
        [Fact]
        public void Notification_IsShownNow_OrScheduledForItsTime_AndCancelRemovesEither()
        {
            var service = new NotificationServiceImpl();

            service.Show(Reminder(7));
            service.Show(Reminder(8, DateTime.Now.AddHours(1)));

            Assert.Contains(7, Shown());
            Assert.DoesNotContain(8, Shown());
            Assert.Contains("8", WorkManager.GetInstance(Android.App.Application.Context).PendingWork);

            service.Cancel(7);
            service.Cancel(8);

            Assert.DoesNotContain(7, Shown());
            Assert.DoesNotContain("8", WorkManager.GetInstance(Android.App.Application.Context).PendingWork);
        }

        /// <summary>
        /// Tapping Ignore on reminder 42 also removes its snooze, -42.
        /// </summary>
        [Fact]
        public void IgnoreAction_CancelsTheReminderAndItsSnooze()
        {
            var service = new NotificationServiceImpl();
            service.Show(Reminder(42));
            service.Show(Reminder(-42));

            ShownNotification(42).Actions.Single(action => action.Title == "Ignore").ActionIntent.Send();

            Assert.DoesNotContain(42, Shown());
            Assert.DoesNotContain(-42, Shown());
        }

        /// <summary>
        /// Sending the content intent starts an activity. Handing the last started one to
        /// NotifyNotificationTapped sets App.NotificationTarget to the page key and stores
        /// appointment id 43 in Preferences.
        /// </summary>
        [Fact]
        public void TappedReminder_OpensTheAppointmentPage_ForItsAppointment()
        {
            new NotificationServiceImpl().Show(Reminder(43));

            ShownNotification(43).ContentIntent.Send();
            NotificationCenter.NotifyNotificationTapped(Context.StartedActivities.Last());

            Assert.Equal("M111", App.NotificationTarget);
            Assert.Equal("43", Preferences.Get(PreferencesAndSecureStorageConstants.PR_APPOINTMENT_ID_KEY, string.Empty));
        }
    }
}
