/*
 * Builds a sent letter in memory and places it as an explorer's selection. It wraps the explorer
 * in a MailSource, prints what the source reports and reads, then replies to the letter.
 */
using System;
using Outlook;

namespace MiveVex {
    /// <summary>The add-in's part: hand the explorer to MailSource, read the selected
    /// letter, and reply to it.</summary>
    internal static class Program {
        private static void Main() {
            var letter = new MailItem { Sent = true, EntryID = "00A1", SenderName = "Anna",
                SenderEmailAddress = "anna@example.com", To = "me@example.com", Body = "Can we meet on Friday?" };
            var explorer = new Explorer { Selection = new Selection(letter) };

            MailSource source = MailSource.From(explorer);
            Console.WriteLine("FollowsSelection: " + source.FollowsSelection);
            Console.WriteLine("CurrentKey: " + source.CurrentKey());
            Snapshot snap = source.Read();
            Console.WriteLine($"Read: Mode={snap.Mode} Key={snap.Key} From={snap.From} Text={snap.Text}");
            // Reply works only after the Read above has taken in a sent letter, and false sends
            // the answer to the sender alone.
            source.Reply("<p>Yes, Friday suits me.</p>", false);
        }
    }
}
