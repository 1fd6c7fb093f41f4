// Stand-in for Outlook's object model, the host program, which does not run here. Only the
// members MailSource calls late-bound, settable so that a caller can build a mailbox.
using System;

namespace Outlook {
    /// <summary>A window showing one item.</summary>
    public class Inspector {
        public object CurrentItem { get; set; }
    }

    /// <summary>The main window: a folder's list and its reading pane.</summary>
    public class Explorer {
        public object ActiveInlineResponse { get; set; }
        public Selection Selection { get; set; }
    }

    /// <summary>The items selected in the list, indexed from 1.</summary>
    public class Selection {
        private readonly object[] _items;

        public Selection(params object[] items) {
            _items = items;
        }

        public int Count => _items.Length;
        public object this[int index] => _items[index - 1];
    }

    public class MailItem {
        public int Class => 43;
        public bool Sent { get; set; }
        public string EntryID { get; set; }
        public string Body { get; set; }
        public string SenderName { get; set; }
        public string SenderEmailAddress { get; set; }
        public string HTMLBody { get; set; }
        public string To { get; set; }

        /// <summary>New unsent draft to the sender, quoting this letter.</summary>
        public MailItem Reply() {
            return new MailItem { To = SenderEmailAddress,
                HTMLBody = "<html><body><p>From: " + SenderName + "</p><p>" + Body + "</p></body></html>" };
        }

        /// <summary>Like <see cref="Reply"/>, also to the other recipients.</summary>
        public MailItem ReplyAll() {
            MailItem reply = Reply();
            reply.To += "; " + To;
            return reply;
        }

        /// <summary>Stands for the review window: prints the draft.</summary>
        public void Display(bool modal) {
            Console.WriteLine("To: " + To);
            Console.WriteLine(HTMLBody);
        }
    }

    /// <summary>An item that is not a mail.</summary>
    public class AppointmentItem {
        public int Class => 26;
    }
}
