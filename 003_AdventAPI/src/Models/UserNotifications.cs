/*
 * Serializable holder for three string notification settings.
 */
using System;

namespace Advent.API.Models
{
    [Serializable]
    public class UserNotifications
    {
        public string cc_sender;
        public string reply_requested;
        public string nopickup_notify;
    }
}
