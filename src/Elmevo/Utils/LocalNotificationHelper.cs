/*
 * Routes user reactions on a local notification to AccidentDetectionViewModel. A dismissal or a
 * plain tap restarts it. A button press is matched by action id: turn-off disarms, OK restarts,
 * and both then cancel the notification request.
 */
using Elmevo.ViewModels;
using Plugin.LocalNotification.EventArgs;

namespace Elmevo.Utils
{
    public class LocalNotificationHelper
    {
        public static string DEFAULT_CHANNEL_ID = "elmevo_local_notification_channel_id";

        private LocalNotificationHelper()
        {
        }

        public static void OnNotificationActionTapped(NotificationActionEventArgs e)
        {
            if (e.IsDismissed)
            {
                AccidentDetectionViewModel.Restart();
                return;
            }

            if (e.IsTapped)
            {
                AccidentDetectionViewModel.Restart();
                return;
            }

            // Reached only when the event is neither a dismissal nor a tap; an action id matching
            // neither constant does nothing.
            switch (e.ActionId)
            {
                case var id when id == AccidentDetectionViewModel.LOCAL_NOTIFICATION_BUTTON_TURN_OFF_ACTION_ID:
                    AccidentDetectionViewModel.Disarm();
                    e.Request.Cancel();
                    break;
                case var id when id == AccidentDetectionViewModel.LOCAL_NOTIFICATION_BUTTON_OK_ACTION_ID:
                    AccidentDetectionViewModel.Restart();
                    e.Request.Cancel();
                    break;
            }
        }
    }
}
