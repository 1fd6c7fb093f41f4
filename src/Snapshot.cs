namespace MiveVex {
    /// <summary>What <see cref="MailSource.Read"/> saw of the displayed item, for the
    /// webpage: the letter or draft, or a note when there is none.</summary>
    internal sealed class Snapshot {
        public string Mode { get; set; }
        public string Text { get; set; }
        public string From { get; set; }
        public string Key { get; set; }
        public string Note { get; set; }
    }
}
