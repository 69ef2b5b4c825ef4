// Stand-in for Xam.Plugins.Messaging: the package is not served here; the phone's dialer and mail app are the console device, which shows the call or the e-mail.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Plugin.Messaging
{
    public interface IPhoneCallTask
    {
        bool CanMakePhoneCall { get; }

        void MakePhoneCall(string number, string name);
    }

    public interface IEmailMessage
    {
        IList<string> Recipients { get; }

        string Subject { get; }

        string Message { get; }
    }

    public interface IEmailTask
    {
        bool CanSendEmail { get; }

        void SendEmail(IEmailMessage email);
    }

    public interface IMessaging
    {
        IPhoneCallTask PhoneDialer { get; }

        IEmailTask EmailMessenger { get; }
    }

    public static class CrossMessaging
    {
        public static IMessaging Current { get; } = new Mensageiro();

        sealed class Mensageiro : IMessaging, IPhoneCallTask, IEmailTask
        {
            public IPhoneCallTask PhoneDialer => this;

            public IEmailTask EmailMessenger => this;

            /// <summary>
            /// Fixed to true in this stub, whereas the plugin reports whether the device can
            /// actually place a call or send mail.
            /// </summary>
            public bool CanMakePhoneCall => true;

            public bool CanSendEmail => true;

            /// <summary>
            /// This stub prints a line on the console device instead of opening the phone's dialer.
            /// </summary>
            public void MakePhoneCall(string number, string name)
            {
                if (string.IsNullOrWhiteSpace(number))
                    throw new ArgumentNullException(nameof(number));
                ConsoleDevice.Message("call: " + number + " (" + name + ")");
            }

            public void SendEmail(IEmailMessage email)
            {
                if (email == null)
                    throw new ArgumentNullException(nameof(email));
                ConsoleDevice.Message("e-mail to: " + string.Join(", ", email.Recipients) + " | subject: " + email.Subject + " | body: " + email.Message);
            }
        }
    }

    public class EmailMessageBuilder
    {
        readonly Email email = new Email();

        public EmailMessageBuilder To(string to)
        {
            if (!string.IsNullOrWhiteSpace(to))
                email.Recipients.Add(to);
            return this;
        }

        public EmailMessageBuilder Subject(string subject)
        {
            email.Subject = subject ?? string.Empty;
            return this;
        }

        public EmailMessageBuilder Body(string body)
        {
            email.Message = body ?? string.Empty;
            return this;
        }

        public IEmailMessage Build()
        {
            return email;
        }

        sealed class Email : IEmailMessage
        {
            public IList<string> Recipients { get; } = new List<string>();

            public string Subject { get; set; } = string.Empty;

            public string Message { get; set; } = string.Empty;
        }
    }
}
