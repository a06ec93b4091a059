public partial class RootObject
{
    /// <summary>
    /// msg, code and data map to JSON keys of the same names.
    /// </summary>
    public string msg { get; set; }
    public int code { get; set; }
    public Data data { get; set; }
}
