namespace CyriRen
{
    /// <summary>
    /// A named value, as read from a settings file, a description file or a map.
    /// </summary>
    public struct Property
    {
        public string Name { get; set; }
        public object Value { get; set; }

        public Property(string _Name, object _Value)
            : this()
        {
            Name = _Name;
            Value = _Value;
        }

        /// <summary>
        /// The value as a string; an array of strings is joined with tabs, as it was read.
        /// </summary>
        public string StringValue
        {
            get
            {
                if (Value == null)
                    return string.Empty;
                if (Value is string[])
                    return string.Join("\t", (string[])Value);
                return Value.ToString();
            }
        }

        /// <summary>
        /// The value as an array of strings; a single string becomes one tab-separated part each.
        /// </summary>
        public string[] StringArrayValue
        {
            get
            {
                if (Value is string[])
                    return (string[])Value;
                return StringValue.Split('\t');
            }
        }
    }
}
