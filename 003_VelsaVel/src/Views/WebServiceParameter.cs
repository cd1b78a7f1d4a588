namespace VelsaVel.Views
{
    /// <summary>
    /// One key of a connection string that the settings edit as a row: the key, its label, and
    /// the value typed in.
    /// </summary>
    public sealed class WebServiceParameter : BaseViewModel
    {
        private string value = string.Empty;

        public WebServiceParameter(string key, string displayName)
        {
            Key = key ?? throw new ArgumentNullException(nameof(key));
            DisplayName = displayName ?? throw new ArgumentNullException(nameof(displayName));
        }

        public string Key { get; }

        public string DisplayName { get; }

        public bool IsRequired { get; set; }

        public string Value
        {
            get => this.value;
            set => Set(nameof(Value), ref this.value, value ?? string.Empty);
        }
    }
}
