/*
 * Tests the program's dialogs through DialogServiceStandIn, whose User delegate answers each
 * dialog as it is shown and whose Shown list records them in order. It covers which tools open
 * through the dialog service, the lightbox or a utility viewport. It also covers confirmations and
 * messages, whose do-not-display-again choice is stored in a settings file that a new
 * MessageService or preferences object reads back as at the next start. The remaining tests cover
 * feedback written to a local file, the usage-statistics consent and the printed page's layout.
 */
using System.IO;
using System.Linq;
using NorleFen.UI.UIMessages;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Messaging;
using Velbebex.Common.Types.Printing;
using Velbebex.GarraRio.Tests.MainWindow;
using Velbebex.GarraRio.Tests.ScopeDisplay;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.Dialogs.Printing;
using Velbebex.ViewModels.Feedback;
using Velbebex.ViewModels.Settings;
using Xunit;

namespace Velbebex.GarraRio.Tests.Dialogs
{
    public class DialogTests
    {
        [Fact]
        public void Tools_OpenTheirDialogs_TheFeedbackWindowThroughTheDialogServiceAndTheOthersInTheLightbox()
        {
            using (var folder = new TempFolder())
            {
                var dialogs = new DialogServiceStandIn();
                var lightbox = new System.Collections.Generic.List<Velbebex.MVVM.Base.ViewModelBase>();
                var utilities = new System.Collections.Generic.List<NorleFen.Viewports.Enums.ViewportMemberType>();
                // ToolDialogs is given the controller, the dialog service, the lightbox's Add and
                // the settings store. The last lambda opens a utility viewport only for a type not
                // yet in utilities, recording the type as it does.
                var tools = new ToolDialogs(new DeviceController(), () => dialogs, lightbox.Add, new SettingsStore(folder.File("GarraRio.Settings")),
                    (type, create) => { if (!utilities.Contains(type)) { utilities.Add(type); create(); } });

                Assert.IsType<Velbebex.ViewModels.Feedback.FeedbackDialogViewModel>(tools.Open("SendFeedback"));
                Assert.IsType<Velbebex.ViewModels.VehicleDetails.VehicleDetailsViewModel>(tools.Open("VehicleDetails"));
                Assert.IsType<Velbebex.ViewModels.Dialogs.GuidedFlow.TabbedLightboxViewModel>(tools.Open("SetupWizard"));
                Assert.IsType<Velbebex.ViewModels.Viewports.UtilityViewports.ConnectDetect.ConnectDetectMemberHeaderViewModel>(tools.Open("ConnectDetect"));
                // A second ConnectDetect finds its type already in utilities, and Open returns
                // null.
                Assert.Null(tools.Open("ConnectDetect"));
                Assert.Null(tools.Open("Rulers"));

                // Only the feedback dialog went through the dialog service; VehicleDetails and
                // SetupWizard went to the lightbox.
                Assert.IsType<Velbebex.ViewModels.Feedback.FeedbackDialogViewModel>(Assert.Single(dialogs.Shown));
                Assert.Equal(2, lightbox.Count);
                Assert.Equal(new[] { NorleFen.Viewports.Enums.ViewportMemberType.ConnectDetect }, utilities.ToArray());
            }
        }

        [Fact]
        public void Confirmation_RunsTheActionOnYesOnly_AndOneNotToBeShownAgainIsConfirmedInLaterStarts()
        {
            using (var folder = new TempFolder())
            {
                var dialogs = new DialogServiceStandIn();
                var messages = new MessageService(() => dialogs, new SettingsStore(folder.File("GarraRio.Settings")), new Localizer());
                int confirmed = 0;

                // Cancel leaves the action unrun.
                dialogs.User = viewModel => ((ConfirmationViewModel)viewModel).Cancel.Execute(null);
                messages.ShowConfirmation("Delete", "Delete the notes?", DoNotDisplayAgainOption.Allow, () => confirmed++);
                Assert.Equal(0, confirmed);

                // Ticking DoNotDisplayAgain before Yes runs the action and stores the choice in
                // the settings file.
                dialogs.User = viewModel =>
                {
                    var confirmation = (ConfirmationViewModel)viewModel;
                    confirmation.DoNotDisplayAgain = true;
                    confirmation.Yes.Execute(null);
                };
                messages.ShowConfirmation("Delete", "Delete the notes?", DoNotDisplayAgainOption.Allow, () => confirmed++);
                Assert.Equal(1, confirmed);
                Assert.Equal(2, dialogs.Shown.Count);

                // A new MessageService reading the same settings file, as at the next start, skips
                // the dialog yet runs the action. So confirmed reaches 2 and Shown stays at 2.
                var nextStart = new MessageService(() => dialogs, new SettingsStore(folder.File("GarraRio.Settings")), new Localizer());
                nextStart.ShowConfirmation("Delete", "Delete the notes?", DoNotDisplayAgainOption.Allow, () => confirmed++);
                Assert.Equal(2, confirmed);
                Assert.Equal(2, dialogs.Shown.Count);

                // A confirmation that does not offer it keeps asking.
                dialogs.User = viewModel => ((ConfirmationViewModel)viewModel).Yes.Execute(null);
                // With Disallow, the dialog is shown again, as the third entry in Shown.
                nextStart.ShowConfirmation("Overwrite", "Overwrite the file?", DoNotDisplayAgainOption.Disallow, () => confirmed++);
                Assert.Equal(3, dialogs.Shown.Count);

                // A question is answered by the user, or yes without being shown once the user no longer sees it.
                var answers = new System.Collections.Generic.List<bool>();
                dialogs.User = viewModel => ((ConfirmationViewModel)viewModel).Cancel.Execute(null);
                // Shown and cancelled, this call answers false. The next call, passed false, is
                // not shown and answers true.
                nextStart.ShowMessage(MessageType.YesNo, "Close", "NotConnectedToDevice", true, answers.Add);
                nextStart.ShowMessage(MessageType.YesNo, "Close", "NotConnectedToDevice", false, answers.Add);
                Assert.Equal(new[] { false, true }, answers);
                // The key NotConnectedToDevice is shown as its localized text.
                Assert.Equal("Not connected to a device", ((ConfirmationViewModel)dialogs.Shown.Last()).Message);
                Assert.Equal(4, dialogs.Shown.Count);

                // Dismissing the message both finishes and disposes it.
                dialogs.User = viewModel => ((MessageViewModel)viewModel).MessageDismissed = true;
                messages.ShowMessage(MessageType.Warning, "No device");
                var message = Assert.IsType<MessageViewModel>(dialogs.Shown.Last());
                Assert.Equal("No device", message.MessageText);
                Assert.True(message.HasFinished);
                Assert.True(message.IsDisposed);
            }
        }

        [Fact]
        public void Feedback_IsKeptInAFileAndSentNowhere_AndNeedsAMessage()
        {
            using (var folder = new TempFolder())
            {
                var feedback = new FeedbackDialogViewModel(folder.Path);
                // Sending needs a message, so the command is disabled while Message is empty.
                Assert.False(feedback.SendCommand.CanExecute(null));

                feedback.Message = "The trigger level slider is hard to reach.";
                feedback.Email = "user@example.org";
                feedback.SendCommand.Execute(null);

                // Send writes exactly one file, whose path SentFilePath reports, holding the
                // message and an E-mail line. It then disposes the dialog.
                var text = File.ReadAllText(Assert.Single(Directory.GetFiles(folder.Path)));
                Assert.Equal(feedback.SentFilePath, Directory.GetFiles(folder.Path).Single());
                Assert.Contains("The trigger level slider is hard to reach.", text);
                Assert.Contains("E-mail: user@example.org", text);
                Assert.True(feedback.IsDisposed);
            }
        }

        [Fact]
        public void UsageStatisticsConsent_IsAskedUntilAnswered_AndKeptForTheNextStart()
        {
            using (var folder = new TempFolder())
            {
                var preferences = new UsageStatisticsPreferences(new SettingsStore(folder.File("GarraRio.Settings")));
                // With no answer stored yet, the notification is needed and statistics stay off.
                Assert.True(UsageStatisticsNotificationViewModel.IsNeeded(preferences));
                Assert.False(preferences.FeatureEnabled);

                var notification = new UsageStatisticsNotificationViewModel(preferences) { DialogOpen = true };
                // Denying closes the dialog and stores the answer, so the next start neither asks
                // again nor enables statistics.
                notification.DenyCommand.Execute(null);
                Assert.False(notification.DialogOpen);

                var nextStart = new UsageStatisticsPreferences(new SettingsStore(folder.File("GarraRio.Settings")));
                Assert.False(UsageStatisticsNotificationViewModel.IsNeeded(nextStart));
                Assert.False(nextStart.FeatureEnabled);

                // Turning statistics on in the settings page is stored as well, and a fresh
                // preferences object reads it back.
                new SettingsUsageStatisticsViewModel(nextStart).AllowStatistics = true;
                Assert.True(new UsageStatisticsPreferences(new SettingsStore(folder.File("GarraRio.Settings"))).FeatureEnabled);
            }
        }

        [Fact]
        public void Print_ThePageHoldsTheGraphAsCopyAsImageDrawsIt_LaidOutInTheDrawingAreaOnceTheViewHasGivenAll_AndAgainForANewArea()
        {
            using (var main = new MainWindowUnderTest())
            {
                MadeCaptures.Load(main.Model);
                // The graph is 101 by 81 pixels, and the printed view is drawn at that size.
                main.ViewModel.MainViewportGrid.SelectedGraph.Size = new Size(101, 81);
                main.Press("Print");
                var print = (PrintCallerViewModel)main.ViewModel.LightboxContent;
                print.SetHeader.Execute(new PrintHeaderComponents(null, null));
                print.SetFooter.Execute(new PrintFooterComponents(print.Timestamp, null, null, null, "GarraRio", string.Empty));
                print.PageSize = new SizeF(1169, 827);
                // With only the page size given, no page is laid out yet.
                Assert.Empty(print.PrintOut);

                print.DrawArea = new RectangleF(25, 25, 1119, 777);
                print.SetPortrait.Execute(null);
                print.PageSize = new SizeF(827, 1169);
                // After the portrait area is set, a single page is laid out. With the area at y 25
                // and 1119 high, the header takes 10%, putting the view at 25 + 111.9 = 136.9. The
                // view is 895.2 high (80%), with the footer directly below it at 1032.1.
                print.DrawArea = new RectangleF(25, 25, 777, 1119);

                var page = Assert.Single(print.PrintOut);
                Assert.False(print.IsLandscape);
                Assert.Equal(827, page.PageSize.Width);
                Assert.Equal(25 + 111.9f, page.ScopeViewArea.Y, 3);
                Assert.Equal(1119 * 0.8f, page.ScopeViewArea.Height, 3);
                Assert.Equal(page.ScopeViewArea.Y + page.ScopeViewArea.Height, page.FooterArea.Y, 3);
                Assert.Equal(new[] { 101, 81 }, new[] { page.ScopeView.Width, page.ScopeView.Height });
                // Checks that the printed view actually holds channel A's trace.
                Assert.True(MadeCaptures.PixelsOf(page.ScopeView, "A") > 50);
            }
        }
    }
}
