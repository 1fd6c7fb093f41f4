using System;
using System.Text.RegularExpressions;

namespace MiveVex {
    /// <summary>Mail currently in an Outlook inspector: read for analysis, reply back
    /// through the same object model. Late-bound — no COM reference library needed.</summary>
    internal sealed class MailSource {
        private const int OlMail = 43;       // OlObjectClass.olMail
        private const int MaxChars = 100000;   // bound what mail can push onto the page

        private readonly object _inspector;  // inspector context
        private readonly object _explorer;   // explorer context (explorer, or its event object)
        private object _lastItem;            // item the last snapshot read, reply target

        private MailSource(object inspector, object explorer) {
            _inspector = inspector;
            _explorer = explorer;
        }

        /// <summary>Explorer context: AI follows the selected letter.</summary>
        public bool FollowsSelection => _explorer != null;

        /// <summary>Recognize the context: an inspector has CurrentItem, anything
        /// else is treated as the explorer.</summary>
        public static MailSource From(object ctx) {
            dynamic d = ctx;
            try {
                // Reading CurrentItem only probes the context. An explorer has no such member, so
                // the call throws and the catch treats the context as the explorer.
                _ = d.CurrentItem;   // inspector
                return new MailSource(ctx, null);
            } catch (Exception) {
                return new MailSource(null, ctx);
            }
        }

        private object CurrentItem() {
            if (_inspector != null) {
                dynamic insp = _inspector;
                return insp.CurrentItem;
            }
            dynamic explorer = _explorer;
            // ActiveInlineResponse can throw. A failure is swallowed so the selected letter is
            // still used.
            try {                                    // reply being written in the reading pane
                dynamic ir = explorer.ActiveInlineResponse;
                if (ir != null) return ir;
            } catch (Exception) {
            }
            var sel = explorer.Selection;               // otherwise the selected letter
            if ((int)sel.Count < 1) return null;
            // Selection is a COM collection indexed from 1, so this is the first selected item.
            return sel[1];
        }

        /// <summary>Identity of the displayed item — the webpage uses it to leave a
        /// different letter's analysis in cache instead of painting it over. Cheap.</summary>
        public string CurrentKey() {
            dynamic item = CurrentItem();
            if (item == null) return "none";
            if ((int)item.Class != OlMail) return "other";
            // The EntryID makes each sent letter's key distinct. All unsent items share the one
            // key "draft".
            if (item.Sent) return "read:" + (string)item.EntryID;
            return "draft";   // not sent yet — takes turns with the reply
        }

        public Snapshot Read() {
            dynamic item = CurrentItem();
            if (item == null)
                return new Snapshot { Key = "none", Note = "Выберите письмо в списке — разбор появится здесь." };
            if ((int)item.Class != OlMail)
                return new Snapshot { Key = "other", Note = "Это не письмо: разбираются только письма." };
            string body = (string)(item.Body ?? "");
            // Body is cut to MaxChars. A 150000-character body keeps its first 100000 characters.
            if (body.Length > MaxChars) body = body.Substring(0, MaxChars);
            if (!item.Sent) {                // not sent yet — reply draft, not a letter
                // Cleared so that Reply cannot target a letter read earlier while a draft is on
                // screen.
                _lastItem = null;
                return new Snapshot { Mode = "draft", Text = body, Key = "draft" };
            }
            _lastItem = item;
            string from = (string)item.SenderName;
            // An empty or blank sender name falls back to the address.
            if (string.IsNullOrWhiteSpace(from)) from = (string)item.SenderEmailAddress;
            return new Snapshot { Mode = "read", Text = body, From = from ?? "",
                Key = "read:" + (string)item.EntryID };
        }

        /// <summary>Open a reply draft, put <paramref name="html"/> atop it, and show the
        /// draft ready to send. Never sends. The reply is built with the object model's
        /// own builder and stays attached to the original, so the thread is kept whatever
        /// the signature is.</summary>
        public void Reply(string html, bool all) {
            // Reply works only after Read has returned a sent letter.
            if (_lastItem == null) throw new InvalidOperationException("нет письма для ответа");
            dynamic mail = _lastItem;
            dynamic reply = all ? mail.ReplyAll() : mail.Reply();   // draft, original kept
            // A just-built Outlook reply already starts with sane default styling,
            // so the answer is placed atop it, not patched in the middle.
            reply.HTMLBody = InsertTop((string)reply.HTMLBody ?? "", html);
            reply.Display(false);   // non-modal review window, draft only
        }

        // Put the answer block right under <body>, above the reply header Outlook
        // writes on its own; without a <body> tag the answer goes in front.
        internal static string InsertTop(string body, string html) {
            // Only the first <body> tag counts, attributes included. With "<body lang=x>", the
            // answer goes right after its closing ">".
            Match m = Regex.Match(body, "<body[^>]*>", RegexOptions.IgnoreCase);
            return m.Success ? body.Insert(m.Index + m.Length, html) : html + body;
        }
    }
}
