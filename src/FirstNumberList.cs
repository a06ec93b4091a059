/// <summary>
/// Empty class with no members, so it carries no data.
/// </summary>
public class FirstNumberList
    {
}
