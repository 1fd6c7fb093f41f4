/*
 * Checks MailSource against in-memory explorers, inspectors and items. The tests cover which
 * window kind it follows, the key it gives the displayed item, what Read returns, and how Reply
 * builds its draft. Letter and Selected build the inputs. Shown captures console output so the
 * reply tests can inspect the recipients and HTML of the draft. The reply tests must call Read
 * first.
 */
using System;
using System.IO;
using Outlook;
using Xunit;

namespace MiveVex.Tests {
    public class MailSourceTests {
        /// <summary>
        /// Letter gives a sent mail with EntryID E1, so its key is "read:E1". Its To line lists two
        /// recipients for the reply-all check.
        /// </summary>
        private static MailItem Letter(string body = "Hello") {
            return new MailItem { Sent = true, EntryID = "E1", SenderName = "Anna",
                SenderEmailAddress = "anna@example.com", To = "me@example.com; bob@example.com", Body = body };
        }

        /// <summary>
        /// With no arguments, the explorer's selection is empty.
        /// </summary>
        private static MailSource Selected(params object[] items) {
            return MailSource.From(new Explorer { Selection = new Selection(items) });
        }

        // What Display(false) shows of the draft.
        private static string Shown(Action act) {
            var output = new StringWriter();
            // The finally block puts back the previous writer even if act throws, because
            // Console.Out is shared by the whole process.
            TextWriter old = Console.Out;
            Console.SetOut(output);
            try {
                act();
            } finally {
                Console.SetOut(old);
            }
            return output.ToString();
        }

        [Fact]
        public void RecognisesInspectorAndExplorer() {
            Assert.False(MailSource.From(new Inspector { CurrentItem = Letter() }).FollowsSelection);
            Assert.True(Selected(Letter()).FollowsSelection);
        }

        [Fact]
        public void NamesTheDisplayedItem() {
            // An empty selection gives "none" and a non-mail item gives "other". With a letter
            // first and a blank mail second, the key still names the letter. An unsent mail in an
            // inspector gives "draft".
            Assert.Equal("none", Selected().CurrentKey());
            Assert.Equal("other", Selected(new AppointmentItem()).CurrentKey());
            Assert.Equal("read:E1", Selected(Letter(), new MailItem()).CurrentKey());
            Assert.Equal("draft", MailSource.From(new Inspector { CurrentItem = new MailItem() }).CurrentKey());
        }

        [Fact]
        public void InlineReplyComesBeforeSelection() {
            // An open inline response wins over the letter selected beside it.
            var explorer = new Explorer { ActiveInlineResponse = new MailItem(), Selection = new Selection(Letter()) };
            Assert.Equal("draft", MailSource.From(explorer).CurrentKey());
        }

        [Fact]
        public void ReadsLetter() {
            Snapshot snap = Selected(Letter()).Read();
            Assert.Equal(("read", "Hello", "Anna", "read:E1"), (snap.Mode, snap.Text, snap.From, snap.Key));
            // A mail that is not marked Sent is read in "draft" mode.
            Assert.Equal("draft", Selected(new MailItem { Body = "Draft" }).Read().Mode);
        }

        [Fact]
        public void ReadGivesNoteWithoutLetter() {
            Snapshot none = Selected().Read(), other = Selected(new AppointmentItem()).Read();
            Assert.Equal("none", none.Key);
            Assert.Equal("other", other.Key);
            Assert.NotEmpty(none.Note);
            Assert.NotEmpty(other.Note);
        }

        [Fact]
        public void BlankSenderNameFallsBackToAddress() {
            MailItem letter = Letter();
            letter.SenderName = " ";
            Assert.Equal("anna@example.com", Selected(letter).Read().From);
        }

        [Fact]
        public void BodyIsCutAt100000() {
            // The letter body is these 100000 characters plus one "b", so 100001 characters in
            // all. Text comes back without the "b".
            string body = new string('a', 100000);
            Assert.Equal(body, Selected(Letter(body + "b")).Read().Text);
        }

        [Fact]
        public void RepliesWithAnswerRightAfterBody() {
            MailSource source = Selected(Letter());
            // Read must come first, because Reply throws unless a sent letter has been read.
            source.Read();
            string shown = Shown(() => source.Reply("<p>Yes</p>", false));
            Assert.Contains("To: anna@example.com" + Environment.NewLine, shown);
            // The answer goes right after the body tag, ahead of the quoted "From: Anna" header.
            Assert.Contains("<body><p>Yes</p><p>From: Anna</p>", shown);
        }

        [Fact]
        public void ReplyAllReachesOtherRecipients() {
            MailSource source = Selected(Letter());
            source.Read();
            // Reply-all puts the sender first, then every To address in order, including the
            // reader's own address.
            Assert.Contains("To: anna@example.com; me@example.com; bob@example.com", Shown(() => source.Reply("<p>Yes</p>", true)));
        }

        [Fact]
        public void ReplyThrowsWithoutSentLetterRead() {
            Assert.Throws<InvalidOperationException>(() => Selected(Letter()).Reply("<p>Yes</p>", false));
            var explorer = new Explorer { Selection = new Selection(Letter()) };
            MailSource source = MailSource.From(explorer);
            source.Read();
            // Reading an unsent mail after the letter replaces what was read, so Reply throws
            // again.
            explorer.Selection = new Selection(new MailItem());
            source.Read();
            Assert.Throws<InvalidOperationException>(() => source.Reply("<p>Yes</p>", false));
        }

        [Theory]
        [InlineData("<html><BODY lang=ru><p>old</p>", "<html><BODY lang=ru><p>new</p><p>old</p>")]
        [InlineData("<p>old</p>", "<p>new</p><p>old</p>")]
        public void InsertsAnswerAtTop(string body, string expected) {
            Assert.Equal(expected, MailSource.InsertTop(body, "<p>new</p>"));
        }
    }
}
